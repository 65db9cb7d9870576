/*
 * Builds the afflictions page of the journal. PanelInitialize collects the affliction entries
 * under this object and has each one refresh itself. It sorts visible entries ahead of hidden
 * ones, then by orderPriority, and moves each entry into the orderingTargets slot with the same
 * index. It then zeroes the health module's new-affliction counter and asks the parent UIJournal
 * to refresh its pings. SetupPings shows the badge only while that counter is above zero.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelleLio.Game;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Difficulty;
using MelleLio.Engine.Localization;

namespace MelleLio.UI.Character.Journal.Afflictions
{
    public class UIJournalAfflictions : MonoBehaviour
    {
        public NotificationPing ping;
        public List<UIJournalOrderableTarget> orderingTargets;

        List<UIJournalAfflictionsItem> AfflictionInstances { get; set; }
        

        public void PanelInitialize()
        {
            AfflictionInstances = new List<UIJournalAfflictionsItem>(GetComponentsInChildren<UIJournalAfflictionsItem>());
            AfflictionInstances.ForEach(x => x.OnSetup());
            // IsVisible is only meaningful after OnSetup, so the sort must follow the ForEach
            // above.
            AfflictionInstances = AfflictionInstances.OrderByDescending(x => x.IsVisible).ThenBy(x => x.orderPriority).ToList();
            // Walking backwards and moving each entry to sibling index 0 leaves entries that share
            // a parent in sorted order. orderingTargets needs at least as many slots as there are
            // entries, or indexing throws.
            for (int i = (AfflictionInstances.Count - 1); i >= 0; i--)
            {
                RectTransform t = AfflictionInstances[i].GetComponent<RectTransform>();
                t.SetParent(orderingTargets[i].parent);
                t.anchoredPosition = orderingTargets[i].rectPosition;
                t.SetSiblingIndex(0);
            }

            // The counter is cleared before the journal refreshes its pings, so the badge
            // disappears once the page has been opened.
            SurvivorCore.InstanceHealthModule.AfflictionNewPings = 0;
            GetComponentInParent<UIJournal>().SetupPings();

            // Forces a layout pass so the repositioned entries are laid out this frame.
            Canvas.ForceUpdateCanvases();
        }

        public void SetupPings()
        {
            ping.gameObject.SetActive(SurvivorCore.InstanceHealthModule.AfflictionNewPings > 0);
            ping.SetNumber(SurvivorCore.InstanceHealthModule.AfflictionNewPings);
        }

    }
}
