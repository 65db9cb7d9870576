using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveUpgrader : MonoBehaviour, ISaveable
{
    // Some info:
    // > The upgrade id is a strange input.
    //   Think of it as a revision number.

    public int upgradeId = 1;

    public List<Transform> relocationPoints;

    /// <summary>
    /// Waits three frames, then clears the volatiles and moves the survivor while paused.
    /// </summary>
    public IEnumerator UpgradeSave()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SurvivorCore.Instance.Pause();

        // 1. Cleanup the volatiles
        TransformUtil.DestroyAllChildren(VolatileManager.Instance.transform);

        // 2. 'Teleport' the survivor to the nearest relocation point.

        // First, get the closest point to the player.
        List<Transform> closestPoints = relocationPoints.OrderBy(x => Vector3.Distance(SurvivorCore.Instance.transform.position, x.position)).ToList();

        // Then, auto send the survivor.
        SurvivorCore.Instance.transform.position = closestPoints[0].position;

        SurvivorCore.Instance.UnPause();
    }

    void ISaveable.OnGameLoaded()
    {
        SaveContainer metaData = SaveManager.Instance.ReadContainer("meta");
        SaveContainer upgradeData = SaveManager.Instance.ReadContainer("SaveUpgrader");

        // Bail
        if (metaData == null)
            return;

        if (upgradeData == null)
        {
            // No upgrader data yet: the save predates the upgrader
            if (metaData.GetEntry<bool>("ng_started"))
                StartCoroutine(UpgradeSave());
            return;
        }

        // Check
        if (upgradeData.GetEntry<int>("id") < upgradeId && metaData.GetEntry<bool>("ng_started"))
        {
            // Yup, we need to patch the save
            StartCoroutine(UpgradeSave());
        }
    }

    /// <summary>
    /// Storing the current upgradeId makes each revision's patch run once per save.
    /// </summary>
    void ISaveable.OnGameSaving()
    {
        SaveContainer cont = new SaveContainer("SaveUpgrader");
        cont.SetEntry("id", upgradeId);

        SaveManager.Instance.UpdateSave(cont);
    }
}
