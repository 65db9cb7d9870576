/*
 * Describes the game's input actions. Each ControlBinding pairs an id with Unity input names and
 * display strings for both keyboard-mouse and controller. It also carries an analogue flag, a flag
 * that blocks player overrides, and runtime-only override state. ControlBindingsSchema is the
 * asset that holds the list of bindings.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor
{

    [System.Serializable]
    public class ControlBinding
    {
        [SerializeField] private string inputId;
        [SerializeField] 
        [HorizontalGroup("identifiers", 0)] [LabelText("Unity Input Ids ( kbm | controller )")]
        private string unityInputKbmId;
        [SerializeField] 
        [HorizontalGroup("identifiers", 0, Width = 300), HideLabel]
        private string unityInputControllerId;
        [SerializeField] private bool analogue;
        [SerializeField] private bool disableOverriding;
        [SerializeField] private string displayStringKbm;
        [SerializeField] private string displayStringController;

        // Properties
        public string InputId => inputId;
        public bool Analogue => analogue;
        public bool DisableOverriding => disableOverriding;
        public string DisplayStringKBM => displayStringKbm;
        public string UnityInputKbmId => unityInputKbmId;
        public string UnityInputControllerId => unityInputControllerId;
        public string DisplayStringController => displayStringController;

        // Runtime
        public bool Overrided { get; set; }
        /// <summary>
        /// These runtime values are auto-properties, which Unity does not serialize. Any override
        /// set through them starts over at the defaults on each load.
        /// </summary>
        public KeyCode OverridedBindingPos { get; set; }
        public KeyCode OverridedBindingNeg { get; set; }

    }

    [System.Serializable]
    [CreateAssetMenu(fileName = "Control Bindings Schema.asset", menuName = "Core/Control Bindings", order = 2)]
    public class ControlBindingsSchema : ScriptableObject
    {
        public System.Collections.Generic.List<ControlBinding> bindings;
    }
}
