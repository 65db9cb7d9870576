/*
 * Resolves localization identifiers to text for the active locale held in a LocalizationSchema
 * asset. Tables are searched in order, and each found value is expanded: $name$ tokens become
 * control names and ##text## becomes bold grey rich text. Changing the locale notifies every
 * ILocalizationChangeListener component found in the loaded scenes. Callers normally use the
 * static GetString, which goes through the lazily found Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelleLio.Engine.Localization
{
    /// <summary>
    /// The component also runs in edit mode, so OnEnable sets a locale in the editor as well.
    /// </summary>
    [ExecuteAlways]
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<LocalizationManager>();
                }

                return instance;
            }
        }

        public LocalizationSchema LocalizationSchema => localizationSchema;

        private static LocalizationManager instance = null;

        [SerializeField]
        private LocalizationSchema localizationSchema = default;
        [SerializeField]
        private string defaultLocale = "en-us";
        [SerializeField]
        private bool debug = default;

        public string DefaultLocale => defaultLocale;
        public string CurrentLocaleId { get; private set; }
        private LocalizationLocale CurrentLocale { get; set; }

        #region UnityAPI
        /// <summary>
        /// Selects the default locale only when none is active, so a locale chosen earlier survives
        /// when the component is re-enabled.
        /// </summary>
        private void OnEnable()
        {
            if (CurrentLocale == null || string.IsNullOrEmpty(CurrentLocaleId))
            {
                SetLocale(DefaultLocale);
            }
        }
        #endregion

        /// <summary>
        /// Returns a list of all the locales currently registered on the schema. Can be used for a simpler test UI that allows changing the language quickly.
        /// </summary>
        /// <returns></returns>
        public List<string> GetLocales()
        {
            // Returns the identifiers in the order the schema lists its locales.
            var locales = new List<string>();

            foreach (var item in LocalizationSchema.LocalizationLocales)
            {
                locales.Add(item.LocaleIdentifier);
            }

            return locales;
        }
        /// <summary>
        /// Notifies any active listener that might need to refresh its UI, due to a forced script compile
        /// </summary>
        public void RefreshLocaleListeners() => NotifyListeners();

        /// <summary>
        /// Sets the currently active locale to the one that matches the given id
        /// </summary>
        /// <param name="localeId">The locale to switch to - usually in the language-country format</param>
        public void SetLocale(string localeId)
        {
            // Matches the identifier exactly, so "en-us" and "en-US" count as different locales.
            var foundLocale = LocalizationSchema.LocalizationLocales.Find(x => x.LocaleIdentifier == localeId);

            if (foundLocale != null)
            {
                CurrentLocaleId = localeId;
                CurrentLocale = foundLocale;

                NotifyListeners();
            }
            else
            {
                Debug.LogError("Trying to switch locale to invalid locale id: " + localeId);
                // Falls back to the default locale once. If the default itself is missing, the
                // check stops the recursion and leaves the previous locale in place.
                if (localeId != DefaultLocale)
                {
                    SetLocale(DefaultLocale);
                }
            }
        }

        /// <summary>
        /// Requires CurrentLocale to be set. Null or empty input returns an empty string.
        /// </summary>
        private string GetStringFor(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return "";
            }

            // The first table that contains the key wins, so a key that appears in several tables
            // resolves to the earliest one.
            foreach (var table in CurrentLocale.LocaleTables)
            {
                if (table == null)
                {
                    continue;
                }

                // Skips null entries inside a table.
                var foundIdentifier = table.StringIdentifiers.Find(x => x != null && x.Key == identifier);

                if (foundIdentifier != null)
                {
                    var source = foundIdentifier != null ? foundIdentifier.Value : string.Empty;
                    source = ParseInlineControls(source);
                    source = ParseAccent(source);

                    return source;
                }
            }

            // When no table has the key, the identifier itself is returned with only the control
            // tokens expanded and no accent formatting.
            return ParseInlineControls(identifier);
        }
        /// <summary>
        /// Each $...$ token is passed without its dollar signs to Control.GetControlName, and every
        /// occurrence of that token is replaced. For example, "Press $Jump$" has the text "Jump"
        /// looked up.
        /// </summary>
        private string ParseInlineControls(string source)
        {
            if (source.Length == 0)
            {
                return source;
            }

            // The lazy match pairs each dollar sign with the next one, so "$A$ and $B$" yields two
            // tokens rather than one.
            var matches = System.Text.RegularExpressions.Regex.Matches(source, "\\$(.+?)\\$");

            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                var plainName = Control.GetControlName(match.Value.Replace("$", string.Empty));

                source = source.Replace(match.Value, plainName);
            }
            return source;
        }
        /// <summary>
        /// Wraps each ##text## span in bold and colour tags. For example, "##Door##" becomes
        /// "&lt;b&gt;&lt;color=#A6A6A6&gt;Door&lt;/b&gt;&lt;/color&gt;".
        /// </summary>
        private string ParseAccent(string source)
        {
            if (source.Length == 0)
            {
                return source;
            }

            var matches = System.Text.RegularExpressions.Regex.Matches(source, "\\#\\#(.+?)\\#\\#");

            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                var replaced = match.Value.Replace("##", string.Empty);

                replaced = "<b><color=#A6A6A6>" + replaced + "</b></color>";

                source = source.Replace(match.Value, replaced);
            }
            return source;
        }

        /// <summary>
        /// Searches the scenes afresh on every call instead of keeping a registry, so any listener
        /// present in a loaded scene is found.
        /// </summary>
        private void NotifyListeners()
        {
            Find<ILocalizationChangeListener>().ForEach(x => x.OnLocalizationChanged());
        }

        /// <summary>
        /// Walks each loaded scene's root objects and collects every component of type T beneath
        /// them. Scenes that are not loaded are skipped.
        /// </summary>
        public static List<T> Find<T>()
        {
            var list = new List<T>();

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (!SceneManager.GetSceneAt(i).isLoaded)
                {
                    continue;
                }
                var results = SceneManager.GetSceneAt(i).GetRootGameObjects();

                foreach (var result in results)
                {
                    // This overload of GetComponentsInChildren leaves out components on inactive
                    // objects.
                    foreach (var item in result.GetComponentsInChildren<T>())
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Without a manager, it logs an error and returns the identifier unchanged. Otherwise it
        /// reads the cached static field, which the Instance getter has just filled.
        /// </summary>
        public static string GetString(string identifier)
        {
            if (Instance == null)
            {
                Debug.LogError("[LocaleMan] Trying to get string without LocaleManager");
                return identifier;
            }

            return instance.GetStringFor(identifier);
        }
    }
}
