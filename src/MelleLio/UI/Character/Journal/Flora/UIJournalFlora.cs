/*
 * Builds the flora page. PanelInitialize refreshes each flora entry, sorts visible entries first
 * and then by orderPriority, and moves each into its orderingTargets slot. It then zeroes the
 * equipment module's new-flora counter and refreshes the parent journal's pings. SetupPings shows
 * the badge and its number from that counter.
 */
using Rewired;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Game;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.Utilities;

namespace MelleLio.UI.Character.Journal.Flora
{
    public class UIJournalFlora : MonoBehaviour
    {
        public NotificationPing ping;
        public List<UIJournalOrderableTarget> orderingTargets;

        List<UIJournalFloraItem> FloraInstances { get; set; }
        

        public void PanelInitialize()
        {
            FloraInstances = new List<UIJournalFloraItem>(GetComponentsInChildren<UIJournalFloraItem>());
            FloraInstances.ForEach(x => x.OnSetup());
            FloraInstances = FloraInstances.OrderByDescending(x => x.IsVisible).ThenBy(x => x.orderPriority).ToList();
            // The reverse walk with sibling index 0 keeps entries that share a parent in sorted
            // order. It needs at least as many targets as entries.
            for(int i = (FloraInstances.Count - 1); i >= 0; i--)
            {
                RectTransform t = FloraInstances[i].GetComponent<RectTransform>();
                t.SetParent(orderingTargets[i].parent);
                t.anchoredPosition = orderingTargets[i].rectPosition;
                t.SetSiblingIndex(0);
            }

            // Cleared before the journal refreshes, so viewing the page removes the badge.
            SurvivorCore.InstanceEquipmentModule.FloraNewPings = 0;
            GetComponentInParent<UIJournal>().SetupPings();

            Canvas.ForceUpdateCanvases();
        }

        public void SetupPings()
        {
            ping.gameObject.SetActive(SurvivorCore.InstanceEquipmentModule.FloraNewPings > 0);
            ping.SetNumber(SurvivorCore.InstanceEquipmentModule.FloraNewPings);
        }

    }
}
