/*
 * Keeps the tracked-quest HUD panel in step with the quest manager on every physics step. It shows
 * the view while a quest is tracked and hides it otherwise. It refreshes the localized title and
 * objective only when the quest or objective data object changes, or after a language change. For
 * resource and crafting objectives it also rebuilds a requirements list and sizes that list's
 * background to fit the label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Equipment;

public class UIHUDQuests : MonoBehaviour, ILocalizationChangeListener
{
    private Doozy.Engine.UI.UIView ViewInstance { get; set; }
    private QuestObjective CurrentObjective { get; set; }
    private Quest CurrentQuest { get; set; }
    
    private RectTransform RectLabelQuestData { get; set; }

    /// <summary>
    /// Set by the localization callback and consumed in FixedUpdate, so a language change triggers
    /// one forced refresh.
    /// </summary>
    private bool RequestLocalizationUpdate { get; set; }

    public TextMeshProUGUI labelTitle;
    public TextMeshProUGUI labelObjective;
    [Space]
    public float questDataPadding = 32;
    public RectTransform questDataView;
    public TextMeshProUGUI labelQuestData;

    private void OnEnable()
    {
        ViewInstance = GetComponent<Doozy.Engine.UI.UIView>();

        RectLabelQuestData = labelQuestData.GetComponent<RectTransform>();
    }

    private void FixedUpdate()
    {
        if (QuestManager.Instance.TrackedRuntimeQuest != null)
        {
            if (ViewInstance.Visibility == Doozy.Engine.UI.VisibilityState.NotVisible)
            {
                ViewInstance.Show(false);
            }

            // Comparing against the last shown data by reference avoids a localization lookup on
            // every step.
            if (RequestLocalizationUpdate || QuestManager.Instance.TrackedRuntimeQuest.Data != CurrentQuest)
            {
                labelTitle.text = LocalizationManager.GetString(QuestManager.Instance.TrackedRuntimeQuest.Data.uiQuestNameStringLocaleId);
                CurrentQuest = QuestManager.Instance.TrackedRuntimeQuest.Data;
            }
            if (RequestLocalizationUpdate || QuestManager.Instance.TrackedRuntimeQuest.CurrentObjectiveRuntime.Data != CurrentObjective)
            {
                labelObjective.text = LocalizationManager.GetString(QuestManager.Instance.TrackedRuntimeQuest.CurrentObjectiveRuntime.Data.UiObjectiveDescriptionStringLocaleId);
                CurrentObjective = QuestManager.Instance.TrackedRuntimeQuest.CurrentObjectiveRuntime.Data;
            }
            // Cleared only after both checks, so a language change refreshes the title and the
            // objective together.
            RequestLocalizationUpdate = false;

            // Quest Data - Requirements
            labelQuestData.text = string.Empty;
            QuestObjectiveRuntime _objRuntime = QuestManager.Instance.TrackedRuntimeQuest.CurrentObjectiveRuntime;
            if (CurrentObjective.ObjectiveKind == QuestObjective.ObjectiveType.CollectResource || CurrentObjective.ObjectiveKind == QuestObjective.ObjectiveType.Craft)
                for (int i = 0; i < _objRuntime.LootRequirementTracking.Count; i++)
                {
                    EquipmentItemStack _stack = _objRuntime.LootRequirementTracking[i];
                    int _currentValue = _objRuntime.LootRequirementValues[i];

                    // Each line is the item name, then the stack count and the same-index entry of
                    // LootRequirementValues separated by a slash. Both lists are read with one
                    // index, so LootRequirementValues needs at least as many entries.
                    labelQuestData.text += _stack.ItemReference.UiNameString + " " + _stack.Count + "/" + _currentValue + "\n";
                }
            
            // The panel is shown only when at least one requirement line was written.
            questDataView.gameObject.SetActive(!labelQuestData.text.Equals(string.Empty));
            // Height is the label rect's current height plus questDataPadding, and width is kept
            // as it is.
            questDataView.sizeDelta = new Vector2(questDataView.sizeDelta.x, RectLabelQuestData.sizeDelta.y + questDataPadding);
        }
        else
        {
            questDataView.gameObject.SetActive(false);
            if (ViewInstance.Visibility == Doozy.Engine.UI.VisibilityState.Visible)
            {
                ViewInstance.Hide(false);
            }
        }
    }

    void ILocalizationChangeListener.OnLocalizationChanged()
    {
        // Only sets a flag; the labels are re-read on the next FixedUpdate in which a quest is
        // tracked.
        RequestLocalizationUpdate = true;
    }
}
