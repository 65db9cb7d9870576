/*
 * Initializes each child notes item when the journal notes panel is set up, by collecting every
 * child item and calling its OnSetup in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.UI.Character.Journal.Notes
{
    public class UIJournalNotes : MonoBehaviour
    {
        private List<UIJournalNotesItem> NotesInstances { get; set; }
        
        public void PanelInitialize()
        {
            NotesInstances = new List<UIJournalNotesItem>(GetComponentsInChildren<UIJournalNotesItem>());
            NotesInstances.ForEach(x => x.OnSetup());
        }
    }
}
