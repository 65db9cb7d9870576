/*
 * Holds one item in the world and shows it as a preview model under a slot. The item is either a
 * configured startup item with a count, or a runtime item given by a loot volume or restored from
 * a save. Initialize is the take action: it moves the item into the survivor's equipment, plays
 * the take effects, then disables the interaction and destroys the object unless dontDestroyOnTake
 * is set. Eating or harvesting consumes or salvages the item instead. Only runtime-item pickables
 * are saved, keyed by transform id, and their items decay each environment minute, with the
 * preview tint updated when the food state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using MelleLio.Game.Survivor;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Engine;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Environment;
using MelleLio.Audio;
using MelleLio.UI;
using Sirenix.OdinInspector;

namespace MelleLio.Game.Mechanics.Interactables
{
	[HideMonoScript]
	public class Pickable : InteractionLogic, ISaveable, IEnvironmentTimeListener, IFirstPersonInteractionListener, ILootVolumeChild
	{
		/// <summary>
		/// Static, so it is shared by every pickable. Take dialogue plays only if more than 300
		/// seconds of Time.time have passed since any pickable last played one. The large negative
		/// start value lets the first take play dialogue at once.
		/// </summary>
		static float TimeSinceLastDialogue = -99999f;

		[SerializeField, Title("Behaviour settings"), Required]
		private Transform previewSlot;
		public Transform PreviewSlot => previewSlot;
		[SerializeField, Space]
		private EquipmentItem startupItem;
		public EquipmentItem StartupItem => startupItem;
		[SerializeField, ShowIf("startupItem", true), Indent]
		private int startupItemNum = 1;
		public int StartupItemCount => startupItemNum;
		/// <summary>
		/// Cleared on take, eat, harvest or destruction, and when a loaded save holds no item.
		/// </summary>
		public bool ItemAvailable { get; set; } = true;
		[Space]
		public Color foodTintColorRaw = Color.white;
		public Color foodTintColorCooked = Color.white;
		public Color foodTintColorBurned = Color.white;
		public Color foodTintColorSpoiled = Color.white;
		[Space]
		[SerializeField]
		private GameObject overrideVisualPrefab;

		[SerializeField]
		private List<DialogueClip> onTakeDialogueClips;

		[SerializeField, Title("OnTake Events")]
		private UnityEvent onTakeEvent;

		[SerializeField]
		private GameObject onTakeParticles;
		public GameObject OnTakeParticles => onTakeParticles;
		[SerializeField]
		private AudioClip onTakeAudio;
		public AudioClip OnTakeAudio => onTakeAudio;

		[SerializeField]
		private bool dontDestroyOnTake;
		/// <summary>
		/// Animation played on the survivor at the end of a successful take in Initialize.
		/// </summary>
		private string onTakeAnimation = "a_grab";

		public bool PickupLocked { get; set; }
		/// <summary>
		/// When set, this runtime item takes precedence over startupItem in taking, preview, eating
		/// and harvesting. Only pickables without a startup item are saved or restored.
		/// </summary>
		public EquipmentItemRuntime ItemRuntimeOverride { get; set; }

		public int DaysSinceRegenerate { get; set; }

		[SerializeField, Title("Tracking settings")]
		string trackingOnHarvest;

		#region Inspector Methods

		/// <summary>
		/// Editor button that fits the interaction trigger box to the renderer. It adds a temporary
		/// BoxCollider to the renderer, which Unity sizes to the mesh bounds, copies its center and
		/// scaled size, then removes it.
		/// </summary>
		[Button]
		void UpdateCollider()
		{
			var trigger = GetComponentInChildren<InteractionTrigger>().GetComponent<BoxCollider>();
			var renderer = GetComponentInChildren<Renderer>();
			if (trigger != null && renderer != null)
			{
				var collider = renderer.gameObject.AddComponent<BoxCollider>();
				trigger.center = collider.center;
				trigger.size = new Vector3(
					collider.size.x * renderer.transform.localScale.x,
					collider.size.y * renderer.transform.localScale.y,
					collider.size.z * renderer.transform.localScale.z
				);
				// Each axis is at least 0.25. For example, a size of (0.1, 2, 1) becomes (0.25, 2,
				// 1), so thin items stay easy to target.
				trigger.size = Vector3.Max(trigger.size, new Vector3(0.25f, 0.25f, 0.25f));
				trigger.transform.rotation = collider.transform.rotation;
				// DestroyImmediate is used because this runs in the editor, outside play mode.
				DestroyImmediate(collider);
			}
		}

		#endregion

		#region Public Methods

		public void DisablePickup()
		{
			InteractionEntity.IsInteractable = false;
			PickupLocked = true;
		}

		/// <summary>
		/// Interaction comes back only while an item is still available. The lock is lifted either
		/// way, so a later InputRuntimeItem or RefreshPreview can make the pickable interactable.
		/// </summary>
		public void EnablePickup()
		{
			if (ItemAvailable && (StartupItem != null || ItemRuntimeOverride != null))
			{
				InteractionEntity.IsInteractable = true;
			}

			PickupLocked = false;
		}

		#endregion

		#region InteractionLogic Handler

		public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivorCoreInstance);

			if (ItemAvailable)
			{
				if (StartupItem != null || ItemRuntimeOverride != null)
				{
					if (ItemRuntimeOverride != null)
					{
						// A taken runtime item stops receiving minute ticks, so it no longer
						// decays here.
						SurvivorEquipmentInstance.AddItem(ItemRuntimeOverride, true, false);
						if (EnvironmentCore.Instance)
							EnvironmentCore.Instance.DeregisterTimeListener(this);
					}
					else
					{
						SurvivorEquipmentInstance.CreateAndAddItem(startupItem, startupItemNum);
					}
					// Clearing both before RefreshPreview empties the preview slot, because
					// nothing is instantiated once ItemAvailable is false.
					ItemRuntimeOverride = null;
					ItemAvailable = false;
					RefreshPreview();

					if (OnTakeAudio)
					{
						// The clip plays at 70% of the environment mixer volume.
						AudioSource.PlayClipAtPoint(OnTakeAudio, this.transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment) * 0.7f);
					}

					if (onTakeDialogueClips.Count > 0 && Time.time - TimeSinceLastDialogue > 300f)
					{
						TimeSinceLastDialogue = Time.time;
						var dialogueClip = onTakeDialogueClips[UnityEngine.Random.Range(0, onTakeDialogueClips.Count)];
					    survivorCoreInstance.SurvivorAudioInstance.DialoguePlay(dialogueClip);
					}

					if (OnTakeParticles)
					{
						var particles = Instantiate(OnTakeParticles).GetComponentInChildren<ParticleSystem>();
						particles.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);
						particles.Play(true);
					}

					onTakeEvent.Invoke();
					SurvivorAnimatorInstance.PlayAnimation(onTakeAnimation);
					SessionManager.Instance.StatsAddValue(trackingOnHarvest, 1);
				}
			}
			
			// This runs even when no item was available, so an empty pickable still ends the
			// interaction, turns off its collider and is destroyed unless dontDestroyOnTake is
			// set.
			this.InteractionEntity.InteractOver();
        	this.InteractionEntity.IsInteractable = false;
			this.InteractionEntity.GetComponentInChildren<Collider>().enabled = false;

			if (!dontDestroyOnTake)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Places a runtime item here, rebuilds the preview, and refits the trigger box to the
		/// renderer the way UpdateCollider does. Here the center is also scaled, and Destroy is
		/// used because this runs during play. Loot spawning passes registerTime false, so that
		/// item is not registered for minute decay. A save load passes true.
		/// </summary>
		public void InputRuntimeItem(EquipmentItemRuntime itemInstance, bool registerTime = true)
		{
			ItemAvailable = true;
			ItemRuntimeOverride = itemInstance;
			RefreshPreview();

			var trigger = GetComponentInChildren<InteractionTrigger>().GetComponent<BoxCollider>();
			var renderer = GetComponentInChildren<Renderer>();
			if (trigger != null && renderer != null)
			{
				var collider = renderer.gameObject.AddComponent<BoxCollider>();
				collider.isTrigger = true;
				trigger.center = new Vector3(
					collider.center.x * collider.transform.localScale.x,
					collider.center.y * collider.transform.localScale.y,
					collider.center.z * collider.transform.localScale.z
				);
				trigger.size = new Vector3(
					collider.size.x * renderer.transform.localScale.x,
					collider.size.y * renderer.transform.localScale.y,
					collider.size.z * renderer.transform.localScale.z
				);
				trigger.size = Vector3.Max(trigger.size, new Vector3(0.25f, 0.25f, 0.25f));
				trigger.transform.rotation = collider.transform.rotation;
				Destroy(collider);
			}

			if (trigger != null)
				trigger.isTrigger = true;
			// A pickup lock set earlier keeps the item visible but not takeable.
			this.InteractionEntity.IsInteractable = !PickupLocked;
			if (registerTime)
				EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
		}

		/// <summary>
		/// Rebuilds the preview from scratch. It destroys the slot's children and instantiates the
		/// first worldspace prefab, or overrideVisualPrefab, with its local transform reset. It
		/// then moves renderers to this object's layer, tints them for a runtime item's food state
		/// and strips LODGroups. Outside play mode the preview always shows and stays interactable,
		/// so it can be seen in the editor.
		/// </summary>
		[Button]
		private void RefreshPreview()
		{
			if (PreviewSlot == null)
			{
				Debug.LogError("Trying to instantiate object on storage with invalid spawn point");
				return;
			}

			var statefulItem = ItemRuntimeOverride != null ? ItemRuntimeOverride.Reference : StartupItem;
			TransformUtil.DestroyAllChildren(PreviewSlot);
			// Evaluated as (ItemAvailable && !PickupLocked) || !Application.isPlaying.
			this.InteractionEntity.IsInteractable = ItemAvailable && !PickupLocked || !Application.isPlaying;
			if (statefulItem)
			{
				if (ItemAvailable || !Application.isPlaying)
				{
					var prefab = statefulItem.PrefabWorldspace[0];
					if (overrideVisualPrefab != null)
					{
						prefab = overrideVisualPrefab;
					}

					var instance = Instantiate(prefab, PreviewSlot).transform;
					instance.localPosition = Vector3.zero;
					instance.localRotation = Quaternion.identity;
					instance.localScale = Vector3.one;
					foreach (var renderer in instance.GetComponentsInChildren<Renderer>())
					{
						// Matching layers keep the preview on the same layer as the pickable.
						renderer.gameObject.layer = base.gameObject.layer;
						if (ItemRuntimeOverride != null)
						{
							var color = ItemRuntimeOverride.GetFoodStatusColorFixed(foodTintColorRaw, foodTintColorCooked, foodTintColorBurned, foodTintColorSpoiled);
							for (int i = 0; i < renderer.materials.Length; ++i)
							{
								// Accessing renderer.materials gives this renderer its own
								// material instances, so the tint does not change the shared
								// material.
								renderer.materials[i].SetColor("_Color", color);
							}
						}
					}
					foreach (var lodGroup in instance.GetComponentsInChildren<LODGroup>())
					{
						// LODGroups are removed so the preview is not culled by LOD settings built
						// for the full prefab.
						DestroyImmediate(lodGroup);
					}
				}
			}
		}
		
		public override void OnGameLoaded()
		{
			// This object will load on its own, as its a startup item.
			if (startupItem != null)
				return;

			// The key is "pick_" followed by the transform id, and it must match OnGameSaving. A
			// missing container leaves the scene state as it is.
			var container = SaveManager.Instance.ReadContainer($"pick_{TransformSaveUtils.GetIdOfTransform(transform)}");
			if (container == null)
				return;

			var itemStateful = container.GetEntry<EquipmentItemRuntime.Saveable>("i");
			if (itemStateful != null)
			{
				// If the saved reference id is not found in the database, the pickable is left
				// unchanged.
				var item = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == itemStateful.referenceId);
				if (item == null)
					return;

				var runtime = new EquipmentItemRuntime(item);
				runtime.SetupFromSave(itemStateful, SurvivorEquipment.Instance.ItemDatabase);
				InputRuntimeItem(runtime);
			}
			else
			{
				// A saved null entry means the item was taken.
				this.ItemAvailable = false;
			}

			RefreshPreview();
		}

		public override void OnGameSaving()
		{
			if (startupItem != null)
				return;

			var container = new SaveContainer($"pick_{TransformSaveUtils.GetIdOfTransform(transform)}");
			// Writing a null entry after taking lets the next load mark this pickable as empty.
			if (this.ItemRuntimeOverride != null)
				container.SetEntry("i", new EquipmentItemRuntime.Saveable(ItemRuntimeOverride));
			else
				container.SetEntry<EquipmentItemRuntime.Saveable>("i", null);
			SaveManager.Instance.UpdateSave(container);
		}

		/// <summary>
		/// Each environment minute adds 1 passive decay to the runtime item. Materials are
		/// recolored only when the food state actually changes, not on every tick.
		/// </summary>
		public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			if (ItemRuntimeOverride == null)
				return;

			var statePrev = ItemRuntimeOverride.GetFoodState();
			ItemRuntimeOverride.AddPassiveDecay(1f);
			if (statePrev != ItemRuntimeOverride.GetFoodState())
			{
				foreach (var renderer in previewSlot.GetComponentsInChildren<Renderer>())
				{
					var color = ItemRuntimeOverride.GetFoodStatusColorFixed(foodTintColorRaw, foodTintColorCooked, foodTintColorBurned, foodTintColorSpoiled);
					for (int i = 0; i < renderer.materials.Length; ++i)
					{
						renderer.materials[i].SetColor("_Color", color);
					}
				}
			}
		}

		public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{
			
		}

		public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
			
		}

		#endregion

		#region IFirstPersonInteractionListener Handlers

		void IFirstPersonInteractionListener.OnTake(SurvivorCore survivorInstance)
		{
			InteractionEntity.Interact(survivorInstance);
		}

		void IFirstPersonInteractionListener.OnEat(SurvivorCore survivorInstance)
		{
			var backpack = survivorInstance.SurvivorEquipmentInstance;
			// A startup item is wrapped in a new runtime instance, and startupItemNum is not used
			// here.
			var item = ItemRuntimeOverride ?? new EquipmentItemRuntime(StartupItem);
			if (item == null || !backpack.CanConsume(item))
				return;
			
			backpack.Consume(item);
			// The item is cleared and the preview emptied before Interact runs.
			ItemRuntimeOverride = null;
			ItemAvailable = false;
			RefreshPreview();

			InteractionEntity.Interact(survivorInstance);

			if (!dontDestroyOnTake)
			{
				Destroy(gameObject);
			}
		}

		void IFirstPersonInteractionListener.OnHarvest(SurvivorCore survivorInstance)
		{
			var survivorCraft = survivorInstance.GetComponent<SurvivorCraft>();
			// Same flow as OnEat, but the survivor's SurvivorCraft salvages the item instead of
			// consuming it.
			var item = ItemRuntimeOverride ?? new EquipmentItemRuntime(StartupItem);
			if (item == null || !survivorCraft.CanSalvage(item))
				return;
			
			survivorCraft.Salvage(item);
			ItemRuntimeOverride = null;
			ItemAvailable = false;
			RefreshPreview();

			InteractionEntity.Interact(survivorInstance);

			if (!dontDestroyOnTake)
			{
				Destroy(gameObject);
			}
		}

		void IFirstPersonInteractionListener.OnDestruction(SurvivorCore survivorInstance)
		{
			// Objects with a VolatileInstance component are removed entirely. Others stay in the
			// scene as empty pickables.
			if (this.GetComponent<VolatileInstance>() != null)
			{
				Destroy(this.gameObject);
				return;
			}

			this.ItemAvailable = false;
			this.ItemRuntimeOverride = null;
			RefreshPreview();
		}

		#endregion

		#region ILootVolumeChild Handlers

		/// <summary>
		/// A loot volume only fills a pickable with no runtime item yet.
		/// </summary>
		void ILootVolumeChild.OnLootSpawning(EquipmentItemRuntime itemsToAdd)
		{
			if (ItemRuntimeOverride != null)
				return;

			InputRuntimeItem(itemsToAdd, false);
		}

		GameObject ILootVolumeChild.GetObjectInstance() {
			return this.gameObject;
		}

		#endregion
	}
}
