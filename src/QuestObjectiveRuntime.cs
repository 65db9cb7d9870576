using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.UI.Globals.Modal;
using System.Collections.Generic;
using UnityEngine.Playables;
using UnityEngine;

/// <summary>
/// Objective instantiated at runtime.
/// </summary>
public class QuestObjectiveRuntime : ICutsceneListener, IModalWindowListener
{
    /// <summary>
    /// Returns true if this objective is active, false otherwise.
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// For tracking objective time in game hours.
    /// </summary>
    public int HoursActive { get; set; }

    /// <summary>
    /// True if complete, false otherwise.
    /// </summary>
    public bool IsComplete { get; private set; }
    /// <summary>
    /// Index-aligned with LootRequirementValues: entry i tracks progress toward the required count
    /// at index i.
    /// </summary>
    public List<EquipmentItemStack> LootRequirementTracking { get; set; }
    public List<int> LootRequirementValues { get; set; }

    List<Vector3> WorldPingsCache { get; set; }
    SurvivorMappingLocation CachedRequiredLocation { get; set; }

    /// <summary>
    /// Quest objective this wraps.
    /// </summary>
    public QuestObjective Data { get; private set; }

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="data">Data to wrap for runtime.</param>
    public QuestObjectiveRuntime(QuestObjective data)
    {
        Data = data;
        IsActive = false;
        IsComplete = false;
        LootRequirementTracking = new List<EquipmentItemStack>();
        LootRequirementValues = new List<int>();

        // Tracking stacks start at count 0 and reuse the required item reference. Other objective
        // kinds leave both lists empty.
        if (Data.ObjectiveKind == QuestObjective.ObjectiveType.Loot)
        {
            foreach (EquipmentItemStack stack in Data.LootRequirement)
            {
                LootRequirementTracking.Add(new EquipmentItemStack { Count = 0, ItemReference = stack.ItemReference });
                LootRequirementValues.Add(stack.Count);
            }
        }
        else if (Data.ObjectiveKind == QuestObjective.ObjectiveType.Craft)
        {
            foreach (EquipmentItemStack stack in Data.CraftRequirement.RequiredItems)
            {
                LootRequirementTracking.Add(new EquipmentItemStack { Count = 0, ItemReference = stack.ItemReference });
                LootRequirementValues.Add(stack.Count);
            }
        }
    }

    /// <summary>
    /// Enables the estimate and tracking of this objective.
    /// </summary>
    public void EnableObjective()
    {
        IsActive = true;
        HoursActive = 0;

        // Only string.Empty skips the lookup. A null id still goes through Find, and Find returns
        // null when nothing matches, which leaves pings ungated.
        if (Data.RequiredLocationRevealed != string.Empty)
        {
            CachedRequiredLocation = SurvivorCore.InstanceMappingModule.LocationInstances.Find(x => x.LocationId == Data.RequiredLocationRevealed);
        }
        else
        {
            CachedRequiredLocation = null;
        }
    }

    /// <summary>
    /// Disables an objective.
    /// </summary>
    /// <param name="complete">Bool to tell the objective if it's completed.</param>
    public void DisableObjective(bool complete = false)
    {
        // Passing true marks the objective complete but leaves IsActive unchanged. Passing false
        // deactivates it and clears completion.
        IsActive = !complete ? false : IsActive;
        IsComplete = complete;
    }

    /// <summary>
    /// Get all the active world pings for this objective.
    /// Returns empty list if the days required are not reached.
    /// Returns empty list if none are set.
    /// </summary>
    /// <returns>Returns a list of world vector pings.</returns>
    public List<Vector3> GetWorldPings()
    {
        // The same list instance is returned on every call and cleared on the next one. Callers
        // must copy it to keep a snapshot.
        if (WorldPingsCache == null)
        {
            WorldPingsCache = new List<Vector3>();
        }
        else
        {
            WorldPingsCache.Clear();
        }

        // The location gate is checked before the day gate. Either one failing returns the
        // cleared, empty list.
        if (CachedRequiredLocation != null && CachedRequiredLocation.ActualLocationStatus != SurvivorMappingLocation.LocationState.Revealed)
            return WorldPingsCache;

        if (EnvironmentCore.Instance.GameplayDays < Data.SurvivedDaysNeeded)
            return WorldPingsCache;

        for (int i = 0; i < Data.ObjectivePings.Count; i++)
        {
            WorldPingsCache.Add(Data.ObjectivePings[i].useTransform ? Data.ObjectivePings[i].targetWorldTransform.position : Data.ObjectivePings[i].targetWorldPosition);
        }

        return WorldPingsCache;
    }

