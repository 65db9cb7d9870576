/*
 * Drives the fishing HUD through static calls on one lazily found scene instance. Show refreshes
 * the control hint and reveals the view with its progress bar. Update feeds in distance, tension
 * and hook state on each call, and Hide conceals the view.
 */
using MelleLio.Engine.Localization;
using MelleLio.UI.Globals;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIHUDFishing : MonoBehaviour
{
    private static UIHUDFishing instance = null;

    public static UIHUDFishing Instance
    { // Lazy load Singleton
        get
        {
            if (instance == null)
                instance = FindObjectOfType<UIHUDFishing>();
            return instance;
        }
    }
    public UIProgressBar progressBar;
    public Gradient progressBarTensionGradient;
    public TextMeshProUGUI controlsLabel;
    public string localizationFormat;
    public string localizationInspectFormat;
    public string tackleControl;
    public string cancelControl;
    [Space]
    public Image fishSprite;
    public Image hookSprite;

    public static void Show()
    {
        Instance.UpdateLabels(false);
        Instance.GetComponent<Doozy.Engine.UI.UIView>().Show(false);

        Instance.ToggleBar(true);
    }

    public static void Hide()
    {
        Instance.GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
    }

    public static void Update(float normalizedDistance, float tension, bool hooked)
    {
        Instance.progressBar.Value = normalizedDistance;
        // Tension is clamped to 0..1 before the gradient is sampled, so a tension of 1.4 takes the
        // gradient's end colour.
        Instance.progressBar.ValueTarget.color = Instance.progressBarTensionGradient.Evaluate(Mathf.Clamp01(tension));

        // Exactly one icon shows at a time: the fish once hooked, the hook otherwise.
        Instance.fishSprite.enabled = hooked;
        instance.hookSprite.enabled = !hooked;
    }

    public void UpdateLabels(bool inspect)
    {
        string value = LocalizationManager.GetString(inspect ? localizationInspectFormat : localizationFormat);
        // The localized format gets the display names of the tackle and cancel controls as {0} and
        // {1}.
        controlsLabel.text = string.Format(value, Control.GetControlName(tackleControl), Control.GetControlName(cancelControl));
    }
    public void UpdateLabels(string customLabel)
    {
        controlsLabel.text = LocalizationManager.GetString(customLabel);
    }

    public void ToggleBar(bool barValue)
    {
        // Toggles the bar's parent object, so any siblings under that parent appear and hide along
        // with the bar.
        progressBar.transform.parent.gameObject.SetActive(barValue);
    }
}
