/*
 * Holds the live state of one quest: its active, tracked and complete flags and an index into
 * per-objective runtimes built from the asset's objectives. Event handlers called by the manager
 * check that the quest is active, incomplete and that the current objective has the matching kind,
 * then advance it through ProgressObjective. Advancing disables the finished objective, runs its
 * end effects and enables the next, or asks the manager to finish the quest when none remain.
 * Starting and advancing both call back into the manager to re-check the inventory, so a loot or
 * craft objective that is already satisfied completes at once.
 */
using System.Collections.Generic;

public class QuestRuntime
{
    public bool IsActive { get; set; }
    public bool IsTracked { get; set; }
    public bool IsComplete { get; set; }
    public int CurrentObjective { get; set; }
    public List<QuestObjectiveRuntime> Objectives { get; set; }
    /// <summary>
    /// Indexes the objective list directly, so it throws when the list is empty; ProgressObjective
    /// clamps the index back after the last objective so this stays valid.
    /// </summary>
    public QuestObjectiveRuntime CurrentObjectiveRuntime
    {
        get
        {
            return Objectives[CurrentObjective];
        }
    }
    public Quest Data { get; }
    public QuestManager Manager { get; }

    public QuestRuntime(Quest data, QuestManager manager)
    {
        this.Data = data;
        this.Manager = manager;
        Objectives = new List<QuestObjectiveRuntime>();
        data.objectives.ForEach(x =>
        {
            Objectives.Add(new QuestObjectiveRuntime(x));
        });

        IsActive = false;
    }

    public void OnObjectiveLocationTracked(string locationId, int currentDay)
    {
        if (!IsActive || IsComplete || Objectives[CurrentObjective].Data.ObjectiveKind != QuestObjective.ObjectiveType.LocationTrigger) { return; }

        // Because the day requirement is already checked here, ProgressObjective's fail cutscenes
        // never play for location objectives.
        if (Objectives[CurrentObjective].Data.LocationId == locationId && currentDay >= CurrentObjectiveRuntime.Data.SurvivedDaysNeeded)
        {
            ProgressObjective(currentDay);
        }
    }

    public void OnObjectiveTriggerTracked(string triggerId, int currentDay)
    {
        if (!IsActive || IsComplete || Objectives[CurrentObjective].Data.ObjectiveKind != QuestObjective.ObjectiveType.ActionTrigger) { return; }

        if (Objectives[CurrentObjective].Data.TriggerId == triggerId)
        {
            ProgressObjective(currentDay);
        }
    }

    public void OnObjectiveInventoryChanged(MelleLio.Game.Survivor.Equipment.SurvivorEquipment inventoryInstance, int currentDay)
    {
        if (!IsActive || IsComplete) { return; }

        //Loot type
        if (CurrentObjectiveRuntime.Data.ObjectiveKind == QuestObjective.ObjectiveType.GetLoot)
        {
            //Querry the missing loot
            CurrentObjectiveRuntime.LootRequirementTracking.Clear();
            bool questOk = true;

            foreach (MelleLio.Game.Survivor.Equipment.EquipmentItemStack item in CurrentObjectiveRuntime.Data.LootRequirement)
            {
                int itemCount = inventoryInstance.CountItem(item.ItemReference);

                CurrentObjectiveRuntime.LootRequirementTracking.Add(new MelleLio.Game.Survivor.Equipment.EquipmentItemStack() { Count = itemCount > item.Count ? item.Count : itemCount, ItemReference = item.ItemReference });

                if (itemCount < item.Count)
                {
                    questOk = false;
                }
            }

            if (questOk)
            {
                ProgressObjective(currentDay);
            }
        }
        //Craft type
        else if (CurrentObjectiveRuntime.Data.ObjectiveKind == QuestObjective.ObjectiveType.Craft)
        {
            MelleLio.Game.Survivor.Equipment.EquipmentItemStack result = CurrentObjectiveRuntime.Data.CraftRequirement.ResultItem;
            // Completion depends only on holding the result item in the required count; the
            // required ingredients are counted just for the tracking list.
            bool recipeExists = inventoryInstance.ContainsItem(result.ItemReference, result.Count, 1f);

            //Update as well for visual elements
            CurrentObjectiveRuntime.LootRequirementTracking.Clear();
            foreach (MelleLio.Game.Survivor.Equipment.EquipmentItemStack item in CurrentObjectiveRuntime.Data.CraftRequirement.RequiredItems)
            {
                int itemCount = inventoryInstance.CountItem(item.ItemReference);
                CurrentObjectiveRuntime.LootRequirementTracking.Add(new MelleLio.Game.Survivor.Equipment.EquipmentItemStack() { Count = itemCount > item.Count ? item.Count : itemCount, ItemReference = item.ItemReference });
            }

            if (recipeExists)
            {
                ProgressObjective(currentDay);
            }
        }
    }

