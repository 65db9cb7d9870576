/*
 * Builds the crafting page. PanelInitialize refreshes every recipe entry, sorts visible ones first
 * and then by Level, and places them into the orderingTargets slots. It also clears each recipe's
 * name from the build and craft ping sets, refreshes the journal's pings and reports the quest
 * trigger. SetupPings counts recipe names still present in those sets to drive the badge. If the
 * panel has not been initialized yet, SetupPings gathers the entries itself.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Game;
using MelleLio.Game.Survivor;
using System.Linq;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;

namespace MelleLio.UI.Character.Journal.Crafting
{
    public class UIJournalCrafting : MonoBehaviour
    {
        /// <summary>
        /// Custom quest trigger reported on every PanelInitialize, including the one each craft
        /// click causes.
        /// </summary>
        public string onOpenQuestTrigger;
        public NotificationPing ping;
        public List<UIJournalOrderableTarget> orderingTargets;

        List<UIJournalCraftingItem> CraftingInstances { get; set; }
        

        public void PanelInitialize()
        {
            CraftingInstances = new List<UIJournalCraftingItem>(GetComponentsInChildren<UIJournalCraftingItem>());
            CraftingInstances.ForEach(x => x.OnSetup());
            // Among hidden entries, Level orders crafting recipes by required skill level; see
            // UIJournalCraftingItem.OnSetup.
            CraftingInstances = CraftingInstances.OrderByDescending(x => x.IsVisible).ThenBy(x => x.Level).ToList();
            for (int i = (CraftingInstances.Count - 1); i >= 0; i--)
            {
                RectTransform t = CraftingInstances[i].GetComponent<RectTransform>();
                t.SetParent(orderingTargets[i].parent);
                t.anchoredPosition = orderingTargets[i].rectPosition;
                t.SetSiblingIndex(0);

                // Pings are keyed by the recipe asset's name. Viewing the page removes the name
                // from both sets, whichever kind the recipe is.
                SurvivorCore.InstanceBuildModule.NewBuildsPings.Remove(CraftingInstances[i].recipe.name);
                SurvivorCore.InstanceCraftModule.NewCraftsPings.Remove(CraftingInstances[i].recipe.name);
            }

            GetComponentInParent<UIJournal>().SetupPings();

            Canvas.ForceUpdateCanvases();
            QuestManager.Instance.OnObjectiveCustomTriggerTracked(onOpenQuestTrigger);
        }

        public void SetupPings()
        {
            SurvivorCraft crafting = SurvivorCore.InstanceCraftModule;
            SurvivorBuilding building = SurvivorCore.InstanceBuildModule;
            int buttonsPinged = 0;
            // The first call fills the list from all children, including inactive ones.
            // PanelInitialize later replaces it with active children only.
            if(CraftingInstances == null)
            {
                CraftingInstances = new List<UIJournalCraftingItem>(GetComponentsInChildren<UIJournalCraftingItem>(true));
            }

            // A name found in both sets counts twice. For example, one recipe pinged for crafting
            // and another for building gives a badge of 2.
            foreach(UIJournalCraftingItem newRecipheEntity in CraftingInstances)
            {
                if (crafting.NewCraftsPings.Contains(newRecipheEntity.recipe.name))
                    buttonsPinged++;
                if (building.NewBuildsPings.Contains(newRecipheEntity.recipe.name))
                    buttonsPinged++;
            }
            ping.gameObject.SetActive(buttonsPinged > 0);
            ping.SetNumber(buttonsPinged);
        }
    }
}
