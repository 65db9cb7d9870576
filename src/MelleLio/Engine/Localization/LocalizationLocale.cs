/*
 * Serializable locale: an identifier and its string tables, kept in private serialized fields
 * behind read-only accessors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Localization
{
    [Serializable]
    public class LocalizationLocale
    {
        public string LocaleIdentifier => localeIdentifier;
        /// <summary>
        /// The list itself is returned, so adding or removing tables through it changes the locale.
        /// </summary>
        public List<LocalizationTable> LocaleTables => localeTables;

        [SerializeField]
        private string localeIdentifier = default;
        [SerializeField]
        private List<LocalizationTable> localeTables = new List<LocalizationTable>();

        public LocalizationLocale(string localeIdentifier)
        {
            this.localeIdentifier = localeIdentifier;
        }
    }
}
