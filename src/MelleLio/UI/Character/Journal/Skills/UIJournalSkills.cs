/*
 * Initializes each child skill item when the journal skills panel is set up, calling OnSetup on
 * every item found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.UI.Character.Journal.Skills
{
    public class UIJournalSkills : MonoBehaviour
    {
        private List<UIJournalSkillsItem> Skills { get; set; }
        
        public void PanelInitialize()
        {
            Skills = new List<UIJournalSkillsItem>(GetComponentsInChildren<UIJournalSkillsItem>());
            Skills.ForEach(x => x.OnSetup());
        }
    }
}
