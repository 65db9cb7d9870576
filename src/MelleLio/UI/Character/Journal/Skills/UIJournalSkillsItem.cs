/*
 * Shows one skill in the journal, using its name, its description, its image and the player's
 * current level for that skill from the survivor skill module.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.Character.Journal.Skills
{
    public class UIJournalSkillsItem : MonoBehaviour
    {
        [Header("Components")]
        public TextMeshProUGUI labelTitle;
        public TextMeshProUGUI labelDescription;
        public TextMeshProUGUI labelLevel;
        public Image imagePreview;
        
        [Header("Data")]
        public Skill skillData;
        public Sprite skillImage;
        public string skillLevelLocaleId;

        public void OnSetup()
        {
            // The title and description show the skill's id strings as they are. Only the level
            // label is looked up through LocalizationManager.
            labelTitle.text = skillData.SkillNameLocaleId;
            labelDescription.text = skillData.SkillDescriptionLocaleId;
            imagePreview.sprite = skillImage;
            
            var retrievedString = LocalizationManager.GetString(skillLevelLocaleId);
            // The localized level text is used as a format string, and the level replaces its {0}.
            labelLevel.text = string.Format(retrievedString, SurvivorCore.InstanceSkillModule.GetLevel(skillData));
        }
    }
}
