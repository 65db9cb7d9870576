/*
 * Runs a timed research action on an interactable. Initialize pauses the environment clock and
 * starts a coroutine that advances game time in 3-minute steps. Each minute callback counts
 * towards a randomised minute target, and reaching it grants a blueprint and reveals items. The
 * skip input stops without reward. Either way the interaction ends one real second later, the
 * clock is unpaused and the timelapse UI is hidden. Progress and completion are saved per
 * transform, and completion blocks further use.
 */
using System.Collections;
using System.Collections.Generic;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.World;
using MelleLio.UI.World.Timelapse;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class Researchable : InteractionLogic, IEnvironmentTimeListener, ISaveable
{
	[SerializeField]
	private int hoursToPass = 2;
	[SerializeField]
	private float hourRealtimeDuration = 3;
	[SerializeField]
	private string researchedLocaleId = "entity_req_research";
	[TitleAttribute("Researchable Settings", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private string titleLocaleId;
	[SerializeField]
	private EquipmentItem yieldBlueprint;
	[SerializeField]
	private List<EquipmentItem> revealItem;

	public EnvironmentCore EnviCoreInstance { get; set; }
	bool ResearchingState { get; set; }
	Coroutine ResearchRoutine { get; set; }
	int ResearchCounter { get; set; }
	int ResearchCounterCurrent { get; set; }
	bool ResearchingComplete { get; set; }

	protected void OnEnable()
	{
		EnviCoreInstance = EnvironmentCore.Instance;
		EnvironmentCore.Instance.RegisterTimeListener(this, this.gameObject);
	}

	private void OnDisable()
	{
		if (EnvironmentCore.Instance)
		{
			EnvironmentCore.Instance.DeregisterTimeListener(this);
		}
	}

	private void Update()
	{
		if (!ResearchingState)
		{
			return;
		}

		if (Control.ListenActionStart("ui_skip"))
		{
			StopResearching(false);
		}
	}

	public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
	{
		base.Initialize(survivorCoreInstance);
		// Each interaction start begins research; StartResearching returns at once once research
		// is complete.
		StartResearching(hoursToPass);
	}

	public override bool IsAllowed(SurvivorCore survivorCoreInstance)
	{
		// After completion the interaction is refused, and GetUnallowedMessage supplies the
		// refusal text.
		return base.IsAllowed(survivorCoreInstance) && !ResearchingComplete;
	}

	public override string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
	{
		return LocalizationManager.GetString(researchedLocaleId);
	}

	void StartResearching(int hours = 6)
	{
		if (ResearchingComplete)
		{
			return;
		}
		ResearchingState = true;
		// Target in game minutes with jitter: the integer Random.Range(-15, 15) gives -15 to 14,
		// so 2 hours gives 105 to 134 minutes.
		ResearchCounter = (hours * 60) + Random.Range(-15, 15);
		// The environment's own clock is paused; time then advances only through the coroutine's
		// AdvanceTime calls.
		EnviCoreInstance.Pause();
		// Stops any earlier routine so only one coroutine advances time.
		if (ResearchRoutine != null)
		{
			StopCoroutine(ResearchRoutine);
		}
		ResearchRoutine = StartCoroutine(SleepingRoutineTask());
		UITimelapseResearching.Instance.Show(LocalizationManager.GetString(titleLocaleId));
		// ResearchCounterCurrent is not reset here, so progress from an earlier attempt or a
		// loaded save counts towards the new target.
		UITimelapseResearching.Instance.Refresh((float)ResearchCounterCurrent / (float)ResearchCounter);
	}

	/// <summary>
	/// complete false (skip) grants nothing and leaves ResearchingComplete false, so the next
	/// interaction can research again.
	/// </summary>
	void StopResearching(bool complete)
	{
		if (ResearchRoutine != null)
		{
			StopCoroutine(ResearchRoutine);
		}
		ResearchRoutine = null;
		if (complete)
		{
			if (yieldBlueprint != null)
			{
				SurvivorEquipmentInstance.CreateAndAddItem(yieldBlueprint, false);
				SurvivorCore.InstanceCraftModule.NotifyNewBlueprints(-1, yieldBlueprint);
				SurvivorCore.InstanceBuildModule.NotifyNewBlueprints(-1, yieldBlueprint);
			}
			// Each revealed item gets its name, loot and info entries revealed.
			foreach (EquipmentItem item in revealItem)
			{
				SurvivorEquipmentInstance.RevealItemName(item);
				SurvivorEquipmentInstance.RevealItemLootAdd(item);
				SurvivorEquipmentInstance.RevealItemInfoAdd(item, EquipmentItemRuntime.FoodState.Default);
			}
		}
		ResearchingComplete = complete;
		ResearchingState = false;
		ResearchCounter = 0;
		// The routine runs after ResearchingState is false, so the minute handler and Update stop
		// reacting during the one-second delay.
		StartCoroutine(StopSleepRoutineTask(complete));
	}

	IEnumerator StopSleepRoutineTask(bool complete)
	{
		// Realtime wait, so the delay passes regardless of time scale.
		yield return new WaitForSecondsRealtime(1f);
		InteractionEntity.InteractOver();
		EnviCoreInstance.Unpause();
		UITimelapseResearching.Instance.Hide();
	}

	IEnumerator SleepingRoutineTask()
	{
		while (ResearchingState)
		{
			int minutesToPass = 3;
			// 60 / 3 is integer 20 steps per hour; with hourRealtimeDuration 3 each 3-minute step
			// waits 0.15 scaled seconds.
			yield return new WaitForSeconds(hourRealtimeDuration / (60 / minutesToPass));
			// Counting happens in OnEnvironmentMinutePassed, not in this loop.
			EnviCoreInstance.AdvanceTime(0, minutesToPass);
		}
		ResearchRoutine = null;
	}

	public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
	{

	}
	public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
	{

	}
	public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
	{
		if (!ResearchingState)
		{
			return;
		}
		// One tick per minute callback, compared with the minute target set in StartResearching.
		ResearchCounterCurrent += 1;
		if (ResearchCounterCurrent >= ResearchCounter)
		{
			StopResearching(true);
		}
		UITimelapseResearching.Instance.Refresh((float)ResearchCounterCurrent / (float)ResearchCounter);
	}

	public override void OnGameSaving()
	{
		base.OnGameSaving();
		// Keyed by the transform's id, so each researchable gets its own save container.
		SaveContainer save = new SaveContainer("researchable_" + TransformSaveUtils.GetIdOfTransform(transform));
		save.SetEntry("passed", ResearchCounterCurrent);
		save.SetEntry("complete", ResearchingComplete);
		SaveManager.Instance.UpdateSave(save);
	}
	public override void OnGameLoaded()
	{
		base.OnGameLoaded();
		SaveContainer save = SaveManager.Instance.ReadContainer("researchable_" + TransformSaveUtils.GetIdOfTransform(transform));
		// With no saved container, the current values are kept.
		if (save == null)
		{
			return;
		}
		ResearchCounterCurrent = save.GetEntry<int>("passed");
		ResearchingComplete = save.GetEntry<bool>("complete");
	}
}
