/*
 * Scene object for one equipable item inside a slot container, matched by its descriptor asset.
 * Setup stores the runtime item and initializes the ItemLogicBase on the same object, which is
 * fetched once and cached. SetRenderState switches that logic component and every child renderer
 * on or off together.
 */
using MelleLio.Game.Mechanics.Equipables;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Equipment
{
	public class EquipmentSlotObjectInstance : MonoBehaviour
	{
		[SerializeField, Header("Setup")]
		private EquipmentItem equipmentItemDescriptor;

		public EquipmentItem EquipmentItemDescriptor
		{
			get { return equipmentItemDescriptor; }
		}

		public EquipmentItemRuntime EquipmentItemInstance { get; set; }
		public Renderer[] RenderInstances { get; private set; }
		public ItemLogicBase ItemLogicInstance { get; private set; }

		public void Setup(EquipmentItemRuntime equipmentItemInstance)
		{
			EquipmentItemInstance = equipmentItemInstance;

			if (ItemLogicInstance == null)
			{
				ItemLogicInstance = GetComponent<ItemLogicBase>();
			}

			ItemLogicInstance?.Initialize();
		}

		public void SetRenderState(bool active)
		{
			if (ItemLogicInstance == null)
			{
				ItemLogicInstance = GetComponent<ItemLogicBase>();
			}

			if (ItemLogicInstance != null)
			{
				ItemLogicInstance.enabled = active;
			}

			// Renderers are collected again on each call, so children added later are included.
			RenderInstances = GetComponentsInChildren<Renderer>();
			foreach (var renderInstance in RenderInstances)
			{
				renderInstance.enabled = active;
			}
		}
	}
}
