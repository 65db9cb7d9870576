/*
 * Gives the survivor one item on interaction, then hides itself for good and records that in the
 * save. Initialize creates the item, plays the take sound, removes the preview, ends the
 * interaction and disables the entity and its collider. On load, a saved taken flag repeats the
 * hiding steps without granting the item again.
 */
using MelleLio.Audio;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
	/// <summary>
	/// A collectible item for the player to hold.
	/// </summary>
	public class Collectible : InteractionLogic, ISaveable
	{
		#region Variables
		[Title("Behaviour settings")]
		[SerializeField]
		private EquipmentItem itemReference = null;
		[SerializeField]
		private Transform previewContainer = null;

		[Title("Effects settings")]
		[SerializeField]
		private GameObject onTakeParticles = null;
		[SerializeField]
		private AudioClip onTakeAudio = null;
		#endregion

		#region Properties
		private bool Taken { get; set; } = false;
		#endregion

		#region Implementation
		public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivorCoreInstance, parentLogic);

			// A new runtime item is created from itemReference on every Initialize; Taken is not
			// checked here.
			SurvivorEquipmentInstance.CreateAndAddItem(itemReference, true, false);

			if (onTakeAudio)
			{
				// Played at 70% of the environment mixer volume at this object's position.
				AudioSource.PlayClipAtPoint(onTakeAudio, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment) * 0.7f);
			}
			previewContainer.DestroyAllChildren();

			Taken = true;
			InteractionEntity.InteractOver();
			InteractionEntity.IsInteractable = false;
			// Only the first Collider found in the entity's children is disabled.
			InteractionEntity.GetComponentInChildren<Collider>().enabled = false;
		}

		public override void OnGameSaving()
		{
			base.OnGameSaving();

			var save = new SaveContainer($"collect_{transform.GetIdOfTransform()}");
			save.SetEntry("c", Taken);
			SaveManager.Instance.UpdateSave(save);
			Debug.Log("saved");
		}

		public override void OnGameLoaded()
		{
			base.OnGameLoaded();

			var save = SaveManager.Instance.ReadContainer($"collect_{transform.GetIdOfTransform()}");
			// Without a container the collectible keeps its scene defaults.
			if(save == null)
			{
				return;
			}
			Taken = save.GetEntry<bool>("c");

			if (Taken)
			{
				previewContainer.DestroyAllChildren();
				InteractionEntity.IsInteractable = false;
				InteractionEntity.GetComponentInChildren<Collider>().enabled = false;
			}
		}
		#endregion
	}
}
