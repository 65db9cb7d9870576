/*
 * Rebuilds the handheld-item HUD every frame from SurvivorEquipment: condition fill, icon, ammo
 * bubbles, a decay warning and a control hint text. All bubbles are hidden and the hint text is
 * restarted at the top of each Update, so only conditions true in the current frame stay visible.
 * The hint always begins with the general hints and a size tag that is closed at the end, whether
 * or not an item is held.
 */
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using MelleLio.Engine.Localization;

public class UIFirstPersonItems : MonoBehaviour {

    public Image progressSprite;

    public Image iconSprite;

    public Image bubbleNoBullet;

    public Image bubbleNoArrow;

    public Image bubbleAmmoLoaded;

    public Image bubbleAmmoMissing;

    public TextMeshProUGUI labelWarning;

    public TextMeshProUGUI labelBullets;

    public TextMeshProUGUI labelControls;

    public UIView uiViewCurrentItem;

    public string itemRifleHintsLocaleId;

    public string itemBowHintsLocaleId;

    public string holdBreathHintLocaleId;

    public string itemMeleeHintsLocaleId;

    public string itemRodHintsLocaleId;

    public string itemTorchHintsLocaleId;

    public string itemGeneralHintsLocaleId;

    private void Update() {

        bubbleNoBullet.gameObject.SetActive(false);
        bubbleNoArrow.gameObject.SetActive(false);
        bubbleAmmoLoaded.gameObject.SetActive(false);
        bubbleAmmoMissing.gameObject.SetActive(false);

        // The <size=120%> tag opened here is closed by the "</size>" appended at the end, so
        // item-specific hints render larger than the general ones.
        labelControls.text = LocalizationManager.GetString(itemGeneralHintsLocaleId) + "\n\n<size=120%>";

        if (SurvivorEquipment.Instance.EquipmentHandheldInstance.ItemInstance != null) {

            EquipmentItemRuntime item = SurvivorEquipment.Instance.EquipmentHandheldInstance.ItemInstance;

            uiViewCurrentItem.Show(false);

            // Condition is shown as 1 - decay, clamped: decay 0.3 fills 70%, and decay above 1
            // empties the sprite.
            progressSprite.fillAmount = Mathf.Clamp01(1f - item.ActualDecayLevel);

            iconSprite.sprite = item.Reference.UiDisplayIcon;

            if (item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged)) {

                // With no ammo available, the missing bubble shows together with either the arrow
                // or the bullet variant, chosen by IsBow.
                if (SurvivorEquipment.Instance.GetAmmoFor(item) == null) {

                    bubbleAmmoMissing.gameObject.SetActive(true);

                    bubbleNoBullet.gameObject.SetActive(!item.Reference.IsBow);
                    bubbleNoArrow.gameObject.SetActive(item.Reference.IsBow);

                }

                // Bows show no loaded count; guns show GunLoadedAmmo even when reserve ammo is
                // missing.
                if (!item.Reference.IsBow) {

                    bubbleAmmoLoaded.gameObject.SetActive(true);
                    labelBullets.text = item.GunLoadedAmmo.ToString();

                }

            }

            // equipment instructions

            if (item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Melee)) {

                labelControls.text += LocalizationManager.GetString(itemMeleeHintsLocaleId);

            } else if (item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged)) {

                if (item.Reference.IsBow) {

                    labelControls.text += LocalizationManager.GetString(itemBowHintsLocaleId);

                } else {

                    labelControls.text += LocalizationManager.GetString(itemRifleHintsLocaleId);

                }

                // The hold-breath hint is added only in frames where this action is reported, so
                // the text can change from frame to frame.
                if (Control.ListenAction("interaction_item_action_2")) {

                    labelControls.text += "\n" + LocalizationManager.GetString(holdBreathHintLocaleId);

                }

            } else if (item.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Tool)) {

                // Tools are told apart only by their ReferenceId prefix; other tools get no
                // specific hint.
                if (item.ReferenceId.StartsWith("fishing")) {

                    labelControls.text += LocalizationManager.GetString(itemRodHintsLocaleId);

                } else if (item.ReferenceId.StartsWith("torch")) {

                    labelControls.text += LocalizationManager.GetString(itemTorchHintsLocaleId);

                }

            }

            // The warning appears at decay 0.8 or above, that is at 20% condition or less.
            labelWarning.gameObject.SetActive(item.ActualDecayLevel >= 0.8f);

        } else {

            uiViewCurrentItem.Hide(false);

        }

        labelControls.text += "</size>";

    }

}