    /// <summary>
    /// Handler for playing the starting cutscene of an objective.
    /// </summary>
    public void HandleStartingCutscenes()
    {
        if (!Data.ObjectiveUseStartingCutscene)
            return;

        // The clip plays only when both dialog ids are empty. If only one id is set, the dialog is
        // still shown.
        if (string.IsNullOrEmpty(Data.StartingDialogContentLocaleId) && string.IsNullOrEmpty(Data.StartingDialogTitleLocaleId))
        {
            CutsceneManager.Instance.PlayCutscene(Data.startingVoiceClip, null);
            return;
        }

        UIModalWindow.RequestModalWindow(ModalType.Info, this, LocalizationManager.GetString(Data.StartingDialogContentLocaleId), LocalizationManager.GetString(Data.StartingDialogTitleLocaleId), Data.ObjectiveId);
        // The game stays paused until OnModalResponse unpauses it when the dialog closes.
        SurvivorCore.Instance.Pause(true);
    }

    /// <summary>
    /// Handler for playing the ending cutscene of an objective.
    /// </summary>
    public void HandleEndingCutscenes()
    {
        if (!Data.ObjectiveUseEndingCutscene)
            return;

        if (string.IsNullOrEmpty(Data.EndingDialogContentLocaleId) && string.IsNullOrEmpty(Data.EndingDialogTitleLocaleId))
        {
            CutsceneManager.Instance.PlayCutscene(Data.endingVoiceClip, this);
            return;
        }

        UIModalWindow.RequestModalWindow(ModalType.Info, this, LocalizationManager.GetString(Data.EndingDialogContentLocaleId), LocalizationManager.GetString(Data.EndingDialogTitleLocaleId), Data.ObjectiveId);
        SurvivorCore.Instance.Pause(true);
    }

    /// <summary>
    /// Handler for playing the early fail cutscene of an objective.
    /// </summary>
    public void HandleFailCutscenes()
    {
        if (!Data.ObjectiveUseEarlyCutscene)
            return;

        if (string.IsNullOrEmpty(Data.EarlyDialogContentLocaleId) && string.IsNullOrEmpty(Data.EarlyDialogTitleLocaleId))
        {
            CutsceneManager.Instance.PlayCutscene(Data.earlyVoiceClip, null);
            return;
        }

        UIModalWindow.RequestModalWindow(ModalType.Info, this, LocalizationManager.GetString(Data.EarlyDialogContentLocaleId), LocalizationManager.GetString(Data.EarlyDialogTitleLocaleId), Data.ObjectiveId);
        SurvivorCore.Instance.Pause(true);
    }

    /// <summary>
    /// Function fired when a cutscene listener has been completed.
    /// </summary>
    /// <param name="instance">Instance of a PlayableDirector object which raised the event.</param>
    void ICutsceneListener.OnCutsceneOver(PlayableDirector instance)
    {
        OnCutsceneOver();
    }

    /// <summary>
    /// Called when a modal window has closed.
    /// </summary>
    void IModalWindowListener.OnModalResponse(ModalResponse response, string response_id)
    {
        // The game is unpaused first, because OnCutsceneOver may pause it again for the credits.
        SurvivorCore.Instance.UnPause();
        OnCutsceneOver();
    }

    /// <summary>
    /// Shared by the modal and cutscene paths. It has an effect only when the objective is flagged
    /// as game ending.
    /// </summary>
    void OnCutsceneOver()
    {
        if (Data.IsGameEnding)
        {
            Credits.Instance.StartCredits(true);
            SurvivorCore.Instance.Pause(true);
        }
    }
}
