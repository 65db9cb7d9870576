/*
 * Holds one equipment item placed in the world, shows its worldspace prefab, and swaps it with the
 * item worn in the matching slot when interacted with. The first-person listener methods route
 * taking, salvaging and destruction to this item; the save hooks store it under a key built from
 * the transform id. RefreshVisuals rebuilds the preview after every change to CurrentItem.
 */
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.Serialization;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
	/// <summary>
	/// A piece of equipment placed in the world.
	/// Interacting swaps it with the item worn in the matching equipment slot.
	/// </summary>
	public class Clothing : InteractionLogic, ISaveable, IFirstPersonInteractionListener
	{
		public Transform previewContainer = null;

		public EquipmentItemRuntime CurrentItem { get; private set; } = null;

		public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivorCoreInstance, parentLogic);

			if(CurrentItem != null)
			{
				// The slot is chosen by the world item's EquipmentSlotId; if no slot matches,
				// nothing is swapped.
				var parentSlot = SurvivorEquipmentInstance.EquipmentSlots.Find(x => x.Id == CurrentItem.Reference.EquipmentSlotId);
				if (parentSlot != null)
				{
					var swapItem = CurrentItem;
					// The world spot now holds what was worn, which may be null if the slot was
					// empty.
					CurrentItem = parentSlot.ItemInstance;
					SurvivorEquipmentInstance.RemoveItem(CurrentItem);
					SurvivorEquipmentInstance.AddItem(swapItem, true, false);
					SurvivorEquipmentInstance.Equip(swapItem, parentSlot.Id);
				}
			}
			
			RefreshVisuals();

			// The interaction ends immediately; afterwards the spot stays interactable only if it
			// holds an item, overriding the flag RefreshVisuals set.
			InteractionEntity.InteractOver();
			InteractionEntity.IsInteractable = CurrentItem != null;
		}

		public override void Deinitialize()
		{
			base.Deinitialize();
		}

		private void RefreshVisuals()
		{
			previewContainer.DestroyAllChildren();
			InteractionEntity.IsInteractable = false;

			if (CurrentItem != null)
			{
				// Only the first worldspace prefab is shown; without it the item is held but not
				// interactable.
				if (CurrentItem.Reference.PrefabWorldspace[0] != null)
				{
					var instance = Instantiate(CurrentItem.Reference.PrefabWorldspace[0],
						previewContainer);
					instance.transform.localPosition = Vector3.zero;

					InteractionEntity.IsInteractable = true;
				}
			}
			// Each refresh gives the preview a random yaw in whole degrees from 0 to 359.
			previewContainer.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
		}

		public void InputRuntimeItem(EquipmentItemRuntime instance)
		{
			CurrentItem = instance;
			RefreshVisuals();
		}

		void IFirstPersonInteractionListener.OnTake(SurvivorCore survivorInstance)
		{
			InteractionEntity.Interact(survivorInstance);
		}

		void IFirstPersonInteractionListener.OnEat(SurvivorCore survivorInstance)
		{
			// nop
		}

		void IFirstPersonInteractionListener.OnHarvest(SurvivorCore survivorInstance)
		{
			// Salvage current item
			var craft = survivorInstance.GetComponent<SurvivorCraft>();
			// Does nothing when empty or when the survivor's SurvivorCraft refuses to salvage the
			// item.
			if(CurrentItem == null || !craft.CanSalvage(CurrentItem))
			{
				return;
			}
			craft.Salvage(CurrentItem);
			CurrentItem = null;

			InteractionEntity.Interact(survivorInstance);
		}

		void IFirstPersonInteractionListener.OnDestruction(SurvivorCore survivorInstance)
		{
			// Destroy from world
			if (GetComponent<VolatileInstance>() != null)
			{
				Destroy(gameObject);
				return;
			}

			CurrentItem = null;
			InteractionEntity.IsInteractable = false;
			RefreshVisuals();
		}

		public override void OnGameLoaded()
		{
			base.OnGameLoaded();

			// If no container exists, CurrentItem is left unchanged and only the visuals are
			// refreshed.
			var save = SaveManager.Instance.ReadContainer($"cloth_{transform.GetIdOfTransform()}");

			if (save != null)
			{
				var baseSave = save.GetEntry<EquipmentItemRuntime.Saveable>("item");

				if (baseSave != null)
				{
					// Saved data is applied only if the referenced item still exists in the item
					// database.
					var item = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == baseSave.referenceId);

					// If the save references a valid item
					if (item != null)
					{
						// Apply saved data
						CurrentItem = new EquipmentItemRuntime(item);
						CurrentItem.SetupFromSave(baseSave, SurvivorEquipment.Instance.ItemDatabase);

						InteractionEntity.IsInteractable = true;
					}
					else
					{
						// Fallback hide
						InteractionEntity.IsInteractable = false;
					}
				}
			}
			RefreshVisuals();
		}

		public override void OnGameSaving()
		{
			base.OnGameSaving();

			var save = new SaveContainer($"cloth_{transform.GetIdOfTransform()}");

			if (CurrentItem != null)
			{
				save.SetEntry("item", new EquipmentItemRuntime.Saveable(CurrentItem));
			}
			else
			{
				// An explicit null entry records an empty spot, so loading keeps the spot empty.
				save.SetEntry<EquipmentItemRuntime.Saveable>("item", null);
			}
			SaveManager.Instance.UpdateSave(save);
		}
	}
}
