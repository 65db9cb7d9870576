/*
 * Shows HUD icons for worn clothing whose item has decayed to 0.8 or more. Start binds each
 * inspector descriptor to the equipment slot with the matching id. Update then turns each slot's
 * object on or off and swaps in the item's icon.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class HUDClothing : MonoBehaviour
{
    [System.Serializable]
    public class UIClothingDescriptor
    {
        public string slotId;
        public GameObject slotObject;
        public Image slotImage;
        [HideInInspector]
        public EquipmentSlot slotInstance;
    }

    public List<UIClothingDescriptor> descriptors;

    private void Start()
    {
        for(int i=0;i<descriptors.Count;i++)
        {
            // Resolved only once, so SurvivorEquipment.Instance must exist by Start; if no slot
            // has this id, slotInstance stays null and Update skips this descriptor.
            descriptors[i].slotInstance = SurvivorEquipment.Instance.EquipmentSlots.Find(x => x.Id == descriptors[i].slotId);
        }
    }
    private void Update()
    {
        for (int i = 0; i < descriptors.Count; i++)
        {
            if (descriptors[i].slotInstance != null)
            {
                var itemRT = descriptors[i].slotInstance.ItemInstance;
                // An empty slot hides the icon; for example, decay 0.79 hides it and 0.8 shows it.
                descriptors[i].slotObject.SetActive(itemRT != null && itemRT.ActualDecayLevel >= 0.8f);
                // The sprite is assigned only when it differs, which avoids a write every frame.
                if (descriptors[i].slotObject.activeSelf && descriptors[i].slotImage.sprite != itemRT.Reference.UiDisplayIcon)
                {
                    descriptors[i].slotImage.sprite = itemRT.Reference.UiDisplayIcon;
                }
            }
        }
    }
}
