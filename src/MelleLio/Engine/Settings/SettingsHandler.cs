/*
 * A base component that binds itself to a SettingsManager chosen by id, registering when enabled
 * and unregistering when disabled. Subclasses override OnNotify to react to a setting's float
 * value.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelleLio.Engine.Settings
{
    public class SettingsHandler : MonoBehaviour
    {
        [Sirenix.OdinInspector.TitleAttribute("Settings Handler Base Settings")]
        [SerializeField]
        private string settingManagerId;

        [SerializeField]
        private string settingId;

        public string SettingId { get => settingId; set => settingId = value; }
        public string SettingManagerId { get => settingManagerId; set => settingManagerId = value; }

        SettingsManager manager;
        public SettingsManager Manager
        {
            get
            {
                if (manager == null)
                {
                    // Searches the manager instances for a matching id; a failed search leaves the
                    // field null, so later accesses search again.
                    manager = SettingsManager.ManagerInstances?.Find(x => x.SettingsManagerId == SettingManagerId);
                }
                return manager;
            }
        }

        public virtual void OnNotify(float settingValue)
        {

        }

        public void OnEnable()
        {
            if (Manager == null) return;
            // When the Manager check above passes, it has already filled this field.
            manager.OnRegisterSettingHandler(this);
        }

        public void OnDisable()
        {
            if (Manager == null)
            {
                Debug.LogWarning($"[Graphics] trying to unregister setting handler with no existent manager\n Leaking might occur!");
                return;
            }
            manager.OnUnregisterSettingHandler(this);
        }
    }
}
