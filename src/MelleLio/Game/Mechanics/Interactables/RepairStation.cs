/*
 * Repairs tools through the backpack UI. Initialize opens it with a tool slot. Once a tool is
 * placed, one material slot appears for each of the tool's mending materials, spread around the
 * camera target. Inventory slot callbacks move items between the survivor's equipment and these
 * slots. When every required material is present, the tool's decay drops by its mending value, the
 * tool goes back to the backpack and the UI closes. Deinitialize returns any tool and materials
 * still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
using TMPro;
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI;
using MelleLio.UI.Character;
using MelleLio.Engine.Localization;

namespace MelleLio.Game.Mechanics.Interactables
{
	public class RepairStation : InteractionLogic, IInventorySlotIOHandler
	{
		[Header("Slot Localization")]
		public string slotToolLocaleId = "Tool";
		public string slotMaterialLocaleId = "Material";

		public string repairAnimationId;

		public Transform displayContainer;
		/// <summary>
		/// Null when no tool is placed.
		/// </summary>
		private EquipmentItemRuntime ToolSlot { get; set; }
		/// <summary>
		/// Sized to the tool's mending material count, with null entries for empty slots.
		/// </summary>
		private List<EquipmentItemRuntime> RequirementSlot { get; set; }

		/// <summary>
		/// Rebuilds the slot descriptors and the tool's display model. The backpack shows Tool
		/// category items while the tool slot is empty, and Craft category items once a tool is in
		/// place.
		/// </summary>
		private void RefreshSlots(bool show)
		{
			var outputs = new List<UIInventory.InventoryOutputDescriptor>();
			EquipmentItem.BackpackCategory category = EquipmentItem.BackpackCategory.Tool;

			// Clear from instance
			TransformUtil.DestroyAllChildren(displayContainer);

			// Register target tool
			var outputDescriptor = new UIInventory.InventoryOutputDescriptor();
			outputDescriptor.currentInstance.Add(ToolSlot);
			outputDescriptor.handler = this;
			outputDescriptor.identifier = "tool";
			outputDescriptor.label = LocalizationManager.GetString(slotToolLocaleId);
			if (ToolSlot != null)
				outputDescriptor.progressor = 1f - ToolSlot.ActualDecayLevel;
			outputDescriptor.worldPos = InteractionCameraTarget.position;
			outputs.Add(outputDescriptor);

			// Register requirements
			if (ToolSlot != null)
			{
				category = EquipmentItem.BackpackCategory.Craft;
				if (ToolSlot.Reference.PrefabWorldspace.Count > 0 && ToolSlot.Reference.PrefabWorldspace[0] != null)
				{
					var visual = GameObject.Instantiate(ToolSlot.Reference.PrefabWorldspace[0], this.displayContainer);
					visual.transform.localPosition = Vector3.zero;
					visual.transform.localRotation = Quaternion.identity;
				}

				for (int rid = 0; rid < RequirementSlot.Count; ++rid)
				{
					var descriptor = new UIInventory.InventoryOutputDescriptor();
					descriptor.currentInstance.Add(RequirementSlot[rid]);
					descriptor.handler = this;
					descriptor.identifier = "requirement_" + rid;
					descriptor.label = LocalizationManager.GetString(slotMaterialLocaleId);

					var worldPos = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(InteractionCameraTarget.position);
					// Material slots sit 0.1 viewport units above the target and 0.1 apart, offset
					// by rid minus Count/2 using integer division. With 3 slots, Count/2 is 1, so
					// the offsets are -0.1, 0 and 0.1. With 4 slots they are -0.2, -0.1, 0 and
					// 0.1.
					worldPos = new Vector3(worldPos.x, worldPos.y + 0.1f, worldPos.z) + Vector3.right * (rid - RequirementSlot.Count / 2) * 0.1f;
					descriptor.worldPos = SurvivorCoreInstance.CameraInstance.ViewportToWorldPoint(worldPos);

					outputs.Add(descriptor);
				}
			}

			// Closing the backpack ends the interaction.
			SurvivorEquipmentInstance.ShowBackpackInterface(category, outputs, show, () => {
				this.InteractionEntity.InteractOver();
			});
		}

		#region InteractionLogic Handler

		public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivorCoreInstance, parentLogic);

			// A fresh list is created for each use, and true opens the interface.
			RequirementSlot = new List<EquipmentItemRuntime>();
			RefreshSlots(true);
		}

		public override void Deinitialize()
		{
			base.Deinitialize();

			if (ToolSlot != null)
			{
				SurvivorEquipmentInstance.AddItem(ToolSlot, false, false);
				ToolSlot = null;
				RequirementSlot.ForEach(x => { if (x != null) SurvivorEquipmentInstance.AddItem(x, false, false); });
				RequirementSlot.Clear();
			}
		}

		/// <summary>
		/// Each mending material only needs one slot holding an item with the same reference, so
		/// presence is checked but not count. On success, the held materials are cleared without
		/// being returned, so they are used up. The negative fixed decay restores the tool by
		/// MendingValue.
		/// </summary>
		private bool TryRepair()
		{
			// Try to repair if all materials are here
			var allMatsPresent = true;
			foreach (var req in ToolSlot.Reference.MendingMaterials)
			{
				if (!RequirementSlot.Any(x => x != null && x.Reference == req.ItemReference))
				{
					allMatsPresent = false;
					break;
				}
			}

			if (allMatsPresent)
			{
				PlayInteractableAnimation(repairAnimationId);
				ToolSlot.AddFixedDecay(-ToolSlot.Reference.MendingValue);
				SurvivorEquipmentInstance.AddItem(ToolSlot, false, false);
				ToolSlot = null;
				RequirementSlot.Clear();
				TransformUtil.DestroyAllChildren(displayContainer);
				UIInventory.instance.SetInteractableListener(null);
				SurvivorEquipmentInstance.HideBackpackInterface();
			}

			return allMatsPresent;
		}

		protected override void OnAnimationsOver()
		{
			base.OnAnimationsOver();

			// The interaction ends once the repair animation is over.
			InteractionEntity.InteractOver();
		}

		#endregion

		#region IInventorySlotIOHandler

		void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
		{
			// Placing a tool returns any different previous tool and all placed materials to the
			// backpack, then resets the material slots to nulls for the new tool.
			if (slotIdentifier == "tool")
			{
				if (ToolSlot != null && ToolSlot != itemInstance)
					SurvivorEquipmentInstance.AddItem(ToolSlot, false, false);
				ToolSlot = itemInstance;
				SurvivorEquipmentInstance.RemoveItem(itemInstance);
				RequirementSlot.ForEach(x => { if (x != null) SurvivorEquipmentInstance.AddItem(x, false, false); });
				RequirementSlot = new List<EquipmentItemRuntime>(new EquipmentItemRuntime[itemInstance.Reference.MendingMaterials.Count]);
			}
			else if (slotIdentifier.StartsWith("requirement"))
			{
				// The slot index is the number after the underscore in "requirement_N".
				int reqId = int.Parse(slotIdentifier.Split('_')[1]);
				if (RequirementSlot[reqId] != null && RequirementSlot[reqId] != itemInstance)
					SurvivorEquipmentInstance.AddItem(RequirementSlot[reqId], false, false);
				RequirementSlot[reqId] = itemInstance;
				SurvivorEquipmentInstance.RemoveItem(itemInstance);

				// A successful repair has already hidden the interface, so the refresh is skipped.
				if (TryRepair())
				{
					return;
				}
			}

			RefreshSlots(false);
		}

		bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
		{
			if (slotIdentifier == "tool")
			{
				return itemInstance.Reference.MendingPossible;
			}
			else if (slotIdentifier.StartsWith("requirement"))
			{
				// Any material slot accepts any of the tool's mending materials.
				return ToolSlot.Reference.MendingMaterials.Any(x => x.ItemReference == itemInstance.Reference);
			}

			return false;
		}

		void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
		{
			if (slotIdentifier == "tool")
			{
				SurvivorEquipmentInstance.AddItem(ToolSlot, false, false);
				ToolSlot = null;
				RequirementSlot.ForEach(x => { if (x != null) SurvivorEquipmentInstance.AddItem(x, false, false); });
				RequirementSlot.Clear();
			}
			else if (slotIdentifier.StartsWith("requirement"))
			{
				int reqId = int.Parse(slotIdentifier.Split('_')[1]);
				SurvivorEquipmentInstance.AddItem(RequirementSlot[reqId], false, false);
				RequirementSlot[reqId] = null;
			}

			RefreshSlots(false);
		}

		/// <summary>
		/// A destroyed tool is dropped without being returned, while its placed materials go back
		/// to the backpack. A destroyed material slot is only cleared.
		/// </summary>
		void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
		{
			if (slotIdentifier == "tool")
			{
				ToolSlot = null;
				RequirementSlot.ForEach(x => { if (x != null) SurvivorEquipmentInstance.AddItem(x, false, false); });
				RequirementSlot.Clear();
			}
			else if (slotIdentifier.StartsWith("requirement"))
			{
				int reqId = int.Parse(slotIdentifier.Split('_')[1]);
				RequirementSlot[reqId] = null;
			}
		}
		#endregion
	}
}
