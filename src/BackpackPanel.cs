using TMPro;
using UnityEngine;

public class BackpackPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI hoverLabel;

    public TextMeshProUGUI HoverLabel => hoverLabel;

    // Shows the description of the backpack button under the pointer; an empty one clears it.
    public void Hover(string description)
    {
        HoverLabel.text = description;
        HoverLabel.gameObject.SetActive(!string.IsNullOrEmpty(description));
    }
}
