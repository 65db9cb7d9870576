/*
 * Runs a sleep session at this spot and wears the spot down over game time. Initialize starts
 * sleeping: the environment clock is paused and a coroutine advances it three game minutes at a
 * time. Each minute callback restores warmth and energy, counts the minute and decays Condition
 * until the target count or zero Condition ends the session. StopSleeping applies the rest effect
 * for long sleeps and turns the survivor around, then a follow-up coroutine saves the game,
 * unpauses time, closes the timelapse UI and ends the interaction. When idle, Condition decays
 * passively; a decaying spot that reaches zero is replaced by its ravaged graphics.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using MelleLio.UI.World.Timelapse;
using MelleLio.UI.Globals;
using MelleLio.Game.Difficulty;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
	[HideMonoScript]
	public class SleepingSpot : InteractionLogic, IEnvironmentTimeListener, ISaveable
    {
		#region AssetSettings

	
		[Title("Sleeping Spot Settings", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private string savingStringLocaleId;

		/// <summary>
		/// Energy and warmth restored per game hour of sleep; OnEnvironmentMinutePassed applies a
		/// sixtieth each minute.
		/// </summary>
		[SerializeField]
		private float energyRestorePerHour;
		[SerializeField]
		private float warmthRestorePerHour;
		/// <summary>
		/// Seconds of scaled time that one game hour of sleep takes on screen.
		/// </summary>
		[SerializeField]
		private float hourRealtimeDuration;
		[Space]
		[SerializeField]
		private bool hasDecay;

		/// <summary>
		/// Condition lost per game hour while idle and while sleeping, scaled by the difficulty
		/// property named in decayDifficultyProp; applied only when hasDecay is set.
		/// </summary>
		[SerializeField]
		private float decayPassive;
		[SerializeField]
		private float decayActive;
		[SerializeField]
		private string decayDifficultyProp;

		[SerializeField]
		private GameObject ravagedGraphics;
		[SerializeField]
		private GameObject workingGraphics;
		[Space]
		[SerializeField, InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
		private WellbeingAction wellbeingSleeping;
		[SerializeField, InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
		private Action healthSleepingMinute;

		[Title("Session Tracking Settings", null, TitleAlignments.Left, true, true)]
		private string sessionTrackingOnSleepHour;

		#endregion

		#region Properties
		public SurvivorHealth SurvivorHealthInstance { get; set; }
		public EnvironmentCore EnviCoreInstance { get; set; }
		public SleepingMode SleepingState { get; set; }
		public int SleepingCounter { get; set; }
		public int SleepingCurrentCounter { get; set; }

		public PlaceableInstance BedrollInstance { get; set; }

		private Coroutine SleepingRoutine { get; set; } = null;
		/// <summary>
		/// Runs from 1 downward; at or below 0 the spot is ravaged.
		/// </summary>
		private float Condition { get; set; } = 1;
		private float ConditionDifficultyMul { get; set; } = 1;
		private int DaysSinceLastUse { get; set; } = 0;
		#endregion

		#region Enable / Disable
		protected void OnEnable()
		{
			this.EnviCoreInstance = EnvironmentCore.Instance;
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);

			// Read once per enable, so a difficulty change applies only after the next enable.
			this.ConditionDifficultyMul = DifficultySystem.Instance.GetDifficultyProperty(decayDifficultyProp);
		}
		private void OnDisable()
		{
			if (EnvironmentCore.Instance)
			{
				EnvironmentCore.Instance.DeregisterTimeListener(this);
			}
		}
		#endregion
		private void Update()
		{
			switch (this.SleepingState)
			{
				case SleepingMode.sleeping:

					// The skip action ends sleep early; the rest effect still depends on the
					// minutes slept so far.
					if (Control.ListenActionStart("ui_skip") == true)
					{
						this.StopSleeping();
						return;
					}
					break;
			}
		}

		#region Overrides
		public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivorCoreInstance, null);
			SurvivorHealthInstance = SurvivorEquipmentInstance.GetComponent<SurvivorHealth>();
			// Every interaction starts a nominal six-hour sleep.
			this.StartSleeping(6);
		}
		public override void Deinitialize()
		{
			base.Deinitialize();
		}
		#endregion
		private void Ravage()
		{
			if(this.hasDecay)
			{
				if (this.ravagedGraphics)
				{
					// The replacement is spawned at this spot's pose before the spot itself is
					// destroyed.
					GameObject.Instantiate(this.ravagedGraphics, this.transform.position, this.transform.rotation);
				}

				GameObject.Destroy(this.gameObject);
			}
		}


		private void StartSleeping(int hours = 6)
		{
			SurvivorHealthInstance.IsResting = true;
			this.SleepingState = SleepingMode.sleeping;
			// Random.Range on ints excludes the upper bound, so six hours gives a target of 345 to
			// 374 minutes.
			this.SleepingCounter = (hours * 60) + (Random.Range(-15, 15));

			this.DaysSinceLastUse = 0;
			QuestManager.Instance.OnObjectiveCustomTriggerTracked("sleep");
			// With the clock paused, game time moves only through the AdvanceTime calls in
			// SleepingRoutineTask.
			this.EnviCoreInstance.Pause();

			// Stops any earlier routine so only one advances time.
			if(this.SleepingRoutine != null)
            {
				StopCoroutine(this.SleepingRoutine);
            }
			this.SleepingRoutine = StartCoroutine(this.SleepingRoutineTask());

			UITimelapseSleeping.Instance.Show();
            UITimelapseSleeping.Instance.Refresh();
        }
		private void StopSleeping()
		{
			if(this.SleepingRoutine != null)
            {
				StopCoroutine(this.SleepingRoutine);
            }
			this.SleepingRoutine = null;
			this.DaysSinceLastUse = 0;

			// Sleeping more than four hours (240 minutes) grants wellbeingSleeping; shorter sleep
			// gives only the per-minute restore.
			if (this.SleepingCurrentCounter > 60 * 4)
				SurvivorHealthInstance.OnWellbeingEffect(wellbeingSleeping);

			SurvivorHealthInstance.IsResting = false;
			this.SleepingState = SleepingMode.none;
			this.SleepingCounter = this.SleepingCurrentCounter = 0;

			// On waking, turns the survivor 180 degrees about the vertical axis and resets the
			// camera.
			base.SurvivorCoreInstance.transform.Rotate(Vector3.up, 180);
			base.SurvivorCoreInstance.ResetCameraPosition();

			this.StartCoroutine(this.StopSleepRoutineTask());
		}
		private IEnumerator StopSleepRoutineTask()
        {
			// A failing save is logged so the rest of the wake-up still runs.
			try
			{
				SaveManager.Instance.SaveFileCreate(SaveManager.Instance.SaveDataPath, false, true);
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
			}

            // A real-time wait, so the one second passes even when timeScale is zero.
            yield return new WaitForSecondsRealtime(1);

            this.InteractionEntity.InteractOver();
			EnviCoreInstance.Unpause();

			UITimelapseSleeping.Instance.Hide();

			// Ravage's Destroy takes effect at the end of the frame, so the notification below
			// still shows.
			if (this.Condition <= 0)
			{
				this.Ravage();
			}

			UIHeadsUpNotification.Instance.ShowHeadsUpNotification(LocalizationManager.GetString(savingStringLocaleId), "");
		}

		private IEnumerator SleepingRoutineTask()
        {
			while (this.SleepingState == SleepingMode.sleeping)
			{
				int minutesToPass = 3;

				// Each step waits hourRealtimeDuration / 20 seconds and advances 3 minutes, so a
				// game hour lasts hourRealtimeDuration seconds; with 2 seconds per hour, a step
				// comes every 0.1 s.
				yield return new WaitForSeconds((this.hourRealtimeDuration / (60 / minutesToPass)));

				this.EnviCoreInstance.AdvanceTime(0, minutesToPass);
			}

			this.SleepingRoutine = null;
			yield break;
		}

		public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			
			if (this.SleepingState == SleepingMode.none)
			{
				if (hasDecay)
				{
					// Idle decay: with decayPassive 0.05 and multiplier 1, each minute takes 0.05
					// / 60, emptying a full spot in 20 game hours.
					this.Condition -= (decayPassive / 60f) * this.ConditionDifficultyMul;

					if (this.Condition <= 0)
						this.Ravage();
				}

				return;
			}

			this.SleepingCurrentCounter++;

			// Warmth gain is scaled by the survivor's cached warmth-loss difficulty multiplier.
			float messedWarmthFactor = SurvivorHealthInstance.DifficultyCachedWarmthLossMultiplier * this.warmthRestorePerHour;

			SurvivorHealthInstance.StatAddValue("warmth", messedWarmthFactor / 60f);

			SurvivorHealthInstance.StatAddValue("energy", this.energyRestorePerHour / 60f);
			
			if(hasDecay)
				this.Condition -= (decayActive / 60f) * this.ConditionDifficultyMul;

			// Ends sleep when the minute target is reached or the spot breaks mid-sleep.
			if (this.SleepingCurrentCounter >= this.SleepingCounter || this.Condition <= 0)
				this.StopSleeping();

			UITimelapseSleeping.Instance.Refresh();
		}

		public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{

		}

		public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
		}
		#region Serialization

		public override void OnGameLoaded()
		{
			base.OnGameLoaded();
			// Reset first so a spot without a saved container starts at full condition.
			this.Condition = 1;

			SaveContainer loader = SaveManager.Instance.ReadContainer("sleepingSpot_" + TransformSaveUtils.GetIdOfTransform(this.transform));

			if (loader == null)
				return;

			// Same key and entry name as OnGameSaving writes.
			this.Condition = loader.GetEntry<float>("c");
		}
		public override void OnGameSaving()
		{
			base.OnGameSaving();
			SaveContainer saveContainer = new SaveContainer("sleepingSpot_" + TransformSaveUtils.GetIdOfTransform(this.transform));

			saveContainer.SetEntry<float>("c", Condition);

			SaveManager.Instance.UpdateSave(saveContainer);
		}
        #endregion

        /// <summary>
        /// Update and the minute callback act only on the none and sleeping states.
        /// </summary>
        public enum SleepingMode
        {
			none,
			timePassing,
			sleeping
        }
    }
}
