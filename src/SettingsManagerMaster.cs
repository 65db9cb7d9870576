using MelleLio.Engine.Settings;
using UnityEngine;

/// <summary>
/// This behaviour finds all the Setting managers in a scene and gives access to them.
/// </summary>
public class SettingsManagerMaster : MonoBehaviour
{
    /// <summary>
    /// This static cache outlives scenes and is never cleared, only overwritten.
    /// </summary>
    static SettingsManager[] instances;
    public static SettingsManager[] Instances
    {
        get
        {
            // A scene-wide search runs only when accessed before any Awake. Awake replaces the
            // cache with this object's children only.
            if(instances == null)
            {
                instances = FindObjectsOfType<SettingsManager>();
            }

            return instances;
        }
    }

    public static SettingsManager GetManager(string identifier)
    {
        foreach (SettingsManager item in Instances)
        {
            if (item.SettingsManagerId == identifier)
            {
                return item;
            }
        }

        // Returns null when no manager has that id; the first match wins on duplicates.
        return null;
    }

    private void Awake()
    {
        instances = GetComponentsInChildren<SettingsManager>();
    }
}
