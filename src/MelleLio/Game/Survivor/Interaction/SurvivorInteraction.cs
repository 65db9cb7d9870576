/*
 * Runs the survivor's first-person interaction each frame. Rays are cast from the centre of the
 * camera view to find interactables, two placeholder entities are moved onto water and wood
 * surfaces, and details of the hovered target are pushed to a UI panel. Pressing "ui_more" on a
 * supported target expands the panel and pauses the survivor core, and the expanded state ends
 * once the panel's view stops being visible. Handheld slot buttons change the equipped item, with
 * a half-second coroutine lockout between changes. Update runs slot changes, water, wood and then
 * the entity hover in that order, skipping all four while paused.
 */
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

namespace MelleLio.Game.Survivor.Interaction
{

	/// <summary>
	/// OnEnable fetches SurvivorCore with GetComponent and most handlers dereference it, so the
	/// attribute keeps that component on the same GameObject.
	/// </summary>
	[RequireComponent(typeof(SurvivorCore))]
	[HideMonoScript()]
	public class SurvivorInteraction : MonoBehaviour
	{
		/// <summary>
		/// Maximum ray length in world units, shared by the entity, water and wood raycasts.
		/// </summary>
		[SerializeField]
		private float entityInteractionDistance = 2f;

		/// <summary>
		/// Layers the entity ray can hit; the water and wood rays use the bitwise inverse of this
		/// mask, so they pass through colliders on these layers.
		/// </summary>
		[OnInspectorGUI("DrawTitle", false)]
		[SerializeField]
		private LayerMask entityInteractionMask;

		/// <summary>
		/// A water-ray hit counts as water only when its collider's layer bit is set in this mask.
		/// </summary>
		[SerializeField]
		private LayerMask entityWaterMask;

		/// <summary>
		/// Shared placeholder that sits at the water hit point while water is aimed at; otherwise
		/// it is moved to the world origin and marked non-interactable.
		/// </summary>
		[SerializeField]
		private InteractionEntity entityWater;

		[SerializeField]
		private LayerMask entityWoodMask;

		/// <summary>
		/// Its InteractableInstance is cast to HarvestableSimple in HandleWoodInteraction, so it
		/// must hold that type.
		/// </summary>
		[SerializeField]
		private InteractionEntity entityWood;

		/// <summary>
		/// Trigger hovered on the previous frame; HoverOver is called on it when the ray moves to
		/// another trigger or misses. A miss does not clear it, so HoverOver repeats each missed
		/// frame.
		/// </summary>
		private InteractionTrigger lastInteraction;

