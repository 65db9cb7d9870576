/*
 * Registers itself with the scene's SaveGameManager on Awake, so the manager calls its save-write
 * and save-load hooks, which are empty here.
 */
using UnityEngine;
using System;

public class SaveDependencyBehaviour : MonoBehaviour, ISaveGameDependant
{
    public void OnSaveLoad()
    {
    }

    public void OnSaveWrite()
    {
    }

    public void Register()
    {
        SaveGameManager manager = FindObjectOfType<SaveGameManager>();

        if(manager == null)
        {
            throw new NullReferenceException();
        }

        manager.RegisterSaveable(this);
    }

    public void Awake()
    {
        Register();
    }
}
