/*
 * Shows one building or crafting recipe in the journal. OnSetup reads the name, preview, required
 * items, visibility and craftability from whichever recipe type is set. It then rebuilds the
 * requirement rows and rewires the craft button. Hidden recipes get an unknown title, a level hint
 * for crafting recipes, and the overlay animation. Clicking builds or crafts through the survivor
 * modules. A craft re-initializes the whole crafting panel and then briefly locks the button.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Crafting;
using Rewired;
using MelleLio.Game.Survivor.Audio;
using DG.Tweening;

namespace MelleLio.UI.Character.Journal.Crafting
{
    public class UIJournalCraftingItem : MonoBehaviour
    {
        [Header("Components")]
        public int orderPriority;
        public TextMeshProUGUI labelTitle;
        public Image imagePreview;
        public Button buttonCraft;
        public Image imageOverlay;
        [Space]
        public GameObject requirementContainer;
        public GameObject requirementTemplate;
        [Header("Data")]
        public ScriptableObject recipe;
        public string labelUnknownLocaleId;
        /// <summary>
        /// Used as a string.Format pattern, with the required skill level as its argument.
        /// </summary>
        public string labelLvlLocaleId = "Lvl.";
        public string labelCraftLocaleId;
        public string labelMissingLocaleId;
        public string labelCraftingLocaleId;
        [Space]
        public Sprite[] overlayImages;
        public float overlayImagesUpdate = 0.1f;
        
        Coroutine OverlayAnimRoutine { get; set; }

        /// <summary>
        /// 9999 remains when OnSetup returns early, so such entries sort after hidden entries with
        /// lower levels.
        /// </summary>
        public int Level { get; private set; } = 9999;
        public bool IsVisible { get; private set; }
        
        void OnEnable()
        {
        }

        public void OnSetup()
        {
            // With no recipe, the entry keeps its prefab state and IsVisible stays false.
            if (recipe == null) return;

            string outCraftName = string.Empty;
            Sprite outPreview = null;
            List<EquipmentItemStack> outReqItems = null;
            
            bool outCanSee = true;
            bool outCanCraft = false;
            if (recipe is BuildingRecipe br)
            {
                outCraftName = LocalizationManager.GetString(br.BuildNameStringId);
                outPreview = br.UiDisplayPreview;
                outReqItems = br.RequiredItems;
                outCanSee = SurvivorCore.InstanceBuildModule.BlueprintsAvailableFor(br);
                // Buildings are always marked craftable, so their button is interactable whenever
                // it is shown.
                outCanCraft = true;
                Level = orderPriority;
            }
            else if (recipe is CraftingRecipe cr)
            {
                outCraftName = cr.ResultItem.ItemReference.UiNameString;
                outPreview = cr.UiDisplayPreview;
                outReqItems = cr.RequiredItems;
                outCanSee = SurvivorCore.InstanceCraftModule.BlueprintsAvailableFor(cr);
                outCanCraft = SurvivorCore.InstanceCraftModule.CanCraft(cr);
                // Visible recipes use orderPriority. Hidden recipes use their required skill
                // level, or 999 if there is none. For example, a hidden recipe needing level 3
                // gets 3 and sorts ahead of a hidden recipe with no requirement.
                Level = outCanSee ? orderPriority : cr.requiresSkillLevel > 0 ? cr.requiresSkillLevel : 999;
            }

            // Level is already chosen at this point, so debug visibility does not change the sort
            // key.
            outCanSee |= UIJournal.journalDebug;
            IsVisible = outCanSee;
            imagePreview.gameObject.SetActive(outCanSee);
            buttonCraft.gameObject.SetActive(outCanSee);
            imageOverlay.gameObject.SetActive(!outCanSee);

            //Rebuild required items list
            TransformUtil.DestroyAllChildren(requirementContainer.transform);
            buttonCraft.interactable = outCanCraft;
            string labelCraftingStr = LocalizationManager.GetString(outCanCraft ? labelCraftLocaleId : labelMissingLocaleId);
            buttonCraft.GetComponentInChildren<TextMeshProUGUI>(true).text = labelCraftingStr;
            // Turns off automatic UI navigation for the button.
            buttonCraft.navigation = new Navigation() { mode = Navigation.Mode.None };
            // OnSetup runs again after every craft. Clearing listeners first keeps handlers from
            // stacking, which would craft several times per click.
            buttonCraft.onClick.RemoveAllListeners();
            buttonCraft.onClick.AddListener(OnCraftClick);

            if (outCanSee)
            {
                for (int i = 0; i < outReqItems.Count; i++)
                {
                    // The requirement template must hold at least two TextMeshProUGUI children:
                    // the item name first, then the count, such as "x3".
                    TextMeshProUGUI[] instReqObj = Instantiate(requirementTemplate, requirementContainer.transform).GetComponentsInChildren<TextMeshProUGUI>();
                    instReqObj[0].text = outReqItems[i].ItemReference.UiNameString;
                    instReqObj[1].text = "x" + outReqItems[i].Count;
                }

                labelTitle.text = outCraftName;
                imagePreview.sprite = outPreview;
            }
            else
            {
                labelTitle.text = LocalizationManager.GetString(labelUnknownLocaleId);
                // Hidden crafting recipes with a skill requirement get a second title line holding
                // the formatted level in parentheses.
                if (recipe is CraftingRecipe cr2 && cr2.requiresSkillLevel > 0) 
                {
                    string lvlPrefix = string.Format(LocalizationManager.GetString(labelLvlLocaleId), cr2.requiresSkillLevel);
                    labelTitle.text += "\n(" + lvlPrefix + ")";
                }
                if (OverlayAnimRoutine != null) StopCoroutine(OverlayAnimRoutine);
                OverlayAnimRoutine = StartCoroutine(OverlayAnimationRoutine());
            }
        }

        public void OnCraftClick()
        {
            if (recipe == null) return;

            // Building does not refresh the panel; only the crafting path below does.
            if (recipe is BuildingRecipe br)
            {
                SurvivorCore.InstanceBuildModule.Build(br);
            }
            else if (recipe is CraftingRecipe cr)
            {
                SurvivorCore.InstanceCraftModule.Craft(cr);
                // Re-running the panel refreshes craftability, order and pings for every entry
                // after the inventory change.
                GetComponentInParent<UIJournalCrafting>().PanelInitialize();
                // Started after PanelInitialize, so the timeout caches the button state and label
                // that OnSetup has just set.
                StartCoroutine(CraftButtonTimeout());
            }
        }

        private IEnumerator OverlayAnimationRoutine()
        {
            imageOverlay.enabled = false;
            for (int i = 0; i < overlayImages.Length; i++)
            {
                yield return new WaitForSecondsRealtime(overlayImagesUpdate);
                imageOverlay.enabled = true;
                imageOverlay.sprite = overlayImages[i];
            }

            OverlayAnimRoutine = null;
        }
        
        /// <summary>
        /// Disables the button and shows the crafting label for 0.5 real seconds, then restores the
        /// cached state and text. If another OnSetup runs in between, its values are overwritten by
        /// the restore.
        /// </summary>
        private IEnumerator CraftButtonTimeout()
        {
            TextMeshProUGUI textMesh = buttonCraft.GetComponentInChildren<TextMeshProUGUI>();
            bool cachedState = buttonCraft.interactable;
            string cachedStr = textMesh.text;
            buttonCraft.interactable = false;
            textMesh.text = LocalizationManager.GetString(labelCraftingLocaleId);

            yield return new WaitForSecondsRealtime(0.5f);
            buttonCraft.interactable = cachedState;
            textMesh.text = cachedStr;
        }
    }
}
