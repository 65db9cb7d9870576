/*
 * Shows the lightstick model while a configured equipment slot holds an item, and applies decay to
 * that item every environment minute. Initialize hides the model and finds the slot by id. Update
 * then keeps the model's active state matching whether the slot is filled.
 */
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Mapping;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Equipables
{
	public class ItemLightstick : ItemLogicBase, IEnvironmentTimeListener
	{
		[TitleAttribute("Item Logic - Lightstick", null, TitleAlignments.Left)]
		[SerializeField]
		private GameObject renderObject;
		[SerializeField]
		private string lightstickSlot;

		// Public Accessors

		public GameObject RenderObject => renderObject;
		public EquipmentSlot LightstickSlotInstance { get; private set; }

		// Monobehavior Functions

		protected override void OnEnable()
		{
			base.OnEnable();

			EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
			Initialize();
		}

		// Update Functions

		protected override void Update()
		{
			// The object is activated or deactivated only when its state differs from the slot's
			// contents.
			if (LightstickSlotInstance.ItemInstance != null && (!RenderObject.activeSelf))
			{
				RenderObject.SetActive(true);
				return;
			}

			if (LightstickSlotInstance.ItemInstance == null && RenderObject.activeSelf)
			{
				RenderObject.SetActive(false);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (EnvironmentCore.Instance)
				EnvironmentCore.Instance.DeregisterTimeListener(this);
		}

		public override void Initialize()
		{
			base.Initialize();
			RenderObject.SetActive(false);
			// Takes the first equipment slot whose Id equals lightstickSlot.
			LightstickSlotInstance = SurvivorEquipmentInstance.EquipmentSlots.Find(x => x.Id == lightstickSlot);
		}

		void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			// Decay goes to the item in the slot, not to this item, using a fixed amount per
			// minute.
			if (LightstickSlotInstance.ItemInstance != null)
				SurvivorEquipmentInstance.DecayAddActive(LightstickSlotInstance.ItemInstance, false, 0.00069444446f);
		}

		void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{
		}

		void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
		}
	}
}
