/*
 * Checks the ui_tab_prev and ui_tab_next actions every frame and presses the tab before or after
 * CurrentButton. Press ignores indices outside the list and buttons that are not interactable, so
 * there is no wrap-around: at CurrentButton 0, previous does nothing. This class only reads
 * CurrentButton, so a press does not move it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.UI.Character
{
    // The inventory's category tabs: the previous and next tab actions press the neighbouring tab's button.
    public class UIInventoryTabs : MonoBehaviour
    {
        [SerializeField] private List<Button> tabButtons = new List<Button>();

        public int CurrentButton { get; set; }

        private void Update()
        {
            if (Control.ListenActionEnd("ui_tab_prev"))
            {
                Press(CurrentButton - 1);
            }

            if (Control.ListenActionEnd("ui_tab_next"))
            {
                Press(CurrentButton + 1);
            }
        }

        private void Press(int index)
        {
            if (index < 0 || index >= tabButtons.Count || !tabButtons[index].interactable)
            {
                return;
            }
            tabButtons[index].onClick.Invoke();
        }
    }
}
