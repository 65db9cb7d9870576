/*
 * Static calls that show a HUD view with caller-supplied text or hide it, working through one
 * lazily found scene instance.
 */
using UnityEngine;
using TMPro;

public class UIHUDCarry : MonoBehaviour
{
    private static UIHUDCarry instance = null;

    public static UIHUDCarry Instance
    { // Lazy load Singleton
        get
        {
            if (instance == null)
                instance = FindObjectOfType<UIHUDCarry>();
            return instance;
        }
    }

    private void OnEnable()
    {
        // Registering the instance on enable lets later Instance calls skip the scene search.
        instance = this;
    }

    public static void Show(string value)
    {
        Instance.GetComponent<Doozy.Engine.UI.UIView>().Show(false);
        Instance.GetComponentInChildren<TextMeshProUGUI>().text = value;
    }

    public static void Hide()
    {
        Instance.GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
    }
}
