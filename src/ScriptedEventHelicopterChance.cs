/*
 * Rolls once per new game whether a set of objects is active, and keeps the result in the save
 * under the container "introHeliScript".
 */
using MelleLio.Engine.Saves;
using System.Collections.Generic;
using UnityEngine;

public class ScriptedEventHelicopterChance : MonoBehaviour, INewgameListener, ISaveable
{
    public float chanceToActivate = 0f;
    public List<GameObject> objectsToActivate;

    bool Activated { get; set; }

    public void Activate(bool value)
    {
        objectsToActivate.ForEach(x => x.SetActive(value));
    }

    void ISaveable.OnGameLoaded()
    {
        SaveContainer container = SaveManager.Instance.ReadContainer("introHeliScript");

        // Without a saved container, the objects stay in their current state.
        if (container == null) { return; }

        Activated = container.GetEntry<bool>("activated");
        Activate(Activated);
    }

    void ISaveable.OnGameSaving()
    {
        SaveContainer container = new SaveContainer("introHeliScript");
        container.SetEntry<bool>("activated", Activated);

        SaveManager.Instance.UpdateSave(container);
    }

    void INewgameListener.OnNewgameStarted()
    {
        // With chanceToActivate at 0.25, roughly one new game in four activates; at 0 it never
        // does.
        Activated = Random.Range(0f,1f) < chanceToActivate;
        Activate(Activated);
    }
}
