/*
 * Asset holding the table definitions (table names with their string keys) and the per-locale
 * tables of translated values. Inspector buttons sync every locale against the definitions, count
 * the words of the first locale and strip carriage returns from all values. LocalizationManager
 * reads the locales and their tables from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Localization
{
    [CreateAssetMenu(fileName = "Localization.asset", menuName = "Localization/Bundle", order = 0)]
    public class LocalizationSchema : SerializedScriptableObject
    {
        public List<LocalizationTableDefinition> LocalizationStringsIdentifiers => localizationTables;
        public List<LocalizationLocale> LocalizationLocales => localesDefinition;

        [SerializeField, TableList]
        private List<LocalizationTableDefinition> localizationTables = default;
        [SerializeField]
        private List<LocalizationLocale> localesDefinition = default;

        /// <summary>
        /// Makes every locale mirror the definitions in two passes. The first pass removes tables
        /// that no definition names and adds missing ones. The second pass removes keys that are no
        /// longer defined and adds new keys with empty values. Values that already exist are kept.
        /// </summary>
        [Button("Generate from tables")]
        public void GenerateFromTables()
        {
            foreach (var locale in localesDefinition)
            {
                // Iterates backwards so that RemoveAt does not shift the entries still to be
                // checked.
                for (int i = locale.LocaleTables.Count - 1; i >= 0; i--)
                {
                    if (!localizationTables.Any(x => x.TableName == locale.LocaleTables[i].TableId))
                    {
                        locale.LocaleTables.RemoveAt(i);
                    }
                }

                foreach (var table in localizationTables)
                {
                    if (!locale.LocaleTables.Any(x => x.TableId == table.TableName))
                    {
                        locale.LocaleTables.Add(new LocalizationTable(table.TableName));
                    }
                }
            }

            foreach (var locale in localesDefinition)
            {
                foreach (var table in locale.LocaleTables)
                {
                    // The first pass has removed every table without a definition, so each table
                    // remaining here finds one.
                    var definition = localizationTables.Find(x => x.TableName == table.TableId);

                    for (int i = table.StringIdentifiers.Count - 1; i >= 0; i--)
                    {
                        if (!definition.StringIdentifiers.Any(x => x == table.StringIdentifiers[i].Key))
                        {
                            table.StringIdentifiers.RemoveAt(i);
                        }
                    }

                    foreach (var str in definition.StringIdentifiers)
                    {
                        if (!table.StringIdentifiers.Any(x => x.Key == str))
                        {
                            table.StringIdentifiers.Add(new LocalizationTableValue(str, ""));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Treats the first locale as the master, so at least one locale must exist. The
        /// approximate total is written to the log.
        /// </summary>
        [Button("Count words (approx)")]
        public void CountWords()
        {
            var masterLocale = localesDefinition[0];

            var total = 0;

            foreach (var table in masterLocale.LocaleTables)
            {
                foreach (var item in table.StringIdentifiers)
                {
                    total += Count(item.Value);
                }
            }

            Debug.Log(total);
        }

        /// <summary>
        /// Removes every carriage return from all values, e.g. "a\r\nb" becomes "a\nb".
        /// </summary>
        [Button("Cleanup Entries")]
        public void Cleanup()
        {
            foreach (var locale in localesDefinition)
            {
                foreach (var table in locale.LocaleTables)
                {
                    foreach (var str in table.StringIdentifiers)
                    {
                        str.Value = str.Value.Replace("\r", "");
                    }
                }
            }
        }

        /// <summary>
        /// Counts maximal runs of non-whitespace characters. For example, "  hello  world " gives
        /// 2, and empty or all-whitespace text gives 0.
        /// </summary>
        private int Count(string text)
        {
            var count = 0;

            int i = 0;

            // Skip whitespace
            while (i < text.Length && char.IsWhiteSpace(text[i]))
            {
                i++;
            }

            // After the leading skip, each pass starts on a non-whitespace character, so each
            // increment stands for exactly one word.
            while (i < text.Length)
            {
                // Read word
                while (i < text.Length && !char.IsWhiteSpace(text[i]))
                {
                    i++;
                }

                count++;

                // Skip whitespace
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
            }

            return count;
        }
    }
}
