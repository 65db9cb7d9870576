/*
 * Handles a torch that is lit from a burning fire or by using a starter item, and put out with a
 * second action. The lit state is mirrored in the item's GunLoadedAmmo (1 for lit, 0 for unlit),
 * so OnEnable can restore it. State changes go through ToggleLightRoutine after a 0.5-second
 * delay, and a pending LightUpCoroutine blocks another light-up. While the torch is lit, each
 * environment minute decays the item and puts out the light once the item leaves the equipment.
 */
using System.Collections;
using System.Collections.Generic;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.HUD;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Equipables
{
	[HideMonoScript]
	public class ItemTorch : ItemLogicBase, IEnvironmentTimeListener
	{
		[TitleAttribute("Item Logic - Light", null, TitleAlignments.Left)]
		[SerializeField, Required]
		private Light lightComponent;
		[SerializeField]
		private float lightIntensity = 0;
		[SerializeField]
		private Color lightColor = Color.white;
		[SerializeField]
		private LayerMask interactionMask;

		[Header("Mesh settings")]
		[SerializeField, Required]
		private MeshRenderer meshComponent;
		[SerializeField]
		private string meshEmissionPropName = "_EmissionColor";
		[SerializeField]
		private Color meshEmissionColor = Color.white;
		[SerializeField]
		private ParticleSystem meshParticleEmitter;

		[SerializeField]
		private bool starterRequired;
		[SerializeField, ShowIf("starterRequired"), Indent(1)]
		private List<EquipmentItem> starterReferences;
		[SerializeField]
		private string starterMissingLocaleId = "ui_hud_notification_notorchstarter";

		// Public Accessors

		public Light LightComponent => lightComponent;
		public float LightIntensity => lightIntensity;
		public Color LightColor => lightColor;
		public MeshRenderer MeshComponent => meshComponent;
		public string MeshEmissionPropName => meshEmissionPropName;
		public Color MeshEmissionColor => meshEmissionColor;
		public ParticleSystem MeshParticleEmitter => meshParticleEmitter;
		public bool StatusLighted { get; set; }
		// Protected & Private Accessors

		private Coroutine LightUpCoroutine { get; set; }

		// Monobehavior Functions

		protected override void OnEnable()
		{
			base.OnEnable();

			// Registers for environment minute callbacks. OnDisable deregisters only if
			// EnvironmentCore still exists.
			EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);

			// Check if the torch is on
			if ((EquipmentItemInstance.GunLoadedAmmo > 0) != StatusLighted)
				SetLight(EquipmentItemInstance.GunLoadedAmmo > 0);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Unity stops coroutines on disable, so the handle is cleared here. Otherwise a stale
			// non-null value would block any later light-up.
			LightUpCoroutine = null;

			if (EnvironmentCore.Instance)
				EnvironmentCore.Instance.DeregisterTimeListener(this);
		}

		// Update Functions

		protected override void Update()
		{
			base.Update();
			// Paused blocks all torch input.
			if (SurvivorCoreInstance.Paused)
				return;
			// Lightup
			if (!StatusLighted && LightUpCoroutine == null)
			{
				if (Control.ListenActionStart("interaction_item_action_1"))
				{
					RaycastHit interactionHit;
					// Casts 1.8 units forward from the camera, including trigger colliders. The
					// bool result is ignored, and a miss leaves interactionHit.collider null.
					Physics.Raycast(SurvivorCoreInstance.CameraInstance.transform.position,
						SurvivorCoreInstance.CameraInstance.transform.forward, out interactionHit, 1.8f,
						interactionMask, QueryTriggerInteraction.Collide);
					if (interactionHit.collider != null)
					{
						var trigger = interactionHit.collider.GetComponent<InteractionTrigger>();
						if (trigger != null)
						{
							// A burning fire lights the torch without using up a starter.
							if (trigger.InteractableTarget.InteractableInstance is Fire fire)
							{
								if (fire.State == FireState.BURNING)
								{
									LightUpCoroutine = StartCoroutine(ToggleLightRoutine(true));
									SurvivorAnimatorInstance.PlayAnimation("torch_fire");
									return;
								}
							}
						}
					}
					// Without a burning fire, the first starter found in the equipment takes a
					// decay of 1 and the torch lights.
					foreach (var eqItem in starterReferences)
					{
						var reference = SurvivorEquipmentInstance.FindItem(eqItem, 1);
						if (reference != null)
						{
							SurvivorEquipmentInstance.DecayAddActive(reference, false, 1);
							LightUpCoroutine = StartCoroutine(ToggleLightRoutine(true));
							SurvivorAnimatorInstance.PlayAnimation("torch_extinguish");
							return;
						}
					}

					// No fire and no starter: the player gets a localized notification.
					var locale = LocalizationManager.GetString(starterMissingLocaleId);
					UIHUDNotificationQueue.Instance.AddNotification(locale);
				}
			}
			// Turn light off
			if (StatusLighted)
			{
				// Action 2 while lit starts putting out the torch after the same delay.
				if (Control.ListenActionStart("interaction_item_action_2"))
				{
					LightUpCoroutine = StartCoroutine(ToggleLightRoutine(false));
					SurvivorAnimatorInstance.PlayAnimation("torch_extinguish");
					return;
				}

				if (Control.ListenActionStart("interaction_item_action_1"))
				{
					RaycastHit interactionHit;
					Physics.Raycast(SurvivorCoreInstance.CameraInstance.transform.position,
						SurvivorCoreInstance.CameraInstance.transform.forward, out interactionHit, 1.8f,
						interactionMask, QueryTriggerInteraction.Collide);

					if (interactionHit.collider != null)
					{
						var trigger = interactionHit.collider.GetComponent<InteractionTrigger>();
						if (trigger != null)
						{
							if (trigger.InteractableTarget.InteractableInstance is Fire fire)
							{
								// A lit torch aimed at an unlit fire forces that fire to light.
								// Any fire hit returns, even one already burning.
								if (fire.State != FireState.BURNING)
								{
									SurvivorAnimatorInstance.PlayAnimation("torch_fire");
									fire.ForceLightup();
								}
								return;
							}
						}
					}
				}
			}
		}

		private void ToggleLight()
		{
			if (LightUpCoroutine != null)
				return;
		}

		private void SetLight(bool state)
		{
			// Applies a state to every output together: light enable and intensity (0 when off),
			// color, the ammo mirror, particles and emission.
			StatusLighted = state;
			LightComponent.enabled = state;
			LightComponent.intensity = StatusLighted ? LightIntensity : 0;
			LightComponent.color = LightColor;
			EquipmentItemInstance.GunLoadedAmmo = state ? 1 : 0;

			if (state && MeshParticleEmitter)
				MeshParticleEmitter.Play();
			else if (MeshParticleEmitter)
				MeshParticleEmitter.Stop();

			// Emission turns black when off, which visually disables it.
			MeshComponent.material.SetColor(MeshEmissionPropName, StatusLighted ? MeshEmissionColor : Color.black);
		}

		private IEnumerator ToggleLightRoutine(bool value)
		{
			// The state changes 0.5 s after the request. The handle is then cleared so lighting
			// can be requested again.
			yield return new WaitForSeconds(0.5f);
			SetLight(value);
			LightUpCoroutine = null;
		}

		public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			if (!StatusLighted || EquipmentItemInstance == null)
				return;

			// Decay of 1 each minute while lit. If the item is gone from the equipment after
			// decay, the light goes off.
			SurvivorEquipmentInstance.DecayAddActive(EquipmentItemInstance, false, 1);

			if (!SurvivorEquipmentInstance.ContainsItem(EquipmentItemInstance))
				SetLight(false);
		}

		public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{
		}

		public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
		}
	}
}
