/*
 * One key and its localized text; the key is fixed once built, while the text can be rewritten.
 */
using System;
using UnityEngine;

namespace MelleLio.Engine.Localization
{
    [Serializable]
    public class LocalizationTableValue
    {
        public string Key => key;
        public string Value { get => value; set => this.value = value; }

        [SerializeField]
        private string key = default;
        /// <summary>
        /// TextArea gives the text a multi-line box in the inspector.
        /// </summary>
        [SerializeField, TextArea]
        private string value = default;

        public LocalizationTableValue(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
