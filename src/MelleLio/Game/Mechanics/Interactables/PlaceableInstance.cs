/*
 * Stands for an item that has been set down in the world. It holds one runtime item, gives it back
 * to the survivor and destroys itself when interacted with, and warms that item every game minute.
 * Warmth is a base 3 when the local temperature is above -1, plus PerFireBonus for each non-static
 * temperature volume whose parent fire is burning. Clothing dries and skins cure in proportion to
 * that warmth. The state is saved under "place_" plus the transform's id in entry "i"; a load that
 * leaves no item destroys the object.
 */
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.UI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class PlaceableInstance : InteractionLogic, IEnvironmentTimeListener, ISaveable
    {
        #region Properties

        /// <summary>
        /// Example: at a local temperature of 5 with two burning fires and a bonus of 1, the total
        /// warmth is 3+1+1 = 5.
        /// </summary>
        public float PerFireBonus => perFireBonus;
        public EquipmentItemRuntime ItemInstance { get; private set; }
        EnvironmentModuleTemperature EnvironmentModuleTemperature { get; set; }

        #endregion

        protected void OnEnable()
        {
            EnvironmentCore.Instance.RegisterTimeListener(this, this.gameObject);
        }

        void OnDisable()
        {
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// Until an item is set, minute ticks do nothing and OnTake logs an error.
        /// </summary>
        public void OnPlaced(EquipmentItemRuntime itemInstance)
        {
            ItemInstance = itemInstance;
        }

        public void OnTake()
        {
            if (ItemInstance == null)
            {
                Debug.LogError("Placeable instance with null item. This should not happen!");
                return;
            }
            SurvivorEquipmentInstance.AddItem(ItemInstance, true, false);

            // Destroy takes effect later in the frame, so clearing the item here makes any minute
            // tick in between return early.
            ItemInstance = null;

            InteractionEntity.InteractOver();

            Destroy(this.gameObject);
        }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, null);
            // Interacting hands the item back at once; there is no menu.
            OnTake();
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            UIUsablePanel useUI = UiUsePanel;
        }
        #region IEnvironmentTimeListener
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            if (ItemInstance == null)
            {
                return;
            }

            float temperatureBonus = 0f;

            // Cached on first use and reused on later ticks.
            if (EnvironmentModuleTemperature == null)
            {
                EnvironmentModuleTemperature = enviCoreInstance.GetComponent<EnvironmentModuleTemperature>();
            }

            float enviTemp = EnvironmentModuleTemperature.Evaluate(this.transform.position, true, false);

            // Below -1 the base warmth is 0, so only burning fires can dry or cure the item.
            if (enviTemp > -1f)
            {
                temperatureBonus = 3f;
            }

            foreach (var volume in EnvironmentModuleTemperature.EvaluateVolumes(this.transform.position))
            {
                // Static volumes never count; a non-static volume adds warmth only when its parent
                // fire is burning.
                if (volume.IsStatic)
                {
                    continue;
                }

                if (volume.ParentInstance != null)
                {
                    if (volume.ParentInstance.State == FireState.BURNING)
                    {
                        temperatureBonus += PerFireBonus;
                    }
                }
            }

            //Warmth dries clothing and cures skins
            if (ItemInstance.Reference.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing))
            {
                // Example: with DrySpeed 6 and warmth 3, wetness falls by 0.1 × 3 = 0.3 per
                // minute.
                ItemInstance.ActualWetness -= ((ItemInstance.Reference.DrySpeed / 60f) * temperatureBonus);
            }
            if (ItemInstance.Reference.IsClass(EquipmentItem.ItemType.Crafting, EquipmentItem.CraftingSubType.Skin))
            {
                // At warmth 1, a full day of 1440 minutes adds exactly CuringSpeed; at warmth 3 it
                // adds three times that.
                ItemInstance.MaterialSkinCured += (((ItemInstance.Reference.CuringSpeed / 24f) / 60f) * temperatureBonus);
            }
        }

        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
        }

        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {

        }

        #endregion IEnvironmentTimeListener

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            SaveContainer container = SaveManager.Instance.ReadContainer("place_" + TransformSaveUtils.GetIdOfTransform(transform));
            if (container == null)
            {
                return;
            }

            // A missing entry and an explicitly saved null both leave ItemInstance unchanged.
            EquipmentItemRuntime.Saveable savedItem = container.GetEntry<EquipmentItemRuntime.Saveable>("i");

            if (savedItem != null)
            {
                EquipmentItem foundItem = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == savedItem.referenceId);
                if (foundItem != null)
                {
                    ItemInstance = new EquipmentItemRuntime(foundItem);
                    ItemInstance.SetupFromSave(savedItem, SurvivorEquipment.Instance.ItemDatabase);
                }
            }

            // An object still holding no item after loading, including one saved empty or one
            // whose item is gone from the database, is removed.
            if (ItemInstance == null)
            {
                Destroy(gameObject);
            }
        }

        public override void OnGameSaving()
        {
            base.OnGameSaving();

            SaveContainer container = new SaveContainer("place_" + TransformSaveUtils.GetIdOfTransform(transform));

            if (ItemInstance != null)
            {
                container.SetEntry("i", new EquipmentItemRuntime.Saveable(ItemInstance));
            }
            else
            {
                // Writes an explicit null, so a later load destroys this object unless it already
                // holds an item.
                container.SetEntry<EquipmentItemRuntime.Saveable>("i", null);
            }

            SaveManager.Instance.UpdateSave(container);
        }

        #region Editor

        [SerializeField]
        private float perFireBonus = 1f;

        #endregion
    }
}
