/*
 * Holds the icon, progress bar and name text of one affliction row, which UIHUDAffliction fills
 * in.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class UIHUDAfflictionInstance : MonoBehaviour
{
    public Image icon;
    public UIProgressBar treatmentBar;
    public TextMeshProUGUI text;
}
