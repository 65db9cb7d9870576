/*
 * Drives save loading and saving for the interaction logics and loot spawn points under a
 * subscene. On Start a coroutine pushes loaded state into them, one logic per frame, while
 * LoadingState is true. On destroy they write their state back, but only while the load session is
 * unchanged. Each object has its own try/catch, so one failure is logged and the rest still run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Settings;
using MelleLio.Game.Mechanics;

public class SaveSceneHandler : MonoBehaviour
{
    public bool LoadingState { get; set; } = false;
    public bool UnloadingState { get; set; } = false;

    public string CurrentLoadSessionId { get; set; }

    public List<InteractionLogic> logics;
    public List<LootSpawnPoint> lootPoints;

    /// <summary>
    /// Editor button that fills both lists from the children; at runtime the serialized lists are
    /// used as they stand, so they must be cached again whenever the children change.
    /// </summary>
    [Button]
    void CacheLogic()
    {
        logics = new List<InteractionLogic>(GetComponentsInChildren<InteractionLogic>());
        lootPoints = new List<LootSpawnPoint>(GetComponentsInChildren<LootSpawnPoint>());
    }

    void Start()
    {
        StartCoroutine(LoadRoutine());
    }

    void OnDestroy()
    {
        UnloadingState = true;

        // Skips saving when SaveManager is gone or a different load session has begun, so objects
        // from an older scene do not write over state from the newer load.
        if (!SaveManager.Instance || SaveManager.Instance.LoadSessionId != CurrentLoadSessionId) { return; }

        try
        {
            EnvironmentCoreSubscene subsceneCache = GetComponent<EnvironmentCoreSubscene>();

            if(subsceneCache)
            {
                subsceneCache.OnGameLoaded();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        for (int i = 0; i < logics.Count; i++)
        {
            try
            {
                ((ISaveable)logics[i].InteractionEntity).OnGameLoaded();
                logics[i].OnGameSaving();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        for (int i = 0; i < lootPoints.Count; i++)
        {
            try
            {
                ((ISaveable)lootPoints[i]).OnGameSaving();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    IEnumerator LoadRoutine()
    {
        LoadingState = true;
        // Recorded so OnDestroy can tell whether this scene still belongs to the active load
        // session.
        CurrentLoadSessionId = SaveManager.Instance.LoadSessionId;

        try
        {
            EnvironmentCoreSubscene subsceneCache = GetComponent<EnvironmentCoreSubscene>();

            if (subsceneCache)
            {
                subsceneCache.OnGameLoaded();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        for (int i = 0; i < logics.Count; i++)
        {
            // Spreads logic loading over frames, one logic per frame, so 30 logics take 30 frames.
            yield return new WaitForEndOfFrame();

            // Set by OnDestroy; stopping here skips the remaining logics, but the loot-point loop
            // below still runs.
            if (UnloadingState) { break; }

            try
            {
                ((ISaveable)logics[i].InteractionEntity).OnGameLoaded();
                logics[i].OnGameLoaded();
            }
            catch(System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        for (int i = 0; i < lootPoints.Count; i++)
        {
            try
            {
                ((ISaveable)lootPoints[i]).OnGameLoaded();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        LoadingState = false;
    }
}
