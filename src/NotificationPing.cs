/*
 * Shows an integer on a text label and keeps it readable through num.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPing : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI textLabel;
    public int num { get; private set; }

    public void SetNumber(int num) {
        textLabel.text = $"{num}";
        this.num = num;
    }
}
