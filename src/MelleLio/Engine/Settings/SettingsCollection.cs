/*
 * A ScriptableObject asset holding an editable list of Setting definitions, created from the
 * Graphics/SettingContainer menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelleLio.Engine.Settings
{
    [System.Serializable]
    [UnityEngine.CreateAssetMenu(fileName = "Setting Container.asset", menuName = "Graphics/SettingContainer")]
    public class SettingsCollection : ScriptableObject
    {
        [SerializeField]
        public List<Setting> settings = new List<Setting>();
    }
}
