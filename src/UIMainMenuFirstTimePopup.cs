/*
 * Shows a localized info modal once per popupId: the first Start with no stored PlayerPrefs key
 * shows the modal and stores the key, so later runs skip it.
 */
using UnityEngine;
using MelleLio.UI.Globals;
using MelleLio.UI.Globals.Modal;
using MelleLio.Engine.Localization;

public class UIMainMenuFirstTimePopup : MonoBehaviour
{
    public string popupId = "early_access_1";
    public string titleLocaleId;
    public string contentLocaleId;

    private void Start()
    {
        if (!PlayerPrefs.HasKey(popupId))
        {
            UIModalWindow.RequestModalWindow(ModalType.Info, null, LocalizationManager.GetString(contentLocaleId), LocalizationManager.GetString(titleLocaleId), "");
            PlayerPrefs.SetInt(popupId, 1);
        }
    }
}
