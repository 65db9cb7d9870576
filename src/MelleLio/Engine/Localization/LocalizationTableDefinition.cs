/*
 * Names a table and lists its string keys, without any values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Localization
{
    [Serializable]
    public class LocalizationTableDefinition
    {
        public string TableName => tableName;
        /// <summary>
        /// Live list: adding or removing keys through it changes the definition.
        /// </summary>
        public List<string> StringIdentifiers => stringIdentifiers;

        [SerializeField]
        private string tableName = default;
        [SerializeField]
        private List<string> stringIdentifiers = new List<string>();

        public LocalizationTableDefinition(string tableName)
        {
            this.tableName = tableName;
        }
    }
}
