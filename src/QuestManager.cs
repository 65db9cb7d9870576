/*
 * Coordinates quests at runtime: on enable it wraps each quest asset in a QuestRuntime, then
 * relays location, custom trigger, inventory and hourly time events to every runtime so their
 * current objectives can advance. After a location change, an added item or a finished quest it
 * looks for auto-start quests whose dependencies name that location, any item or that quest, and
 * starts those whose checks pass. Starting and finishing show heads-up notifications when logging
 * is on and update the single tracked quest. Quest flags, objective index, objective hours and the
 * tracked quest id are written to and read back from one save container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Globals;

public class QuestManager : MonoBehaviour, IEnvironmentTimeListener, ISaveable
{
    private static QuestManager instance;
    /// <summary>
    /// Found with FindObjectOfType on first access and cached; while no manager exists it returns
    /// null and searches again on the next access.
    /// </summary>
    public static QuestManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<QuestManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Gates the heads-up notifications for quest start, completion and new objectives; event
    /// listeners are notified regardless.
    /// </summary>
    public bool logQuests { get; set; } = true;
    /// <summary>
    /// Only assets listed here get a runtime in OnEnable, so a quest missing from this list cannot
    /// be started and QuestStart logs an error for it. FormerlySerializedAs keeps data saved under
    /// the older field name.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("trackedQuests")]
    private List<Quest> questDatabase;
    public List<Quest> QuestDatabase { get { return questDatabase; } }

    /// <summary>
    /// Rebuilt from the database on every enable, so progress made before a disable is lost unless
    /// a save is loaded afterwards.
    /// </summary>
    public List<QuestRuntime> RuntimeQuests { get; set; }
    public QuestRuntime TrackedRuntimeQuest { get; set; }
    public string stringNewQuestHUD;
    public string stringNewObjectiveHUD;
    public string stringQuestCompleteHUD;
    /// <summary>
    /// Last location id reported by a location trigger; null until the first one, so location
    /// dependencies fail until then.
    /// </summary>
    private string CurrentLocation { get; set; }
    /// <summary>
    /// Stays null until the first non-null inventory report; dependency checks for item quests read
    /// it.
    /// </summary>
    public SurvivorEquipment SurvivorEquipmentInstance { get; private set; }
    /// <summary>
    /// Captured once in OnEnable, so listeners created later receive no objective start events.
    /// </summary>
    private List<QuestEventListener> EventListeners { get; set; }

    private void OnEnable()
    {
        if (RuntimeQuests == null)
        {
            RuntimeQuests = new List<QuestRuntime>();
        }
        else
        {
            // Clearing rather than appending keeps a re-enable from producing a second runtime per
            // quest.
            RuntimeQuests.Clear();
        }

        QuestDatabase.ForEach(x =>
        {
            RuntimeQuests.Add(new QuestRuntime(x, this));
        });

        EventListeners = new List<QuestEventListener>(FindObjectsOfType<QuestEventListener>());
        // Registration is what delivers OnEnvironmentHourPassed, which drives wait-time
        // objectives.
        EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
    }

    private void OnDisable()
    {
        // Unity's object bool check skips deregistration when the environment core is missing or
        // already destroyed, as can happen during teardown.
        if (EnvironmentCore.Instance)
        {
            EnvironmentCore.Instance.DeregisterTimeListener(this);
        }
    }

    public void OnLocationTriggerTracked(string locationId)
    {
        // Stored before the dependency query below, because the start validation compares against
        // CurrentLocation.
        this.CurrentLocation = locationId;
        RuntimeQuests.ForEach(x =>
        {
            x.OnObjectiveLocationTracked(locationId, EnvironmentCore.Instance.GameplayDays);
        });

        QuestQuerryLocationDependencies(locationId);
    }

    public void OnObjectiveCustomTriggerTracked(string triggerId)
    {
        if (string.IsNullOrEmpty(triggerId)) { return; }
        RuntimeQuests.ForEach(x =>
        {
            x.OnObjectiveTriggerTracked(triggerId, EnvironmentCore.Instance.GameplayDays);
        });
    }

    /// <summary>
    /// With addedItem left null, objectives are re-evaluated but no auto-start query runs;
    /// QuestRuntime calls it this way after starting or advancing.
    /// </summary>
    public void OnInventoryChangeTracked(SurvivorEquipment inventoryInstance, EquipmentItemRuntime addedItem = null)
    {
        // QuestRuntime passes the stored instance, so before any inventory has been reported this
        // call does nothing.
        if (inventoryInstance == null) { return; }
        this.SurvivorEquipmentInstance = inventoryInstance;
        RuntimeQuests.ForEach(x =>
        {
            x.OnObjectiveInventoryChanged(inventoryInstance, EnvironmentCore.Instance.GameplayDays);
        });

        //Querry quests once every item change
        QuestQuerryItemDependencies(addedItem);
    }

    public void OnHourChangeTracked()
    {
        RuntimeQuests.ForEach(x =>
        {
            x.OnObjectiveHourTracked(EnvironmentCore.Instance.GameplayDays);
        });
    }

    /// <summary>
    /// Returns true only when the quest has a runtime and either its dependencies pass or
    /// forceStart is set; forcing skips every check, including the already active or complete one,
    /// so it restarts a quest from its first objective.
    /// </summary>
    public bool QuestStart(Quest quest, bool forceStart = false)
    {
        QuestRuntime runtime = RuntimeQuests.Find(x => x.Data == quest);
        if (runtime != null)
        {
            if (QuestDependenciesStartValidation(quest) || forceStart)
            {
                runtime.QuestStart();

                if (logQuests)
                {
                    UIHeadsUpNotification.Instance.ShowHeadsUpNotification(LocalizationManager.GetString(stringNewQuestHUD), LocalizationManager.GetString(quest.uiQuestNameStringLocaleId));
                }

                //Also update as new tracked quest
                if (!quest.notImportant && (TrackedRuntimeQuest == null || forceStart || TrackedRuntimeQuest.Data.notImportant))
                {
                    QuestTrack(runtime, true);
                }

                return true;
            }
        }
        else
        {
            Debug.LogError("[QuestMan] Tried to start quest with missing reference - " + quest.questId);
        }
        return false;
    }

    [Sirenix.OdinInspector.Button]
    public void QuestFinish(Quest quest)
    {
        QuestRuntime runtime = RuntimeQuests.Find(x => x.Data == quest);
        if (runtime != null)
        {
            if (TrackedRuntimeQuest == runtime)
            {
                QuestTrack(runtime, false);
            }

            runtime.QuestComplete();
            if (logQuests)
            {
                UIHeadsUpNotification.Instance.ShowHeadsUpNotification(LocalizationManager.GetString(stringQuestCompleteHUD), LocalizationManager.GetString(quest.uiQuestNameStringLocaleId));
            }
        }

        // Dependents are queried by the coroutine below after a delay rather than immediately.
        StartCoroutine(QuerryQuestDependency(quest));
    }

    public void QuestTrack(Quest questRef, bool currentlyTracked = true)
    {
        QuestRuntime runtime = RuntimeQuests.Find(x => x.Data == questRef);
        if (runtime != null)
        {
            QuestTrack(runtime, currentlyTracked);
        }
    }

    public void QuestTrack(QuestRuntime questInstance, bool currentlyTracked = true)
    {
        // Requests to track an inactive or completed quest are ignored; an untrack request always
        // clears TrackedRuntimeQuest, even if a different quest was tracked.
        if ((!questInstance.IsActive || questInstance.IsComplete) && currentlyTracked)
        {
            return;
        }

        if (currentlyTracked)
        {
            TrackedRuntimeQuest = questInstance;
        }
        else
        {
            TrackedRuntimeQuest = null;
        }
    }

    /// <summary>
    /// True only when both the quest and the objective have runtimes and that objective is
    /// currently active.
    /// </summary>
    public bool QuestObjectiveActive(Quest quest, QuestObjective objective)
    {
        QuestRuntime runtime = RuntimeQuests.Find(x => x.Data == quest);
        if (runtime == null) { return false; }

        QuestObjectiveRuntime objectiveR = runtime.Objectives.Find(x => x.Data == objective);
        if (objectiveR == null) { return false; }

        if (objectiveR.IsActive) { return true; }
        return false;
    }

    public void OnQuestRevealLocation()
    {

    }

    public void OnQuestDiscoverLocation()
    {

    }

    public void OnObjectiveStartEvents(List<string> eventList, QuestRuntime quest, bool skipNotification = false)
    {
        // The "new objective" notification appears only for the tracked quest, and
        // skipNotification suppresses it.
        if (logQuests && TrackedRuntimeQuest == quest && !skipNotification)
        {
            UIHeadsUpNotification.Instance.ShowHeadsUpNotification(LocalizationManager.GetString(stringNewObjectiveHUD), LocalizationManager.GetString(quest.Data.uiQuestNameStringLocaleId));
        }

        // Listener-major order: each listener receives every event id in the list before the next
        // listener is called.
        foreach (QuestEventListener listener in EventListeners)
        {
            eventList.ForEach(x =>
            {
                listener.OnEventQuerried(x);
            });
        }
    }

    /// <summary>
    /// Fails for quests that are already active or complete. Each dependency group is checked and
    /// any failure clears the result, except the survived-days check, which returns false at once.
    /// Example: survivedDaysDependency 3 with GameplayDays 2 gives false whatever the other checks
    /// say.
    /// </summary>
    private bool QuestDependenciesStartValidation(Quest quest)
    {
        QuestRuntime runtime = RuntimeQuests.Find(x => x.Data == quest);
        if (runtime == null) { return false; }
        if (runtime.IsActive || runtime.IsComplete) { return false; }

        bool validateSuccess = true;

        //Query quests
        for (int i = 0; i < runtime.Data.questsDependency.Count; i++)
        {
            QuestRuntime scriptableQuest = RuntimeQuests.Find(x => x.Data == runtime.Data.questsDependency[i]);
            // A dependency quest that has no runtime is treated as satisfied.
            if (scriptableQuest != null && !scriptableQuest.IsComplete)
            {
                validateSuccess = false;
            }
        }

        //Query items
        for (int i = 0; i < runtime.Data.itemsDependency.Count; i++)
        {
            if (!SurvivorEquipmentInstance.ContainsItem(runtime.Data.itemsDependency[i].ItemReference, runtime.Data.itemsDependency[i].Count, 1f))
            {
                validateSuccess = false;
            }
        }

        //Location
        if (runtime.Data.locationsDependency.Count > 0 && !runtime.Data.locationsDependency.Contains(CurrentLocation))
        {
            validateSuccess = false;
        }

        //Survival
        if (EnvironmentCore.Instance.GameplayDays < quest.survivedDaysDependency) { return false; }

        return validateSuccess;
    }

    private void QuestQuerryItemDependencies(EquipmentItemRuntime addedItem)
    {
        // Runs only when an item was actually added, and then tries every auto-start quest that
        // has any item dependency, not just those needing the added item.
        if (addedItem == null) { return; }

        List<QuestRuntime> questQuerry = RuntimeQuests.FindAll(x => x.Data.itemsDependency.Count > 0);
        for (int i = 0; i < questQuerry.Count; i++)
        {
            if (questQuerry[i].Data.startAutomatically)
            {
                // QuestStart re-runs the full validation, so running, finished or still-blocked
                // quests are not started.
                QuestStart(questQuerry[i].Data);
            }
        }
    }

    private IEnumerator QuerryQuestDependency(Quest quest)
    {
        // Dependents of a finished quest are checked 5.5 seconds after QuestFinish.
        yield return new WaitForSeconds(5.5f);
        QuestQuerryQuestsDependencies(quest);
    }

    private void QuestQuerryQuestsDependencies(Quest quest)
    {
        // Only quests listing the finished one as a dependency are tried, and their other
        // dependencies must still pass.
        if (quest == null) { return; }

        //Querry any quest depending on the finished one
        List<QuestRuntime> questQuerry = RuntimeQuests.FindAll(x => x.Data.questsDependency.Contains(quest));
        for (int i = 0; i < questQuerry.Count; i++)
        {
            if (questQuerry[i].Data.startAutomatically)
            {
                QuestStart(questQuerry[i].Data);
            }
        }
    }

    private void QuestQuerryLocationDependencies(string location)
    {
        if (string.IsNullOrEmpty(location)) { return; }

        // Quests whose location list contains this id are tried; their other dependencies must
        // also hold.
        List<QuestRuntime> questQuerry = RuntimeQuests.FindAll(x => x.Data.locationsDependency.Contains(location));
        for (int i = 0; i < questQuerry.Count; i++)
        {
            if (questQuerry[i].Data.startAutomatically)
            {
                QuestStart(questQuerry[i].Data);
            }
        }
    }

    #region Interfaces

    /// <summary>
    /// Without a saved container the freshly built state is kept. Keys are the quest id plus a
    /// suffix, matching OnGameSaving.
    /// </summary>
    void ISaveable.OnGameLoaded()
    {
        SaveContainer container = SaveManager.Instance.ReadContainer("survivorQuests");
        if (container == null) { return; }

        foreach (QuestRuntime quest in RuntimeQuests)
        {
            quest.IsActive = container.GetEntry<bool>("" + quest.Data.questId + "_on");
            quest.IsComplete = container.GetEntry<bool>("" + quest.Data.questId + "_co");
            quest.CurrentObjective = container.GetEntry<int>("" + quest.Data.questId + "_obj");
            bool foundObjective = false;

            // Objectives before the saved index get DisableObjective(true), the call
            // ProgressObjective makes on completion; the current and later ones get false.
            // Example: index 2 of 4 gives true for 0 and 1, false for 2 and 3, then index 2 is
            // enabled.
            for (int i = 0; i < quest.Objectives.Count; i++)
            {
                if (quest.Objectives[i] == quest.CurrentObjectiveRuntime)
                {
                    foundObjective = true;
                }
                quest.Objectives[i].DisableObjective(!foundObjective);
            }
            // Runs for every quest, inactive ones included, so each quest needs at least one
            // objective for CurrentObjectiveRuntime to index.
            quest.CurrentObjectiveRuntime.EnableObjective();
            quest.CurrentObjectiveRuntime.HoursActive = container.GetEntry<int>("" + quest.Data.questId + "_objT");
            // Start events are replayed so listeners and tutorials match the loaded state; this
            // happens before the tracked quest is restored below, so the notification check still
            // sees the previous tracked quest.
            quest.HandleObjectiveStartEvents(quest.CurrentObjectiveRuntime);
        }

        // An empty id, as written when nothing was tracked, leaves tracking unchanged.
        string trackedId = container.GetEntry<string>("sys_tracked_quest");

        if (!string.IsNullOrEmpty(trackedId))
        {
            QuestTrack(RuntimeQuests.Find(x => x.Data.questId == trackedId), true);
        }
        // Completed quests re-query their dependents immediately, without the delay QuestFinish
        // uses, so auto-start quests whose conditions now hold begin after loading.
        RuntimeQuests.FindAll(x => x.IsComplete).ForEach(x => QuestQuerryQuestsDependencies(x.Data));
    }

    void ISaveable.OnGameSaving()
    {
        // For a questId of q1 the entries are q1_on, q1_co, q1_obj and q1_objT.
        SaveContainer container = new SaveContainer("survivorQuests");

        foreach (QuestRuntime quest in RuntimeQuests)
        {
            container.SetEntry("" + quest.Data.questId + "_on", quest.IsActive);
            container.SetEntry("" + quest.Data.questId + "_co", quest.IsComplete);
            container.SetEntry("" + quest.Data.questId + "_obj", quest.CurrentObjective);
            // Only the current objective's hour count is stored; earlier objectives' hours are not
            // restored on load.
            container.SetEntry("" + quest.Data.questId + "_objT", quest.CurrentObjectiveRuntime.HoursActive);
        }

        container.SetEntry<string>("sys_tracked_quest", TrackedRuntimeQuest != null ? TrackedRuntimeQuest.Data.questId : string.Empty);

        SaveManager.Instance.UpdateSave(container);
    }

    void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
    {
        // Each hour passed becomes one tick for every runtime's wait-time objective.
        OnHourChangeTracked();
    }

    void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
    {

    }

    void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
    {

    }

    #endregion
}
