/*
 * Defines two editor assets for difficulty data. The bundle keeps a master list of property
 * definitions alongside the list of profile assets. Each profile carries a skill id, localization
 * ids for its name and description, and its own property list. DifficultySystem picks a profile
 * from the bundle's list and reads values from that profile's properties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

namespace MelleLio.Game.Difficulty
{
    [CreateAssetMenu(fileName = "Difficulty Properties Bundle.asset", menuName = "Difficulty/PropsBundle", order = 0)]
    public class DifficultyBundle : ScriptableObject
    {
        /// <summary>
        /// Odin runs UpdateProps whenever this list changes. The true flag makes edits inside an
        /// element trigger it too, unlike the profile list below.
        /// </summary>
        [SerializeField, OnValueChanged("UpdateProps", true)] [GUIColor(0.7f, 1, 0.7f, 1)] 
        private List<DifficultyProp> difficultyProps = new List<DifficultyProp>();
        [SerializeField, OnValueChanged("UpdateProps", false)] [ListDrawerSettings(CustomAddFunction = "AddAction", CustomRemoveElementFunction = "RemoveAction")] [InlineEditor()] 
        private List<DifficultyProfile> difficultyProfiles = new List<DifficultyProfile>();

        public List<DifficultyProp> DifficultyProps { get { return difficultyProps; } }
        public List<DifficultyProfile> DifficultyProfiles { get {return difficultyProfiles; } }
    }

    [CreateAssetMenu(fileName = "Difficulty Profile.asset", menuName = "Difficulty/Profile", order = 0)]
    public class DifficultyProfile : ScriptableObject
    {
        [Title("Profile settings")]
        [SerializeField, OnValueChanged("OnNameValueChanged")] [FormerlySerializedAs("displayName")] private string skillId;
        [SerializeField] private string nameLocaleId;
        [SerializeField] private string descriptionLocaleId;

        public string DescriptionLocaleId => descriptionLocaleId;
        public string NameLocaleId => nameLocaleId;

        [Title("Property settings")]
        [SerializeField, ListDrawerSettings(HideAddButton = true, HideRemoveButton = true)] [GUIColor(0.7f, 1, 0.7f, 1)] 
        public List<DifficultyProp> difficultyProps = new List<DifficultyProp>();
        public List<DifficultyProp> DifficultyProps { get { return difficultyProps; } internal set { difficultyProps = value; } }
    }
}
