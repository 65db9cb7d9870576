/*
 * One table of a locale: its id and its key and value entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Localization
{
    [Serializable]
    public class LocalizationTable
    {
        public string TableId => tableId;
        /// <summary>
        /// Returns the live list of entries; changes made through it alter the table.
        /// </summary>
        public List<LocalizationTableValue> StringIdentifiers => stringIdentifiers;

        [SerializeField]
        private string tableId = default;
        [SerializeField]
        private List<LocalizationTableValue> stringIdentifiers = new List<LocalizationTableValue>();

        public LocalizationTable(string tableId)
        {
            this.tableId = tableId;
        }
    }
}
