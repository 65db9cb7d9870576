/*
 * Fills one journal quest entry from the quest at its index among the active, not yet completed
 * quests, or hides its labels and button when there is no quest at that index. Objectives are
 * written as lines where completed ones are struck through and the list stops at the first active
 * one. For Deliver and Craft objectives it also spawns one row per tracked item requirement. The
 * track button marks the quest as tracked and then re-runs the parent panel's PanelInitialize, so
 * every entry refreshes its text and button state.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.Character.Journal.Quests
{
    public class UIJournalQuestsItem : MonoBehaviour
    {
        [Header("Components")]
        public TextMeshProUGUI labelTitle;
        public TextMeshProUGUI labelDescription;
        public TextMeshProUGUI labelObjective;
        public Transform requirementContainer;
        public Button QuestTrackButton;
        public string questTrackLocaleId;
        public string questTrackedLocaleId;
        
        [Header("Data")]
        [Min(0)]
        public int index;
        public GameObject requirementTemplate;
        
        /// <summary>
        /// Null when there is no quest at this index; UIJournalQuests counts the non-null values.
        /// </summary>
        public QuestRuntime CurrentQuest { get; private set; }

        public void OnSetup()
        {
            var validQuests = QuestManager.Instance.RuntimeQuests.FindAll(x => x.IsActive && !x.IsComplete);
            var hasQuest = index < validQuests.Count;
            // Cleared before the early return so an entry that held a quest on an earlier setup
            // reports none now.
            CurrentQuest = null;
            
            labelTitle.gameObject.SetActive(hasQuest);
            labelDescription.gameObject.SetActive(hasQuest);
            labelObjective.gameObject.SetActive(hasQuest);
            QuestTrackButton.gameObject.SetActive(hasQuest);
            
            // Requirement rows from the previous setup are destroyed each time, so repeated calls
            // do not stack them.
            TransformUtil.DestroyAllChildren(requirementContainer);
            if (!hasQuest)
            {
                return;   
            }

            CurrentQuest = validQuests[index];
            labelTitle.text = LocalizationManager.GetString(CurrentQuest.Data.uiQuestNameStringLocaleId);
            labelDescription.text = LocalizationManager.GetString(CurrentQuest.Data.uiQuestDescriptionStringLocaleId);

            var objString = string.Empty;
            for (int i = 0; i < CurrentQuest.Objectives.Count; i++)
            {
                QuestObjectiveRuntime obj = CurrentQuest.Objectives[i];
             
                string objDescription = LocalizationManager.GetString(obj.Data.UiObjectiveDescriptionStringLocaleId);
                string red = ColorUtility.ToHtmlStringRGBA(new Color32(0,0,0, 170));
                
                // The last objective has no next one, so its compared description is the empty
                // string.
                QuestObjectiveRuntime next = i < CurrentQuest.Objectives.Count - 1  ? CurrentQuest.Objectives[i + 1] : null;
                
                string nextDescription = next != null ? LocalizationManager.GetString(next.Data.UiObjectiveDescriptionStringLocaleId) : string.Empty;
    
                // When consecutive objectives share the same localized text, only the last of that
                // run is considered, so the line is not printed twice.
                if (nextDescription == objDescription)
                {
                    continue;
                }
                
                // Objectives that are neither complete nor active add no line.
                if (obj.IsComplete)
                {
                    objString += "- <s>" + $"<color=#{red}>" + LocalizationManager.GetString(obj.Data.UiObjectiveDescriptionStringLocaleId) + "</color>" + "</s>";
                    objString += "\n";   
                }
                else if (obj.IsActive)
                {
                    objString += "- " + LocalizationManager.GetString(obj.Data.UiObjectiveDescriptionStringLocaleId);
                    objString += "\n";
                    // Stops at the first active objective, so objectives after it stay hidden.
                    break;
                }
            }

            labelObjective.text = objString;

            if (CurrentQuest.IsTracked == true)
            {
                var valueString = LocalizationManager.GetString(questTrackedLocaleId);
                QuestTrackButton.GetComponentInChildren<TextMeshProUGUI>().text = valueString;
                QuestTrackButton.interactable = false;
            }
            else
            {
                var valueString = LocalizationManager.GetString(questTrackLocaleId);
                QuestTrackButton.GetComponentInChildren<TextMeshProUGUI>().text = valueString;
                QuestTrackButton.interactable = true;
            }
            
            // Old listeners are removed first because OnSetup runs again after every track, and
            // otherwise OnTrack would be added once per refresh.
            QuestTrackButton.onClick.RemoveAllListeners();
            QuestTrackButton.onClick.AddListener(OnTrack);

            // Only uses the quest's current objective; LootRequirementValues is read with the same
            // index as LootRequirementTracking, so the two lists are expected to line up.
            if ((CurrentQuest.CurrentObjectiveRuntime.Data.ObjectiveKind == QuestObjective.ObjectiveType.Deliver
                || CurrentQuest.CurrentObjectiveRuntime.Data.ObjectiveKind == QuestObjective.ObjectiveType.Craft)
                && CurrentQuest.CurrentObjectiveRuntime.LootRequirementTracking.Count > 0)
            {
                for (var j = 0; j < CurrentQuest.CurrentObjectiveRuntime.LootRequirementTracking.Count; j++)
                {
                    EquipmentItemStack itemStack = CurrentQuest.CurrentObjectiveRuntime.LootRequirementTracking[j];
                    //Add Items for Text Line
                    GameObject lootPayload = Instantiate(requirementTemplate,requirementContainer);
                    lootPayload.transform.localScale = Vector3.one;
                    // The template needs at least two text components: the first gets the item
                    // name and the second gets "have/need", for example "3/5".
                    TextMeshProUGUI[] lintRequirement = lootPayload.GetComponentsInChildren<TextMeshProUGUI>();
                    lintRequirement[0].text = "- " + itemStack.ItemReference.UiNameString;
                    lintRequirement[1].text = $"{itemStack.Count}/{CurrentQuest.CurrentObjectiveRuntime.LootRequirementValues[j]}";
                }
            }
            
            // Forces the layout to rebuild now, so the newly added rows are sized in this same
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInChildren<LayoutGroup>().GetComponent<RectTransform>());
        }

        public void OnTrack()
        {
            QuestManager.Instance.QuestTrack(CurrentQuest, true);
            // Refreshes the whole panel rather than only this entry, so the other entries and the
            // page count also update.
            GetComponentInParent<UIJournalQuests>().PanelInitialize();
        }
    }
}
