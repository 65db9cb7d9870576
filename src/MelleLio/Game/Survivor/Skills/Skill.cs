using System.Collections.Generic;
using MelleLio.Engine.Localization;
using Sirenix.OdinInspector;
using UnityEngine; 
using UnityEngine.Serialization;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace MelleLio.Game.Survivor.Skills
{
    [CreateAssetMenu(fileName="Skill", menuName="ScriptableObjects/Skill", order=1)]
    [HideMonoScript]
    public class Skill : ScriptableObject
    {
        [SerializeField, OnInspectorGUI("UpdateSkillId", true), ReadOnly, Required]
        string skillId;
        [SerializeField]
        string skillName;
        [SerializeField, Required]
        string skillNameLocaleId;
        [SerializeField, Required, FormerlySerializedAs("skillaDescriptionLocaleId")]
        string skillDescriptionLocaleId;


        [Title("Skill Data"), SerializeField, OnValueChanged("UpdateEffects", IncludeChildren = true), ValidateInput("ValidateEffects")]
        List<SkillEffect> skillEffectsList;


        [SerializeField, OnValueChanged("SortSkillList", IncludeChildren = true), ValidateInput("ValidateLevels")]
        List<SkillLevelRange> skillLevelsList;

        public string SkillId{ get { return skillId; } }
        public string SkillName{ get { return skillName; } }
        public string SkillNameLocaleId{ get { return LocalizationManager.GetString(skillNameLocaleId); } }
        public string SkillDescriptionLocaleId{ get { return LocalizationManager.GetString(skillDescriptionLocaleId); } }
        public List<SkillLevelRange> SkillLevelsList{ get { return skillLevelsList; } }
        public List<SkillEffect> SkillEffectsList{ get { return skillEffectsList; } }
    }
}
