/*
 * Represents one inventory grid cell, or a non-inventory transfer slot, that holds a stack of item
 * runtimes. Initialize binds it to a UIInventory and resets its layout; AddItem keeps the stack
 * sorted and redraws the stacked images. Pointer events open the context overlay. Drags move the
 * slot with the pointer, and a right-button drag can split off one item. On release the stack goes
 * to drop, output, grid-move or transfer logic, then the inventory refreshes. Consume, Harvest,
 * Destroy and Drop change the equipment, then rebuild outputs and redraw the current category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.UI.Character;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIInventorySlot : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	/// <summary>
	/// Clears the item and inventory references whenever the object is disabled. Code that may run
	/// after a refresh disables the slot must hold its own references, as OnEndDrag does.
	/// </summary>
	private void OnDisable()
	{
		Deinitialize();
	}

	/// <summary>
	/// Must run before AddItem or any pointer handler, because it creates the item list and caches
	/// the canvas and RectTransform they use.
	/// </summary>
	public void Initialize(int idx, bool inventorySlot, UIInventory inventoryUI)
	{
		slotIndex = idx;
		inventoryInstance = inventoryUI;
		InventorySlot = inventorySlot;
		if (NonInventoryLabel != null)
		{
			NonInventoryLabel.text = string.Empty;
		}

		itemInstance = new List<EquipmentItemRuntime>();

		canvas = GetComponent<Canvas>();
		rectTransform = GetComponent<RectTransform>();
		// Remembers the canvas sorting order so OnEndDrag can restore it after OnBeginDrag raises
		// it to 300.
		overrideOrder = canvas.sortingOrder;

		dragTime = 0.0f;

		// The anchored position is captured only while it is still zero. Later calls therefore
		// snap back to the original layout spot, not to wherever a drag left the slot.
		if (initialPosition == Vector2.zero)
		{
			initialPosition = rectTransform.anchoredPosition;
		}

		if (inventorySlot)
		{
			// Undoes the drag look set in OnBeginDrag: center pivot, -11 degree tilt and 110%
			// scale.
			rectTransform.pivot = new Vector2(0, 1.0f);
			rectTransform.anchoredPosition = initialPosition;
			rectTransform.rotation = Quaternion.Euler(0, 0, 0);
			rectTransform.localScale = Vector3.one;
		}

		NonInventoryDescriptor = null;
	}

	/// <summary>
	/// Should this slot be considered an inventory slot?
	/// </summary>
	public bool InventorySlot { get; set; }

	/// <summary>
	/// If this isn't an inventory slot, it can be a context for inventory transfer.
	/// </summary>
	public UIInventory.InventoryOutputDescriptor NonInventoryDescriptor { get; set; }

	/// <summary>
	/// If this is a non-inventory slot, it may have a label for showing summary information on stacked items.
	/// </summary>
	public TextMeshProUGUI NonInventoryLabel => label;

	public void Deinitialize()
	{
		itemInstance = null;
		inventoryInstance = null;
	}

	public void AddItem(EquipmentItemRuntime instance)
	{
		this.itemInstance.Add(instance);
		// Sorts by descending ActualDecayLevel, so index 0 holds the highest value and the last
		// index the lowest. The actions below pick from the end.
		itemInstance = itemInstance.OrderByDescending((x) => x.ActualDecayLevel).ToList();
        SetupStackingGraphics();
    }

    private void SetupStackingGraphics(int overrideCount = -1, bool forceGraphic = false)
    {
        // Needs inventoryInstance set. The entry for the inventory's current category supplies the
        // rotation limits used below.
        var category = inventoryInstance.categories.Find((x) => x.category == inventoryInstance.LastCategory);

        Color finalColor = Color.white;

        finalColor = itemInstance[0].GetFoodStatusColorFixed(inventoryInstance.foodTintColorRaw, inventoryInstance.foodTintColorCooked, inventoryInstance.foodTintColorBurned, inventoryInstance.foodTintColorSpoiled);

        for (int i = 0; i < imageSprite.Length; i++)
        {
            // The number of images shown is the stack size, or overrideCount, clamped to
            // 1..imageSprite.Length. With 3 images, a stack of 5 shows all 3, while an override of
            // 1 shows only the first.
            if (i + 1 <= Mathf.Clamp(overrideCount == -1 ? itemInstance.Count : overrideCount, 1, imageSprite.Length))
            {
                imageSprite[i].enabled = true;
                // Grid slots, and non-inventory slots forced during a drag, show the draggable
                // sprite tinted by food state, using the container's sprite when the item sits in
                // one. Other slots show the plain icon in white.
                if (InventorySlot || forceGraphic)
                {
                    imageSprite[i].sprite = itemInstance[0].containerItem != null ? itemInstance[0].containerItem.Reference.uiDraggableSprite : itemInstance[0].Reference.uiDraggableSprite;
                    imageSprite[i].color = finalColor;
                }
                else
                {
                    imageSprite[i].sprite = itemInstance[0].Reference.UiDisplayIcon;
                    imageSprite[i].color = Color.white;
                }


                var maxSide = Mathf.Max(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);
                var imageRect = imageSprite[i].GetComponent<RectTransform>();
                // Each image becomes a square sized by the slot's longer side, e.g. a 60x120 slot
                // gives 120x120 images.
                imageRect.sizeDelta = new Vector2(maxSide, maxSide);

                // Long items (width and height differ by more than 2, e.g. 1x4) and items in the
                // woods or tool categories get their Y rotation clamped into the category's range.
                if (Mathf.Abs(itemInstance[0].Reference.backpackSizeX - itemInstance[0].Reference.backpackSizeY) > 2 ||
                    category.category == EquipmentItem.BackpackCategory.Woods ||
                    category.category == EquipmentItem.BackpackCategory.Tool)
                {
                    float y = Mathf.Clamp(imageRect.localRotation.eulerAngles.y, category.minRotation, category.maxRotation);
                    imageRect.localRotation = Quaternion.Euler(new Vector3(0, y, 0));
                }
            }
            else
            {
                imageSprite[i].enabled = false;
            }
        }
    }
    public void Harvest()
	{
		// Uses the last item, which after the sort in AddItem has the lowest ActualDecayLevel in
		// the stack.
		SurvivorCore.InstanceCraftModule.Salvage(itemInstance[itemInstance.Count - 1]);
		// Rebuilding outputs and refreshing the category afterwards redraws the grid from the
		// changed equipment.
		inventoryInstance.SetInventoryOutputs(inventoryInstance.LastOutputDescriptors);
		inventoryInstance.OnRefresh((int)inventoryInstance.LastCategory);

		if (!InventorySlot)
		{
			// Non-inventory slots then tell their handler that the slot was emptied.
			NonInventoryDescriptor.handler.OnSlotDestroy(NonInventoryDescriptor.identifier);
		}
	}

	public void Consume()
	{
		SurvivorEquipment.Instance.Consume(itemInstance[itemInstance.Count - 1], false, false);
		inventoryInstance.SetInventoryOutputs(inventoryInstance.LastOutputDescriptors);
		inventoryInstance.OnRefresh((int)inventoryInstance.LastCategory);

		if (!InventorySlot)
		{
			NonInventoryDescriptor.handler.OnSlotDestroy(NonInventoryDescriptor.identifier);
		}
	}

	public void Destroy()
	{
		SurvivorEquipment.Instance.RemoveItem(itemInstance[itemInstance.Count - 1]);
		inventoryInstance.SetInventoryOutputs(inventoryInstance.LastOutputDescriptors);
		inventoryInstance.OnRefresh((int)inventoryInstance.LastCategory);

		if (!InventorySlot)
		{
			NonInventoryDescriptor.handler.OnSlotDestroy(NonInventoryDescriptor.identifier);
		}
	}

	/// <summary>
	/// With all set, every item in the stack is dropped; otherwise only the last one. Non-inventory
	/// handlers get OnSlotOutput here, not OnSlotDestroy.
	/// </summary>
	public void Drop(bool all)
	{
		if (all)
		{
			itemInstance.ForEach((x) => {
				SurvivorEquipment.Instance.DropItem(x);
			});
		}
		else
		{
			SurvivorEquipment.Instance.DropItem(itemInstance[itemInstance.Count - 1]);
		}
		inventoryInstance.SetInventoryOutputs(inventoryInstance.LastOutputDescriptors);
		inventoryInstance.OnRefresh((int)inventoryInstance.LastCategory);


		if (!InventorySlot)
		{
			NonInventoryDescriptor.handler.OnSlotOutput(NonInventoryDescriptor.identifier);
		}
	}

	/// <summary>
	/// Clears FreezeContextualOverlay, then asks the inventory to hide the overlay. Setup wires
	/// this method to the menu's cancel button.
	/// </summary>
	public void CancelContextualOverlay()
	{
		inventoryInstance.FreezeContextualOverlay = false;
		inventoryInstance.HideContextualOverlay();
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}

		// A left double-click on a transfer slot that isn't drag-locked sends its item out through
		// the handler.
		if (NonInventoryDescriptor != null && eventData.button == PointerEventData.InputButton.Left && !NonInventoryDescriptor.dragLocked && eventData.clickCount == 2)
		{
			NonInventoryDescriptor.handler.OnSlotOutput(NonInventoryDescriptor.identifier);
		}

		var actionLocked = (NonInventoryDescriptor) != null ? NonInventoryDescriptor.actionLocked : false;

		// A right-click opens the expanded menu, while hovering (OnPointerEnter) opens the compact
		// one. actionLocked hides the menu's action buttons.
		if (eventData.button == PointerEventData.InputButton.Right)
		{
			inventoryInstance.SetupContextualOverlay(this, true, actionLocked);
		}
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}

		var actionLocked = (NonInventoryDescriptor) != null ? NonInventoryDescriptor.actionLocked : false;

		inventoryInstance.SetupContextualOverlay(this, false, actionLocked);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}

		inventoryInstance.HideContextualOverlay();
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (!enabled || inventoryInstance == null)
		{
			return;
		}

		if (NonInventoryDescriptor != null && NonInventoryDescriptor.dragLocked)
		{
			return;
		}

		if (eventData.dragging)
		{
			// Unscaled time keeps counting when Time.timeScale is zero. The slot follows the
			// pointer only after 0.05 seconds of dragging.
			dragTime += Time.unscaledDeltaTime;

			if (dragTime > 0.05f)
			{
				transform.position = eventData.position;

				inventoryInstance.DisableContextualOverlay = true;
			}
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}

		if (NonInventoryDescriptor != null && NonInventoryDescriptor.dragLocked)
		{
			return;
		}

		inventoryInstance.DisableContextualOverlay = false;

		EquipmentItem.BackpackCategory refCategory = itemInstance[0].Reference.backpackDisplayCategory;

		// These local copies keep the list and inventory reachable if a refresh triggered below
		// disables this slot, because OnDisable nulls both fields.
		var cachedItemInstance = itemInstance;

		var cachedInstance = inventoryInstance;

		// Restores the sorting order and the full stack graphics before the target is resolved,
		// and removes the ghost copy made for a split drag.
		canvas.sortingOrder = overrideOrder;

		if (cachedGhostStack)
		{
			Destroy(cachedGhostStack);
		}
		SetupStackingGraphics();

		// Resets the weight preview started in OnBeginDrag.
		inventoryInstance.UpdateWeights(0.0f);

		UIInventorySlot generalHitSlot = null;

		var type = inventoryInstance.GetDragTargetTypeAt(eventData.position, this, out generalHitSlot);

		switch (type)
		{
			case UIInventory.DragTargetType.Drop:
				if (InventorySlot)
				{
					// A split drag drops one item, otherwise the whole stack. Dropping applies
					// only to grid slots.
					Drop(!dragCacheSingle);
				}
				break;
			case UIInventory.DragTargetType.Output:
				// Moves items from the end of the stack one at a time. It stops when the target
				// refuses an item, or after the first item if the target can't stack.
				int count = dragCacheSingle ? 1 : cachedItemInstance.Count;
				for (int i = 0; i < count; i++)
				{
					var outputDescriptor = cachedInstance.GetOutputAt(eventData.position);
					if (!outputDescriptor.handler.AllowSlotInput(outputDescriptor.identifier, cachedItemInstance[cachedItemInstance.Count - 1 - i]))
					{
						break;
					}

					if (!InventorySlot)
					{
						NonInventoryDescriptor.handler.OnSlotOutput(NonInventoryDescriptor.identifier);
					}

					outputDescriptor.currentInstance.Add(cachedItemInstance[cachedItemInstance.Count - 1 - i]);

					outputDescriptor.handler.OnSlotInput(outputDescriptor.identifier, cachedItemInstance[cachedItemInstance.Count - 1 - i]);

					if (!outputDescriptor.allowStack)
					{
						break;
					}
				}
				break;
			case UIInventory.DragTargetType.InventorySlot:
				if (InventorySlot)
				{
					var descriptor = inventoryInstance.SurvivorEquipmentInstance.GetCategoryFor(cachedInstance.LastCategory);
					// Converts the hit slot's linear index into grid coordinates: index 13 with
					// slotsX 5 gives column 3, row 2.
					int volatileX = generalHitSlot.slotIndex % descriptor.slotsX;
					int volatileY = generalHitSlot.slotIndex / descriptor.slotsX;

					inventoryInstance.SurvivorEquipmentInstance.MoveInGrid(itemInstance[0], volatileX, volatileY, dragCacheSingle);
				}
				else
				{
					var descriptor = inventoryInstance.SurvivorEquipmentInstance.GetCategoryFor(refCategory);

					// Transfer slots dropped onto the grid output up to the category's stacking
					// limit, or one item for a split drag. For example, 7 items with stackingMax 5
					// call OnSlotOutput 5 times.
					int actual = Mathf.Min(descriptor.stackingMax, cachedItemInstance.Count);

					bool actualSingle = dragCacheSingle;
					if (actualSingle)
					{
						actual = 1;
					}

					for (int i = 0; i < actual; i++)
					{
						NonInventoryDescriptor.handler.OnSlotOutput(NonInventoryDescriptor.identifier);
					}
				}
				break;
			case UIInventory.DragTargetType.Discard:
				break;
		}

		// Resets the split flag so the next drag starts as a whole-stack drag.
		dragCacheSingle = false;

		cachedInstance.OnRefresh((int)cachedInstance.LastCategory);
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		if (!enabled)
		{
			return;
		}

		if (NonInventoryDescriptor != null && NonInventoryDescriptor.dragLocked)
		{
			return;
		}

		dragTime = 0.0f;

		Vector3 originalPosition = transform.position;

		dragCacheSingle = false;

		// Raises the slot above its neighbours while it is dragged.
		canvas.sortingOrder = 300;

		if (!InventorySlot)
		{
			SetupStackingGraphics(-1, true);
		}

		if (eventData.button == PointerEventData.InputButton.Right)
		{
			// A right-button drag of a stack splits it. A clone left at the original spot shows
			// the remaining count, the dragged slot shows one item, and dragCacheSingle makes
			// OnEndDrag act on one item.
			if (itemInstance.Count > 1)
			{

				if (cachedGhostStack)
				{
					Destroy(cachedGhostStack);
				}

				cachedGhostStack = Instantiate(gameObject, transform.parent);
				cachedGhostStack.transform.position = originalPosition;

				var comp = cachedGhostStack.GetComponent<UIInventorySlot>();
				comp.Initialize(slotIndex, InventorySlot, inventoryInstance);
				comp.AddItem(itemInstance[0]);
				comp.SetupStackingGraphics(itemInstance.Count - 1);

				dragCacheSingle = true;

				SetupStackingGraphics(1);
			}
		}

		if (InventorySlot)
		{
			inventoryInstance.SetupPreviewAt(slotIndex, true, true);

			float stackWeight = 0;
			itemInstance.ForEach((x) => stackWeight += x.GetActualWeight());

			// Previews the weight change. A split passes the negative weight of the first item; a
			// whole stack passes the summed weight of every item.
			inventoryInstance.UpdateWeights(dragCacheSingle ? -itemInstance[0].GetActualWeight() : stackWeight);
		}

		rectTransform.rotation = Quaternion.Euler(0, 0, -11);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.localScale = Vector3.one * 1.10f;

		transform.position = eventData.position;

		// Shows the slot previews and blocks the contextual overlay for the rest of the drag;
		// OnEndDrag lifts the block.
		inventoryInstance.ToggleSlotsPreview(true);

		inventoryInstance.DisableContextualOverlay = true;
		inventoryInstance.HideContextualOverlay();
	}

	public Image[] imageSprite;
	public Image progressor;
	[SerializeField]
	private TextMeshProUGUI label;

	[Space]
	public List<EquipmentItemRuntime> itemInstance;

	public UIInventory inventoryInstance;
	public int slotIndex;

	[Space]
	public bool overrideBounds;
	public Vector2 newBounds;

	private float dragTime;

	public Vector2 initialPosition;

	public RectTransform rectTransform;

	/// <summary>
	/// Clone showing the rest of a split stack during a right-button drag. It is destroyed when the
	/// drag ends or a new split starts.
	/// </summary>
	private GameObject cachedGhostStack;

	private int overrideOrder = 150;
	Canvas canvas;

	/// <summary>
	/// True while a right-button drag carries one item split from a stack.
	/// </summary>
	private bool dragCacheSingle = false;
}
