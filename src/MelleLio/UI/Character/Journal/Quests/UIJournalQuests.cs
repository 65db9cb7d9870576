/*
 * Initializes each child quest item, then counts the items that ended up holding a quest and uses
 * that count to set how many pages the BookPro component can flip through.
 */
using System.Collections.Generic;
using BookCurlPro;
using UnityEngine;

namespace MelleLio.UI.Character.Journal.Quests
{
    public class UIJournalQuests : MonoBehaviour
    {
        private List<UIJournalQuestsItem> QuestInstances { get; set; }
        public int maxPages = 2;

        public void PanelInitialize()
        {
            QuestInstances = new List<UIJournalQuestsItem>(GetComponentsInChildren<UIJournalQuestsItem>());
            QuestInstances.ForEach(x => x.OnSetup());
            var count = QuestInstances.FindAll(x => x.CurrentQuest != null).Count;

            // With the default maxPages of 2, three or more filled items give 2, and two or fewer
            // give 1.
            GetComponent<BookPro>().EndFlippingPaper = count > 2 ? maxPages : maxPages - 1;
        }
    }
}
