/*
 * A carried wood log that is active only while the loot notification has given it a runtime item
 * the survivor's equipment still holds. Update works out the carry state every frame. On a change,
 * it sets the carry animation, pauses sprinting, claims or releases the "woodlog" handheld
 * override, and shows or hides the model and the carry HUD prompt. While the log is carried, the
 * drop control removes it and reports a quest trigger.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

using Sirenix.OdinInspector;

using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Engine.Localization;

namespace MelleLio.Game.Mechanics.Equipables
{
    public class ItemWoodLog : ItemLogicBase, IEquipmentLootListener
    {
        [TitleAttribute("Item Logic - Wood Log")]
        [SerializeField]
        private GameObject renderObject;

        [SerializeField]
        private EquipmentItem itemRef;

        [SerializeField]
        private string controlDropItem;

        [SerializeField]
        private string woodCarryAnimationProperty = "Main_Item_Wood_Enable";

        [SerializeField]
        private string hudFormatLocaleId = "ui_hud_carryformat";

        /// <summary>
        /// Starts true, so without a log the first Update sees a change and runs the full release
        /// path: the model is hidden, the override is reset and the HUD is hidden.
        /// </summary>
        private bool CarryState { get; set; } = true;

        protected override void OnEnable()
        {
            base.OnEnable();
            Initialize();
        }

        protected override void Update()
        {
            bool currentCarryState = EquipmentItemInstance != null && SurvivorEquipmentInstance.ContainsItem(EquipmentItemInstance);

            if (currentCarryState)
            {
                // The base update runs only while the log is carried.
                base.Update();
                if (Control.ListenActionStart(controlDropItem))
                {
                    SurvivorEquipmentInstance.DropItem(EquipmentItemInstance);
                    QuestManager.Instance.OnObjectiveCustomTriggerTracked("tutorial_droplog");
                }
            }

            if (currentCarryState != CarryState)
            {
                SurvivorAnimatorInstance.SetBoolProperty(woodCarryAnimationProperty, currentCarryState);
                SurvivorCoreInstance.SprintingPaused = currentCarryState;

                if (currentCarryState)
                {
                    // The model appears 0.3 s later. ToggleGraphics reads CarryState after the
                    // wait, and CarryState is set below in this same frame, so a drop within those
                    // 0.3 s keeps the model hidden.
                    StartCoroutine(ToggleGraphics());
                }
                else
                {
                    renderObject.SetActive(currentCarryState);
                }

                if (currentCarryState)
                {
                    SurvivorEquipmentInstance.HandheldOverrideStart("woodlog");
                }
                else
                {
                    SurvivorEquipmentInstance.HandheldOverrideReset();
                }

                CarryState = currentCarryState;

                if (CarryState)
                {
                    // Fills the localized format with the drop control's name, so the prompt names
                    // the key that drops the log.
                    UIHUDCarry.Show(string.Format(LocalizationManager.GetString(hudFormatLocaleId), Control.GetControlName(controlDropItem)));
                }
                else
                {
                   UIHUDCarry.Hide();
                }
            }
        }

        private IEnumerator ToggleGraphics()
        {
            yield return new WaitForSeconds(0.3f);

            renderObject.SetActive(CarryState);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Initialize runs on every enable, so the listener is removed before it is added again
            // for itemRef.
            SurvivorEquipmentInstance.UnregisterLootNotifyListener(this);
            SurvivorEquipmentInstance.RegisterLootNotifyListener(this, itemRef);
        }

        public void OnSurvivorEquipmentLootNotify(EquipmentItemRuntime itemInstance)
        {
            // The stored instance drives the carry check in Update.
            EquipmentItemInstance = itemInstance;
        }
    } 
}
