/*
 * Keeps a TextMeshPro label set to the localized string for a fixed identifier, refreshing it on
 * Start, on every enable and when the localization changes.
 */
using MelleLio.Engine.Localization;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MelleLio.UI.Localization
{
    public class UIStaticLocalizationListener : MonoBehaviour, ILocalizationChangeListener
    {
        [Title("UI Static Localization Listener")]
        [SerializeField]
        private TextMeshProUGUI targetTextInstance;

        [SerializeField]
        private bool useStaticLocalization;

        [ShowIf("useStaticLocalization", true)]
        [Indent(1)]
        [SerializeField]
        private string targetStringIdentifier;

        public bool UseStaticLocalization => useStaticLocalization;

        public string TargetStringIdentifier => targetStringIdentifier;

        public TextMeshProUGUI TargetTextInstance => targetTextInstance;

        private void Start()
        {
            RefreshTarget();
        }

        private void OnEnable()
        {
            RefreshTarget();
        }

        /// <summary>
        /// Entry point of ILocalizationChangeListener, so a language change rewrites the label.
        /// </summary>
        public void OnLocalizationChanged()
        {
            RefreshTarget();
        }

        private void RefreshTarget()
        {
            // Does nothing unless static localization is enabled and the identifier is not the
            // empty string.
            if (UseStaticLocalization && !(TargetStringIdentifier == string.Empty))
            {
                // A missing text target is logged as an error instead of throwing, so the
                // component keeps running.
                if (TargetTextInstance == null)
                {
                    UnityEngine.Debug.LogError("Trying to refresh static UI target with no instance " + base.gameObject.name);
                }
                else
                {
                    TargetTextInstance.text = LocalizationManager.GetString(TargetStringIdentifier);
                }
            }
        }
    }
}
