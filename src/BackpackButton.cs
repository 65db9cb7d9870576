/*
 * Forwards pointer enter and exit to the assigned BackpackPanel's Hover, passing this button's
 * description on enter and an empty string on exit.
 */
using UnityEngine;

public class BackpackButton : MonoBehaviour
{
    [SerializeField]
    private BackpackPanel backpackPanel;

    [SerializeField]
    private string description;

    public BackpackPanel BackpackPanel { get => backpackPanel; set => backpackPanel = value; }
    public string Description { get => description; set => description = value; }

    public void OnPointerEnter()
    {
        this.BackpackPanel.Hover(this.Description);
    }

    public void OnPointerExit()
    {
        this.BackpackPanel.Hover(string.Empty);
    }
}