		/// <summary>
		/// Action names passed to Control.ListenActionStart and ListenActionEnd.
		/// </summary>
		[Title("Control Manager Settings", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private string buttonUse = "interaction_use";

		[SerializeField]
		private string buttonItemSlot1 = "interaction_item_slot_1";

		[SerializeField]
		private string buttonItemSlot2 = "interaction_item_slot_2";

		[SerializeField]
		private string buttonItemSlot3 = "interaction_item_slot_3";

		[SerializeField]
		private string buttonItemSlot4 = "interaction_item_slot_4";

		[SerializeField]
		private string buttonItemSlotNext = "interaction_item_slot_next";

		[SerializeField]
		private string buttonItemSlotPrev = "interaction_item_slot_prev";

		private const float SLOT_CHANGE_COOLDOWN = 0.5f;

		public LayerMask EntityInteractionMask => entityInteractionMask;

		public float EntityInteractionDistance => entityInteractionDistance;

		public UIFirstPersonInteraction InteractionUI
		{
			get;
			set;
		}

		public string ButtonUse => buttonUse;

		public string ButtonItemSlot1 => buttonItemSlot1;

		public string ButtonItemSlot2 => buttonItemSlot2;

		public string ButtonItemSlot3 => buttonItemSlot3;

		public string ButtonItemSlot4 => buttonItemSlot4;

		public SurvivorEquipment SurvivorEquipmentInstance
		{
			get;
			private set;
		}

		public SurvivorCore SurvivorCoreInstance
		{
			get;
			private set;
		}

		/// <summary>
		/// Non-null while a handheld change made within the last 0.5 s is locking out further
		/// changes; each timeout task nulls its own handle when it finishes.
		/// </summary>
		private Coroutine HandheldSlot1ActionTimoutRoutine
		{
			get;
			set;
		}

		private Coroutine HandheldSlot2ActionTimoutRoutine
		{
			get;
			set;
		}

		private Coroutine HandheldSlot3ActionTimoutRoutine
		{
			get;
			set;
		}

		private Coroutine HandheldSlot4ActionTimoutRoutine
		{
			get;
			set;
		}

		/// <summary>
		/// Non-null while a tutorial request is waiting, so hovering across frames starts only one
		/// delayed request.
		/// </summary>
		private Coroutine TutorialRoutine
		{
			get;
			set;
		}

		/// <summary>
		/// Paused value from the previous frame. Update returns early while this is true, which
		/// also skips the first frame after unpausing.
		/// </summary>
		private bool PauseState
		{
			get;
			set;
		}

		/// <summary>
		/// True while this component has expanded the panel and paused the survivor; ExpandedTime
		/// counts seconds since then.
		/// </summary>
		private bool Expanded
		{
			get;
			set;
		}

		private float ExpandedTime
		{
			get;
			set;
		}

		/// <summary>
		/// The null checks keep references found on earlier enables. The UI is searched for across
		/// the whole scene instead of on this GameObject.
		/// </summary>
		private void OnEnable()
		{
			if (SurvivorCoreInstance == null)
			{
				SurvivorCoreInstance = GetComponent<SurvivorCore>();
			}

			if (SurvivorEquipmentInstance == null)
			{
				SurvivorEquipmentInstance = GetComponent<SurvivorEquipment>();
			}

			if (InteractionUI == null)
			{
				InteractionUI = FindObjectOfType<UIFirstPersonInteraction>();
			}
		}

		private void Update()
		{
			// Time restarts at 0 on every frame that is not expanded. The 0.15 s grace means a
			// view that is not yet visible just after expanding does not end the state at once. At
			// 60 fps that is about 9 frames.
			ExpandedTime = (Expanded ? (ExpandedTime + Time.deltaTime) : 0f);
			if (Expanded)
			{
				if (!InteractionUI.uiDoozyView.IsVisible
					&& ExpandedTime > 0.15f)
				{
					SurvivorCoreInstance.UnPause();
					Expanded = false;
				}
			}

			// This runs before the pause check, so it also works while paused. Hiding the panel
			// leads the block above to unpause on a later frame.
			if (Control.ListenActionStart("ui_more"))
			{
				if (Expanded)
				{
					InteractionUI.Hide();
				}
			}

			if (PauseState)
			{
				PauseState = SurvivorCoreInstance.Paused;
				return;
			}
			PauseState = SurvivorCoreInstance.Paused;

			// Water and wood placeholders are repositioned before the entity ray is cast in the
			// same frame.
			HandleHandheldSlotActions();
			HandleWaterInteraction();
			HandleWoodInteraction();
			HandleEntityInteraction();
		}

		private void HandleEntityInteraction()
		{
			// Viewport point (0.5, 0.5) is the screen centre, so the ray follows the crosshair.
			Ray ray = SurvivorCoreInstance.CameraInstance.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
			// While expanded, the panel is left open on a miss so the pause menu stays visible.
			if (SurvivorCoreInstance.Paused || !Physics.Raycast(ray, out RaycastHit raycastHit, EntityInteractionDistance, EntityInteractionMask))
			{
				if (!Expanded)
				{
					InteractionUI.Hide();
				}
				if (lastInteraction != null)
				{
					lastInteraction.InteractableTarget.HoverOver();
				}
				return;
			}

			// The result is null when the collider has no InteractionTrigger, which also clears
			// lastInteraction below.
			InteractionTrigger trigger = raycastHit.collider.transform.GetComponent<InteractionTrigger>();
			if (lastInteraction != trigger)
			{
				if (lastInteraction != null)
				{
					lastInteraction.InteractableTarget.HoverOver();
				}
				lastInteraction = trigger;
			}
			if (trigger == null || !trigger.InteractableTarget.IsInteractable)
			{
				InteractionUI.Hide();
				return;
			}

			// A tutorial is requested 0.25 s after a target with a tutorial id is first hovered.
			if (!string.IsNullOrEmpty(trigger.InteractableTarget.HoverTutorialId) && TutorialRoutine == null)
			{
				TutorialRoutine = StartCoroutine(DelayTutorial(trigger.InteractableTarget.HoverTutorialId));
			}

			var interactable = trigger.InteractableTarget.InteractableInstance;
			bool allowed = interactable.IsAllowed(SurvivorCoreInstance);
			// Builds "[control name] description" from the control's display name and the
			// localized hover text.
			string useText = string.Format("[{0}] {1}", Control.GetControlName(ButtonUse), LocalizationManager.GetString(trigger.InteractableTarget.HoverDescriptionLocaleId));
			string unallowedText = allowed ? "" : interactable.GetUnallowedMessage(SurvivorCoreInstance);

			// A runtime override replaces both the startup item and its name, and adds the spoiled
			// flag. A non-empty title locale id then overrides either name.
			if (interactable is Pickable pickable)
			{
				EquipmentItem equipmentItem = pickable.StartupItem;
				string displayName = "";
				bool spoiled = false;
				if (pickable.ItemRuntimeOverride != null)
				{
					equipmentItem = pickable.ItemRuntimeOverride.Reference;
					bool revealed = SurvivorEquipmentInstance.RevealItemNameCheck(equipmentItem);
					displayName = pickable.ItemRuntimeOverride.GetDisplayName(revealed);
					spoiled = pickable.ItemRuntimeOverride.FoodIsSpoiled();
				}
				else
				{
					bool revealed = SurvivorEquipmentInstance.RevealItemNameCheck(equipmentItem);
					displayName = GetDisplayNameByReference(equipmentItem, revealed);
				}
				if (!string.IsNullOrEmpty(trigger.InteractableTarget.HoverTitleLocaleId))
				{
					displayName = LocalizationManager.GetString(trigger.InteractableTarget.HoverTitleLocaleId);
				}
				bool canExpand = InteractionUI.CanExpand(equipmentItem);
				// False means expandable but collapsed, Disabled means not expandable, and True is
				// passed while Expanded.
				UIFirstPersonInteraction.ExpandedMode expandedMode = canExpand ? UIFirstPersonInteraction.ExpandedMode.False : UIFirstPersonInteraction.ExpandedMode.Disabled;
				// Expansion happens only on the press frame and only if not already expanded;
				// while expanded, the same press is handled in Update as a hide.
				if (canExpand && Control.ListenActionStart("ui_more") && !Expanded)
				{
					Expanded = true;
					SurvivorCoreInstance.Pause(true);
				}
				InteractionUI.Show(Expanded ? UIFirstPersonInteraction.ExpandedMode.True : expandedMode, allowed, equipmentItem.UiDisplayIcon, displayName, useText, unallowedText, equipmentItem, false, false, spoiled);
				InteractionUI.RegisterCallbacks(pickable, SurvivorCoreInstance);
			}
			else if (interactable is ThrowableResult throwableResult)
			{
				EquipmentItem reference = throwableResult.ItemInstance.Reference;
				bool canExpand = InteractionUI.CanExpand(reference);
				UIFirstPersonInteraction.ExpandedMode expandedMode = canExpand ? UIFirstPersonInteraction.ExpandedMode.False : UIFirstPersonInteraction.ExpandedMode.Disabled;
				if (canExpand && Control.ListenActionStart("ui_more") && !Expanded)
				{
					Expanded = true;
					SurvivorCoreInstance.Pause(true);
				}
				InteractionUI.Show(Expanded ? UIFirstPersonInteraction.ExpandedMode.True : expandedMode, allowed, reference.UiDisplayIcon, reference.UiNameString, useText, unallowedText, reference, false, false, false);
				InteractionUI.RegisterCallbacks(throwableResult, SurvivorCoreInstance);
			}
			else if (interactable is Clothing clothing)
			{
				EquipmentItemRuntime currentItem = clothing.CurrentItem;
				bool canExpand = InteractionUI.CanExpand(currentItem.Reference);
				UIFirstPersonInteraction.ExpandedMode expandedMode = canExpand ? UIFirstPersonInteraction.ExpandedMode.False : UIFirstPersonInteraction.ExpandedMode.Disabled;
				if (canExpand && Control.ListenActionStart("ui_more") && !Expanded)
				{
					Expanded = true;
					SurvivorCoreInstance.Pause(true);
				}
				InteractionUI.Show(Expanded ? UIFirstPersonInteraction.ExpandedMode.True : expandedMode, allowed, currentItem.Reference.UiDisplayIcon, currentItem.Reference.UiNameString, useText, unallowedText, currentItem.Reference, false, false, false);
				InteractionUI.RegisterCallbacks(clothing, SurvivorCoreInstance);
				// Finds the survivor's slot whose id matches the clothing's slot id, so the
				// subpanel receives the item worn there alongside the hovered item.
				EquipmentSlot equipmentSlot = SurvivorEquipmentInstance.EquipmentSlots.Find((EquipmentSlot x) => x.Id == currentItem.Reference.EquipmentSlotId);
				InteractionUI.ShowClothSubpanel(equipmentSlot.ItemInstance, currentItem);
			}
			else if (interactable is Buildable buildable)
			{
				// Buildables and water sources always show in expanded mode, whether or not
				// "ui_more" has paused the survivor.
				if (Control.ListenActionStart("ui_more") && !Expanded)
				{
					Expanded = true;
					SurvivorCoreInstance.Pause(true);
				}
				InteractionUI.Show(UIFirstPersonInteraction.ExpandedMode.True, allowed, trigger.InteractableTarget.HoverIcon, LocalizationManager.GetString(trigger.InteractableTarget.HoverTitleLocaleId), useText, unallowedText, null, true, false, false);
				InteractionUI.RegisterCallbacks(buildable, SurvivorCoreInstance);
			}
			else if (interactable is WaterSource waterSource)
			{
				if (Control.ListenActionStart("ui_more") && !Expanded)
				{
					Expanded = true;
					SurvivorCoreInstance.Pause(true);
				}
				InteractionUI.Show(UIFirstPersonInteraction.ExpandedMode.True, allowed, trigger.InteractableTarget.HoverIcon, LocalizationManager.GetString(trigger.InteractableTarget.HoverTitleLocaleId), useText, unallowedText, null, false, true, false);
				InteractionUI.RegisterCallbacks(waterSource, SurvivorCoreInstance);
			}
			else
			{
				// Other interactables are shown as not expandable and get no UI callbacks.
				InteractionUI.Show(UIFirstPersonInteraction.ExpandedMode.Disabled, allowed, trigger.InteractableTarget.HoverIcon, LocalizationManager.GetString(trigger.InteractableTarget.HoverTitleLocaleId), useText, unallowedText, null, false, false, false);
			}

			trigger.InteractableTarget.Hover();
			// The non-short-circuit & evaluates both sides. Interaction requires a use press, no
			// expanded panel and IsAllowed passing.
			if ((Control.ListenActionStart(ButtonUse) && !Expanded) & allowed)
			{
				trigger.InteractableTarget.Interact(SurvivorCoreInstance);
			}
		}

		private void HandleWaterInteraction()
		{
			// Triggers are ignored. The layer test holds only when the hit layer's bit is already
			// in the mask: for layer 4 the bit is 16, and mask | 16 equals mask only if bit 16 is
			// set.
			if (SurvivorCoreInstance.Paused || !Physics.Raycast(SurvivorCoreInstance.CameraInstance.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out RaycastHit hitInfo, EntityInteractionDistance, ~EntityInteractionMask.value, QueryTriggerInteraction.Ignore) || entityWaterMask.value != (entityWaterMask.value | (1 << hitInfo.collider.gameObject.layer)))
			{
				entityWater.transform.position = Vector3.zero;
				entityWater.IsInteractable = false;
			}
			else
			{
				entityWater.transform.position = hitInfo.point;
				entityWater.IsInteractable = true;
				WaterSource waterSource = entityWater.GetComponent<WaterSource>();
				// Marks the water as safe only when the hit collider's GameObject name starts with
				// "River".
				waterSource.safe = hitInfo.collider.gameObject.name.StartsWith("River");
			}
		}

		private void HandleWoodInteraction()
		{
			// Uses the same inverse-mask ray and layer-bit test as the water check, here against
			// entityWoodMask.
			if (!SurvivorCoreInstance.Paused && Physics.Raycast(SurvivorCoreInstance.CameraInstance.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out RaycastHit hitInfo, EntityInteractionDistance, ~EntityInteractionMask.value, QueryTriggerInteraction.Ignore) && entityWoodMask.value == (entityWoodMask.value | (1 << hitInfo.collider.gameObject.layer)))
			{
				// The wood placeholder stays where it last was and only loses interactability on a
				// miss. On a hit, the nearest GPUInstancerPrefab up the hit collider's parents is
				// handed to the harvestable.
				entityWood.transform.position = hitInfo.point;
				entityWood.IsInteractable = true;
				((HarvestableSimple)entityWood.InteractableInstance).GPUIPrefab = hitInfo.collider.GetComponentInParent<GPUInstancer.GPUInstancerPrefab>().gameObject;
			}
			else
			{
				entityWood.IsInteractable = false;
			}
		}

		/// <summary>
		/// Slot buttons act on release, and only when no lockout is running and the slot differs
		/// from the current one. The else-if chain lets at most one slot change per frame.
		/// </summary>
		private void HandleHandheldSlotActions()
		{
			if (Control.ListenActionEnd(ButtonItemSlot1) && SurvivorEquipmentInstance.EquipmentHandheldIdx != 0 && HandheldSlot1ActionTimoutRoutine == null && HandheldSlot2ActionTimoutRoutine == null && HandheldSlot3ActionTimoutRoutine == null && HandheldSlot4ActionTimoutRoutine == null)
			{
				SurvivorEquipmentInstance.ChangeHandheld(0, false);
				HandheldSlot1ActionTimoutRoutine = StartCoroutine(HandheldSlot1ActionTimeoutTask());
			}
			else if (Control.ListenActionEnd(ButtonItemSlot2) && SurvivorEquipmentInstance.EquipmentHandheldIdx != 1 && HandheldSlot1ActionTimoutRoutine == null && HandheldSlot2ActionTimoutRoutine == null && HandheldSlot3ActionTimoutRoutine == null && HandheldSlot4ActionTimoutRoutine == null)
			{
				SurvivorEquipmentInstance.ChangeHandheld(1, false);
				HandheldSlot2ActionTimoutRoutine = StartCoroutine(HandheldSlot2ActionTimeoutTask());
			}
			else if (Control.ListenActionEnd(ButtonItemSlot3) && SurvivorEquipmentInstance.EquipmentHandheldIdx != 2 && HandheldSlot1ActionTimoutRoutine == null && HandheldSlot2ActionTimoutRoutine == null && HandheldSlot3ActionTimoutRoutine == null && HandheldSlot4ActionTimoutRoutine == null)
			{
				SurvivorEquipmentInstance.ChangeHandheld(2, false);
				HandheldSlot3ActionTimoutRoutine = StartCoroutine(HandheldSlot3ActionTimeoutTask());
			}
			else if (Control.ListenActionEnd(ButtonItemSlot4) && SurvivorEquipmentInstance.EquipmentHandheldIdx != 3 && HandheldSlot1ActionTimoutRoutine == null && HandheldSlot2ActionTimoutRoutine == null && HandheldSlot3ActionTimoutRoutine == null && HandheldSlot4ActionTimoutRoutine == null)
			{
				SurvivorEquipmentInstance.ChangeHandheld(3, false);
				HandheldSlot4ActionTimoutRoutine = StartCoroutine(HandheldSlot4ActionTimeoutTask());
			}

			// Any running lockout also blocks next/prev cycling.
			if (HandheldSlot1ActionTimoutRoutine != null || HandheldSlot2ActionTimoutRoutine != null || HandheldSlot3ActionTimoutRoutine != null || HandheldSlot4ActionTimoutRoutine != null)
			{
				return;
			}
			// Clamping to 0..3 does not wrap: from slot 3, next stays 3. Next and prev on one
			// frame cancel out, except at the ends. From 3, next clamps to 3 and prev then gives
			// 2, which causes a change.
			int handheldIdx = SurvivorEquipmentInstance.EquipmentHandheldIdx;
			if (Control.ListenActionEnd(buttonItemSlotNext))
			{
				handheldIdx = Mathf.Clamp(handheldIdx + 1, 0, 3);
			}
			if (Control.ListenActionEnd(buttonItemSlotPrev))
			{
				handheldIdx = Mathf.Clamp(handheldIdx - 1, 0, 3);
			}
			if (SurvivorEquipmentInstance.EquipmentHandheldIdx != handheldIdx)
			{
				SurvivorEquipmentInstance.ChangeHandheld(handheldIdx, false);
				// Next/prev changes use slot 1's lockout handle whatever the slot chosen.
				HandheldSlot1ActionTimoutRoutine = StartCoroutine(HandheldSlot1ActionTimeoutTask());
			}
		}

		/// <summary>
		/// A raw food name, when allowed and non-empty, replaces both the revealed and the
		/// unrevealed name.
		/// </summary>
		public string GetDisplayNameByReference(EquipmentItem reference, bool revealed = true)
		{
			string result = ((!revealed) ? reference.UiNameUnrevealed : reference.UiNameString);
			if (reference.foodAllowRawStats && !string.IsNullOrEmpty(reference.FoodRawNameString))
			{
				result = reference.FoodRawNameString;
			}
			return result;
		}

		/// <summary>
		/// Clears its own handle after requesting, so a later hover can start another request.
		/// </summary>
		private IEnumerator DelayTutorial(string tutorialId)
		{
			yield return new WaitForSeconds(0.25f);
			TutorialWindow.RequestTutorial(tutorialId, false);
			TutorialRoutine = null;
		}

		/// <summary>
		/// Each timeout task waits 0.5 s and then nulls the matching handle, ending the lockout.
		/// </summary>
		private IEnumerator HandheldSlot1ActionTimeoutTask()
		{
			yield return new WaitForSeconds(0.5f);
			HandheldSlot1ActionTimoutRoutine = null;
		}

		private IEnumerator HandheldSlot2ActionTimeoutTask()
		{
			yield return new WaitForSeconds(0.5f);
			HandheldSlot2ActionTimoutRoutine = null;
		}

		private IEnumerator HandheldSlot3ActionTimeoutTask()
		{
			yield return new WaitForSeconds(0.5f);
			HandheldSlot3ActionTimoutRoutine = null;
		}

		private IEnumerator HandheldSlot4ActionTimeoutTask()
		{
			yield return new WaitForSeconds(0.5f);
			HandheldSlot4ActionTimoutRoutine = null;
		}

		/// <summary>
		/// Forwards the hit check to the ItemMelee component on the object in the current handheld
		/// slot.
		/// </summary>
		public void OnAttackHit()
		{
			((Component)SurvivorEquipmentInstance.EquipmentHandheldInstance.ObjectContainer.CurrentSlotObject).GetComponent<ItemMelee>().OnAttackHitCheck();
		}
	}
}