    public void OnObjectiveHourTracked(int currentDay)
    {
        if (!IsActive || IsComplete || CurrentObjectiveRuntime.Data.ObjectiveKind != QuestObjective.ObjectiveType.WaitTime) { return; }

        // Counts hourly ticks while this objective is current. Example: with WaitHours 3 the third
        // tick progresses; if the survived-days requirement is unmet, every later hour retries and
        // plays the fail cutscenes again.
        CurrentObjectiveRuntime.HoursActive++;
        if (CurrentObjectiveRuntime.HoursActive >= CurrentObjectiveRuntime.Data.WaitHours)
        {
            ProgressObjective(currentDay);
        }
    }

    public void QuestStart()
    {
        // A quest without objectives is left inactive, since CurrentObjectiveRuntime would have
        // nothing to index.
        if (Objectives.Count == 0)
        {
            UnityEngine.Debug.Log("[QuestMan] Failed to start quest. Missing Objectives - " + Data.questId);
            return;
        }

        IsActive = true;
        IsComplete = false;
        // Resetting to the first objective also lets a forced restart begin the quest over.
        CurrentObjective = 0;
        CurrentObjectiveRuntime.EnableObjective();
        CurrentObjectiveRuntime.HandleStartingCutscenes();
        HandleObjectiveStartEvents(CurrentObjectiveRuntime);

        //Query inventory at start
        Manager.OnInventoryChangeTracked(Manager.SurvivorEquipmentInstance);
    }

    public void QuestTrack(bool currentlyTracked)
    {
        // Only the IsTracked flag changes, and requests on inactive or completed quests are
        // ignored.
        if (!IsActive || IsComplete) { return; }
        IsTracked = currentlyTracked;
    }

    public void QuestComplete()
    {
        // IsActive stays true; every handler also checks IsComplete.
        IsComplete = true;
    }

    private void ProgressObjective(int currentDay)
    {
        // Too few survived days leaves the objective current and plays its fail cutscenes instead.
        if (currentDay < CurrentObjectiveRuntime.Data.SurvivedDaysNeeded)
        {
            CurrentObjectiveRuntime.HandleFailCutscenes();
            return;
        }

        //Location mapping
        if (CurrentObjectiveRuntime.Data.OnCompleteDiscoverLocation)
        {
            // The SurvivorMapping component is looked up on the manager's own GameObject.
            Manager.GetComponent<MelleLio.Game.Survivor.Mapping.SurvivorMapping>().LocationDiscover(CurrentObjectiveRuntime.Data.OnCompleteLocation, true);
        }

        if (CurrentObjectiveRuntime.Data.OnCompleteRevealLocation)
        {
            Manager.GetComponent<MelleLio.Game.Survivor.Mapping.SurvivorMapping>().LocationReveal(CurrentObjectiveRuntime.Data.OnCompleteLocation, true);
        }

        //Changing weather for script
        if (CurrentObjectiveRuntime.Data.OnCompleteWeatherSwitch != null)
        {
            MelleLio.Engine.Environment.EnvironmentModuleWeather.Instance.ForceWeatherCondition(CurrentObjectiveRuntime.Data.OnCompleteWeatherSwitch, false);
        }

        CurrentObjectiveRuntime.DisableObjective(true);
        CurrentObjectiveRuntime.HandleEndingCutscenes();
        // The index moves forward before the range check below decides whether another objective
        // remains.
        CurrentObjective++;

        if (CurrentObjective < Objectives.Count)
        {
            CurrentObjectiveRuntime.EnableObjective();
            CurrentObjectiveRuntime.HandleStartingCutscenes();
            HandleObjectiveStartEvents(CurrentObjectiveRuntime);

            //Update inventory
            Manager.OnInventoryChangeTracked(Manager.SurvivorEquipmentInstance);
        }
        else
        {
            // Example: with 3 objectives, finishing the third makes the index 3, the manager
            // finishes the quest and the index is set back to 2 so CurrentObjectiveRuntime stays
            // valid for saving and loading.
            Manager.QuestFinish(Data);
            CurrentObjective = Objectives.Count - 1;
        }
    }

    public void HandleObjectiveStartEvents(QuestObjectiveRuntime objective)
    {
        // The manager forwards the objective's start events to listeners and shows the HUD notice
        // if this quest is tracked; a tutorial popup is requested only when an id is set.
        Manager.OnObjectiveStartEvents(objective.Data.OnStartEvents, this);
        if (!string.IsNullOrEmpty(objective.Data.OnStartTutorialPopup))
        {
            TutorialWindow.RequestTutorial(objective.Data.OnStartTutorialPopup, true);
        }
    }
}
