/*
 * Drives a fishing rod held by the survivor: pressing take-back pauses normal control and spawns
 * an aiming preview. A lure must be placed in a backpack slot and confirmed before the preview can
 * be steered, and releasing take-back over an allowed surface casts. While cast, Update runs
 * UpdateCasted each frame to draw the line and steer the camera, and, once a fish is hooked, to
 * reel it in or let it drift; only the environment's per-minute callback rolls for a bite. The Is*
 * flags form the shared state: IsAiming and IsCasted pick the per-frame routine, IsWaitingLure
 * gates aiming on the lure, and IsCastingAnimation holds back line and reel logic. Every way a
 * session ends (cancel, full tension, catch) goes through FishCaughtWaitForEnd, which returns the
 * lure or adds the fish, unpauses the survivor and applies decay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Skills;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Doozy.Engine;
using UnityEngine.Events;

namespace MelleLio.Game.Mechanics.Equipables
{
	[HideMonoScript]
	public class ItemFishingRod : ItemLogicBase, IEnvironmentTimeListener, IInventorySlotIOHandler
	{
		[Title("Item Logic - Fishing Rod")]
		[SerializeField]
		private LayerMask lineAllowedLayers;
		[SerializeField]
		private LayerMask castingAllowedLayers;
		[SerializeField, Space]
		private float castingMaxDistance;
		[SerializeField]
		private Material castingMaterialGood;
		[SerializeField]
		private Material castingMaterialBad;
		[SerializeField]
		private float castingPreviewSpeed = 3f;
		[SerializeField]
		private float castingLookHeight = 1.5f;
		[FormerlySerializedAs("templateCastingPreview"), Required]
		[SerializeField]
		private GameObject castingPreviewTemplate;
		[SerializeField]
		private ParticleSystem holeFishVFX;
		[SerializeField]
		private List<EquipmentItem> allowedLures;
		
		public float CastingMaxDistance => castingMaxDistance;
		public LayerMask CastingAllowedLayers => castingAllowedLayers;
		public GameObject TemplateCastingPreview => castingPreviewTemplate;
		public Vector3 CastingPosition { get; set; } = Vector3.zero;

		[Header("Catching settings")]
		[SerializeField]
		private float takingMaxDistance;
		[SerializeField]
		private float takingSpeed = 0.7f;
		[SerializeField]
		private float takingLineTensionPerUpdate;
		[Range(0, 1)]
		[SerializeField]
		private float takingFishChance = 0.1f;
		[SerializeField]
		private Stat statStruggleAbility;
		[SerializeField]
		private Transform fishInspectSpawnTarget;

		public float TakingMaxDistance => takingMaxDistance;
		public float TakingLineTension => takingLineTensionPerUpdate;
		public float TakingFishChance => takingFishChance;

		[Header("Animation settings")]
		[SerializeField]
		private string animationTackleStateProp;
		[SerializeField]
		private string animationTackleTensionProp;
		[FormerlySerializedAs("animationFishInspectProp")]
		[SerializeField]
		private string animationTackleEndProp;
		[SerializeField]
		private string animationFishInspectStart;
		[SerializeField]
		private string animationFishInspectOver;
		[SerializeField]
		private float animationCastingDuration = 3f;
		[SerializeField]
		private float animationCatchingDuration = 4.5f;
		[SerializeField, Space]
		private AnimationCurve lineFishAnimation;
		[SerializeField]
		private float lineFishAnimationMagnitude = 0.5f;
		[SerializeField]
		private float lineFishAnimationLoopSpeed = 2;

		[Header("Line settings")]
		[Required]
		[SerializeField]
		private Transform lineTransform;
		[SerializeField]
		private float lineDefaultLenght;
		
		public Transform LineTransform => lineTransform;
		public float LineDefaultLenght => lineDefaultLenght;

		[Header("Input settings")]
		[SerializeField]
		private string buttonTakeBack;
		[SerializeField]
		private string buttonCast;
		[SerializeField]
		private string axisCastX;
		[SerializeField]
		private string axisCastY;
		
		public string ButtonTakeBack => buttonTakeBack;
		public string ButtonCast => buttonCast;
		public string AxisCastX => axisCastX;
		public string AxisCastY => axisCastY;
		
		public bool IsAiming { get; set; }
		public bool IsCasted { get; set; }
		public bool IsWaitingLure { get; set; }
		public bool IsCastingAnimation { get; set; }
		public bool IsFishHooked { get; set; }
		
		public Transform TargetTransform { get; set; }
		public float LineTension { get; set; }
		private float TimeSinceHooked { get; set; }
		private int CastedTime { get; set; }

		[Header("Skill settings")]
		[SerializeField]
		private Skill fishingSkill;
		[SerializeField]
		private string skillEffectorChance;
		[SerializeField]
		private string skillEffectorStamina;

		#region IO Handler

		public string slotLureLocaleId = "Lure";
		public string slotLureActionLocaleId = "[$ui_skip$] to Cast";

		private EquipmentItemRuntime LureInstance { get; set; }
		
		/// <summary>
		/// Builds one backpack slot descriptor for the lure, anchored in the world at the preview
		/// target. The backpack's close callback routes to CancelLureCallback. TargetTransform must
		/// already exist, so this is only reached after OnAim has spawned the preview.
		/// </summary>
		private void RefreshSlots(bool show)
		{
			List<UIInventory.InventoryOutputDescriptor> descriptors = new List<UIInventory.InventoryOutputDescriptor>();
			
			EquipmentItem.BackpackCategory cat = EquipmentItem.BackpackCategory.Food;
			
			#region Lure

			UIInventory.InventoryOutputDescriptor lureDescriptor = new UIInventory.InventoryOutputDescriptor();
			lureDescriptor.currentInstance.Add(LureInstance);
			lureDescriptor.handler = this;
			lureDescriptor.identifier = "lure";
			lureDescriptor.label = LocalizationManager.GetString(slotLureLocaleId);
			lureDescriptor.worldPos = TargetTransform.position;
			
			descriptors.Add(lureDescriptor);
			cat = EquipmentItem.BackpackCategory.Food;

			#endregion
			
			SurvivorEquipmentInstance.ShowBackpackInterface(cat, descriptors, show, () => CancelLureCallback());
		}

		#endregion

		#region States
		
		protected override void OnEnable()
		{
			base.OnEnable();
			// Registration makes OnEnvironmentMinutePassed fire, which is the only place a fish
			// gets hooked.
			EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// Skips deregistration when the EnvironmentCore instance is missing or already
			// destroyed.
			if (EnvironmentCore.Instance)
			{
				EnvironmentCore.Instance.DeregisterTimeListener(this);
			}
			
		}

		protected override void Update()
		{
			base.Update();

			// Pause if needed
			if (SurvivorCoreInstance.Paused && !IsAiming && !IsCasted)
			{
				return;
			}
			
			if (!IsAiming && !IsCasted && Control.ListenActionStart(buttonTakeBack))
			{
				OnAim();
			}

			if (IsAiming)
			{
				UpdateAiming();
			}
			else if (IsCasted)
			{
				UpdateCasted();
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			// Cached here because OnEnvironmentMinutePassed queries the fish volume at the rod's
			// position each minute while cast.
			FishManagerInstance = FishManager.Instance;
			SurvivorHealthInstance = SurvivorEquipmentInstance.GetComponent<SurvivorHealth>();
		}
		#endregion
		
		public FishManager FishManagerInstance { get; set; }
		public FishManagerVolume FishManagerCurrentFishGroup { get; set; }
		public SurvivorHealth SurvivorHealthInstance { get; set; }
		private float CachedStaminaPerSecond { get; set; }

		#region Aim

		/// <summary>
		/// Starts a session: pauses survivor control, hides the crosshair and spawns the preview
		/// half of the maximum cast distance ahead of the survivor. IsWaitingLure keeps the preview
		/// hidden in UpdateAiming until a lure is confirmed. Returns without doing anything while
		/// airborne or already cast.
		/// </summary>
		private void OnAim()
		{
			if (IsCasted)
			{
				return;
			}

			// Disable while not grounded
			if (!SurvivorCoreInstance.MovementCharacterController.isGrounded)
			{
				return;
			}

			SurvivorCoreInstance.Pause(false);
			
			GameEventMessage.SendEvent("UIGlobals_OnHideCrosshair");

			GameObject obj = Instantiate(castingPreviewTemplate);

			TargetTransform = obj.transform;
			TargetTransform.position = SurvivorCoreInstance.transform.position + SurvivorCoreInstance.transform.forward * CastingMaxDistance / 2;
			
			IsAiming = true;
			IsWaitingLure = true;
			RefreshSlots(true);
		}

		/// <summary>
		/// Switches from aiming to cast. The preview object stays alive as the hook target, with
		/// only its mesh hidden. IsCastingAnimation stays set for animationCastingDuration seconds,
		/// and until then UpdateCasted only moves the camera.
		/// </summary>
		private void OnCast()
		{
			SurvivorAnimatorInstance.SetBoolProperty(animationTackleStateProp, true);
			LineTension = 0;
			CastedTime = 0;
			CachedStaminaPerSecond = SurvivorSkillsInstance.GetValue(fishingSkill, skillEffectorStamina);

			TargetTransform.GetComponentInChildren<MeshRenderer>().enabled = false;
			CastingPosition = TargetTransform.position;
			
			IsAiming = false;
			IsCasted = true;
			IsCastingAnimation = true;
			IsFishHooked = false;

			StartCoroutine(CastingAnimationWaitForEnd(animationCastingDuration));

			MeshRenderer lineMat = lineTransform.GetComponentInChildren<MeshRenderer>();
			// Assigning a copy of the shared material means the black colour changes only this
			// rod's line and not every renderer using that material.
			lineMat.material = new Material(lineMat.sharedMaterial);
			lineMat.material.SetColor("_Color", Color.black);
			
			UIHUDFishing.Instance.ToggleBar(true);
		}
		
		/// <summary>
		/// Called when the backpack interface closes. The null check makes it do nothing once the
		/// preview is already gone, e.g. after a cast or a cancel that destroyed it.
		/// </summary>
		private void CancelLureCallback()
		{
			if (TargetTransform == null)
			{
				return;
			}
			Destroy(TargetTransform.gameObject);
			TargetTransform = null;
			IsAiming = false;
			IsCasted = false;

			StartCoroutine(FishCaughtWaitForEnd(0f, null));
		}

		#endregion

		#region Fishing

		private void UpdateAiming()
		{
			#region Waiting for input
			
			// First phase of aiming. The HUD is shown only while a lure is slotted, and ui_skip
			// with a lure confirms it, closes the backpack and reveals the preview for steering.
			if (IsWaitingLure)
			{
				TargetTransform.gameObject.SetActive(false);

				if (LureInstance != null)
				{
					UIHUDFishing.Show();
				}
				else
				{
					UIHUDFishing.Hide();
				}
				
				UIHUDFishing.Instance.UpdateLabels(slotLureActionLocaleId);
				UIHUDFishing.Instance.ToggleBar(false);

				if (LureInstance != null && Control.ListenActionStart("ui_skip"))
				{
					IsWaitingLure = false;
					UIInventory.instance.SetInteractableListener(null);
					SurvivorEquipmentInstance.HideBackpackInterface();
					TargetTransform.gameObject.SetActive(true);
					UIHUDFishing.Instance.UpdateLabels(false);
				}
				return;
			}
			
			#endregion
			
			float axisCastXValue = Control.ListenAxis(axisCastX);
			float axisCastYValue = Control.ListenAxis(axisCastY);

			HandleCamPosition(SurvivorCoreInstance.transform.position + SurvivorCoreInstance.transform.forward + Vector3.up * castingLookHeight, true);
			
			// The distance limit is measured from the rod's own transform. The preview is moved on
			// a flat plane at the survivor's height, using the survivor's right and forward axes
			// and scaled by castingPreviewSpeed per second.
			Vector3 prevPos = transform.position;
			Vector3 prevPosP = new Vector3(TargetTransform.position.x, SurvivorCoreInstance.transform.position.y, TargetTransform.position.z);
			Vector3 tempPos = prevPosP;

			tempPos +=  SurvivorCoreInstance.transform.right * axisCastXValue * Time.deltaTime * castingPreviewSpeed;
			tempPos +=  SurvivorCoreInstance.transform.forward * axisCastYValue * Time.deltaTime * castingPreviewSpeed;

			bool isValid = false;

			Vector3 screenPos = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(tempPos);
			// A move is accepted only within castingMaxDistance and strictly inside the camera
			// viewport (0 to 1 on both axes), so the preview cannot be pushed off screen.
			if (Vector3.Distance(prevPos, tempPos) < castingMaxDistance && screenPos.x > 0 && screenPos.x < 1 && screenPos.y > 0 && screenPos.y < 1)
			{
				TargetTransform.position = tempPos;
				
				// Snaps the preview to the first surface within 3 units above or below it. With no
				// hit, isValid stays false and the preview keeps its flat position.
				if (Physics.Raycast(TargetTransform.position + Vector3.up * 3f, Vector3.down, out RaycastHit hit, 6f))
				{
					TargetTransform.position = hit.point;
					
					// The OR leaves the mask unchanged only when the hit's layer bit is already
					// set. For example, mask 0b0110 with layer 2 gives 0b0110, so the surface is
					// valid, while layer 0 gives 0b0111 and is invalid.
					if (CastingAllowedLayers.value == (CastingAllowedLayers.value | (1 << hit.collider.gameObject.layer)))
					{
						TargetTransform.GetComponentInChildren<MeshRenderer>().material = castingMaterialGood;
						isValid = true;
					}
					else
					{
						TargetTransform.GetComponentInChildren<MeshRenderer>().material = castingMaterialBad;
					}
				}
			}

			// Casting fires on release of the button that started aiming. Releasing the cast
			// button instead aborts and returns the lure through FishCaughtWaitForEnd.
			if (Control.ListenActionEnd(buttonTakeBack) && isValid && !IsCasted)
			{
				OnCast();
			}

			if (Control.ListenActionEnd(buttonCast))
			{
				Destroy(TargetTransform.gameObject);
				TargetTransform = null;
				IsAiming = false;
				IsCasted = false;
				
				StartCoroutine(FishCaughtWaitForEnd(0, null));
			}			
		}
		
		private void UpdateCasted()
		{
			if (IsFishHooked)
			{
				TimeSinceHooked +=  Time.deltaTime;
			}
			
			// Sideways sway from the curve, which advances only while a fish is hooked. The camera
			// aims at the target offset by half of it.
			Vector3 animValue = SurvivorCoreInstance.transform.right *
			                    lineFishAnimation.Evaluate(TimeSinceHooked * lineFishAnimationLoopSpeed) *
			                    lineFishAnimationMagnitude;
			HandleCamPosition(TargetTransform.position + animValue / 2, false);

			// During the cast animation only the camera follows, and line, tension and reeling are
			// skipped.
			if (IsCastingAnimation)
			{
				return;
			}
			
			lineTransform.LookAt(TargetTransform.position);
			// Stretches the line so that its Z scale equals distance divided by lineDefaultLenght;
			// for example, default length 2 and target 10 units away gives scale 5.
			lineTransform.localScale = new Vector3(lineTransform.localScale.x, lineTransform.localScale.y, 1f / lineDefaultLenght * Vector3.Distance(lineTransform.position, TargetTransform.position));

			holeFishVFX.transform.position = TargetTransform.position;
			
			// -1 tells the animator no fish is hooked; otherwise it receives the current tension.
			SurvivorAnimatorInstance.SetFloatProperty(animationTackleTensionProp, IsFishHooked ? LineTension : -1f, false);

			HandleHookPosition(Control.ListenAction(buttonTakeBack));
			// HandleHookPosition destroys the target and nulls it when the catch resolves, so the
			// rest of this frame must stop.
			if (TargetTransform == null)
			{
				return;
			}
			// First HUD value is the fraction of the maximum cast distance to the target, e.g. 6
			// of 12 units gives 0.5.
			UIHUDFishing.Update(Vector3.Distance(transform.position, TargetTransform.position) / CastingMaxDistance, LineTension, IsFishHooked);

			if (Control.ListenActionEnd(buttonCast))
			{
				Destroy(TargetTransform.gameObject);
				TargetTransform = null;
				IsCasted = false;
				lineTransform.localScale = new Vector3(lineTransform.localScale.x, lineTransform.localScale.y, 0f);
				SurvivorAnimatorInstance.SetBoolProperty(animationTackleStateProp, false);
				
				StartCoroutine(FishCaughtWaitForEnd(0, null));
			}
		}
		
		/// <summary>
		/// Only acts with a fish hooked. Holding take-back moves the target toward the survivor by
		/// takingSpeed times the gap per second. Releasing lets it drift away at a third of that
		/// speed, and only onto surfaces in CastingAllowedLayers. The same frame updates tension
		/// and checks for the end of the fight.
		/// </summary>
		private void HandleHookPosition(bool isTaking = true)
		{
			if (!IsFishHooked)
			{
				return;
			}
			
			// Move Target
			Vector3 moveDelta = (SurvivorCoreInstance.transform.position - TargetTransform.position) * takingSpeed;
			float pullBackFactor = IsFishHooked ? 0.33f : 0f;
			moveDelta = isTaking ? moveDelta : -moveDelta * pullBackFactor;
			// Probes the next position from 5 units above, 10 units down, against
			// lineAllowedLayers. A miss leaves the target where it was.
			if (Physics.Raycast(TargetTransform.position + moveDelta * Time.deltaTime + Vector3.up * 5, Vector3.down, out RaycastHit hit, 10f, lineAllowedLayers))
			{
				if (isTaking || CastingAllowedLayers.value == (CastingAllowedLayers.value | (1 << hit.collider.gameObject.layer)))
				{
					TargetTransform.position = hit.point;
				}
			}

			// Modify Line Tension
			float struggleAbility = 1f - SurvivorHealthInstance.StatGetValue(statStruggleAbility.Id);
			// Tension rate per second is the base plus one minus the struggle stat. Base 0.1 with
			// stat 0.8 gives 0.3, so about 3.3 seconds of reeling fill the bar.
			float takingTensionPerUpdate = takingLineTensionPerUpdate + struggleAbility;
			// Tension also rises without reeling once the fish drifts past the maximum cast
			// distance. Otherwise releasing bleeds it off at 1.5 times the rate, clamped to 0..1.
			if (IsFishHooked && (isTaking || Vector3.Distance(transform.position, TargetTransform.position) > CastingMaxDistance))
			{
				LineTension += takingTensionPerUpdate * Time.deltaTime;
			}
			else if (!isTaking)
			{
				LineTension = Mathf.Clamp01(LineTension - takingTensionPerUpdate * Time.deltaTime * 1.5f);
			}
			
			if (isTaking)
			{	
				SurvivorCore.InstanceHealthModule.StatAddValue("stamina", 0f * Time.deltaTime, false);
				// Reeling with stamina at or below 0.01 forces tension to 1, which ends the fight
				// with no catch below.
				if (SurvivorCore.InstanceHealthModule.StatGetValue("stamina") <= 0.01f)
				{
					LineTension = 1f;
				}
			}
			
			// Catch fish
			if (Vector3.Distance(transform.position, TargetTransform.position) < takingMaxDistance || LineTension >= 1)
			{
				Destroy(TargetTransform.gameObject);
				TargetTransform = null;
				IsCasted = false;
				lineTransform.localScale = new Vector3(lineTransform.localScale.x, lineTransform.localScale.y, 0f);

				if (IsFishHooked && LineTension < 1)
				{
					IsFishHooked = false;
					SurvivorAnimatorInstance.SetTriggerProperty(animationTackleEndProp);
					SurvivorAnimatorInstance.SetBoolProperty(animationTackleStateProp, false);
					
					float randomVal = Random.Range(0f, 1f);

					// Picks the group whose Chance range (x to y) contains the roll. If none
					// matches or that group is empty, it falls back to the first group with stock
					// left. The bite roll only hooks when such a group exists in this volume.
					Fish fish = FishManagerCurrentFishGroup.volumeFishGroups.Find((x) => x.Chance.x <= randomVal && randomVal <= x.Chance.y);
					if (fish == null || fish.Count <= 0)
					{
						fish = FishManagerCurrentFishGroup.volumeFishGroups.Find((x) => x.Count > 0);
					}

					fish.Count--;
					EquipmentItemRuntime fishInstance = new EquipmentItemRuntime(fish.Reference);
					SurvivorEquipmentInstance.ToggleOverrideGraphics(fishInstance.ReferenceId);
					// Gives the player up to 10 seconds to keep or discard the fish, shown via the
					// override graphics.
					StartCoroutine(FishCaughtWaitForEnd(10f, fishInstance));
					SurvivorSkillsInstance.AddPoints(fishingSkill, 1);
				}
				else
				{
					SurvivorAnimatorInstance.SetBoolProperty(animationTackleStateProp, false);
					StartCoroutine(FishCaughtWaitForEnd(0, null));
				}
			}
		}
		
		private void HandleCamPosition(Vector3 target, bool verticalOnly = false)
		{
			var _FlatQuater = Quaternion.LookRotation(target - SurvivorCoreInstance.CameraInstance.transform.position);
			float _YFlatAngle = Quaternion.Angle(SurvivorCoreInstance.transform.rotation, _FlatQuater);
			float _XFlatAngle = Quaternion.Angle(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, _FlatQuater);
			
			// Horizontal axis (Y)
			if (!verticalOnly) {
				SurvivorCoreInstance.transform.rotation = Quaternion.Euler(0f, Quaternion.RotateTowards(SurvivorCoreInstance.transform.rotation, _FlatQuater, 7f * Time.deltaTime * _YFlatAngle).eulerAngles.y, 0f);
			}

			// Vertical axis (X)
			SurvivorCoreInstance.CameraContainerInstance.transform.localRotation =  Quaternion.Euler(Quaternion.RotateTowards(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, _FlatQuater, 7f * Time.deltaTime * _XFlatAngle).eulerAngles.x, 0f, 0f);
		}
		
		#endregion

		#region Environment
		
		/// <summary>
		/// Rolls for a bite once per environment minute while cast and nothing is hooked. Odd
		/// CastedTime counts force the chance to zero, so only the 1st, 3rd, 5th... minute can
		/// hook. Chance is takingFishChance times the skill value, e.g. 0.1 × 1.5 = 0.15, and a
		/// bite also needs a volume here with fish left.
		/// </summary>
		void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			if (IsCasted && !IsFishHooked)
			{
				FishManagerVolume fishVol = FishManagerInstance.Evaluate(transform.position);
				float changeChance = TakingFishChance * SurvivorSkillsInstance.GetValue(fishingSkill, skillEffectorChance);
				
				if (CastedTime % 2 != 0)
				{
					changeChance = 0;
				}

				IsFishHooked = Random.Range(0f, 1f) <= changeChance && fishVol != null && fishVol.volumeFishGroups.Find((x) => x.Count > 0) != null;
				if (IsFishHooked)
				{
					FishManagerCurrentFishGroup = fishVol;
					holeFishVFX.Play();
				}

				CastedTime++;
			}
		}

		void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{
		}

		void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
		}
		
		/// <summary>
		/// Ends every session. With time 0 the wait loop is skipped. Otherwise take-back ends the
		/// wait and keeps the fish, and cast ends it and discards the fish. Without a fish the
		/// slotted lure goes back to the inventory. The lure is always cleared, control unpaused
		/// and one unit of decay added to the rod.
		/// </summary>
		IEnumerator FishCaughtWaitForEnd(float time, EquipmentItemRuntime fishInstance)
		{
			float timeWait = 0f;
			bool cancelTake = false;
			
			holeFishVFX.Stop();
			
			IsCasted = false;

			#region Catch anim

			if (fishInstance != null)
			{
				SurvivorAnimatorInstance.PlayAnimation(animationFishInspectStart);
				UIHUDFishing.Instance.UpdateLabels(true);
			}
			else
			{
				UIHUDFishing.Hide();
			}

			while (timeWait < time)
			{
				yield return new WaitForEndOfFrame();
				timeWait += Time.deltaTime;

				if (Control.ListenActionStart(ButtonTakeBack))
				{
					timeWait += time;
				}
				else if (Control.ListenActionStart(ButtonCast))
				{
					cancelTake = true;
					timeWait += time;
				}
			}

			if (fishInstance != null)
			{
				if (!cancelTake)
				{
					SurvivorEquipmentInstance.AddItem(fishInstance, true, false);
				}
				
				SurvivorAnimatorInstance.SetTriggerProperty(animationFishInspectOver);
				UIHUDFishing.Hide();
			}
			else if (LureInstance != null)
			{
				SurvivorEquipmentInstance.AddItem(LureInstance, false, false);
			}

			LureInstance = null;
			SurvivorEquipmentInstance.ToggleOverrideGraphics(string.Empty);

			#endregion

			SurvivorCoreInstance.UnPause();
			
			GameEventMessage.SendEvent("UIGlobals_OnShowCrosshair");

			EquipmentItemInstance.AddActiveDecay(1f);
		}

		#endregion
		
		#region Animation

		/// <summary>
		/// Clears the casting flag after the animation's fixed duration and restarts the sway timer
		/// used by UpdateCasted.
		/// </summary>
		IEnumerator CastingAnimationWaitForEnd(float time)
		{
			yield return new WaitForSeconds(time);

			IsCastingAnimation = false;
			TimeSinceHooked = 0;
		}
		
		#endregion

		/// <summary>
		/// Takes the new lure out of the inventory and returns any different lure already slotted,
		/// so only one lure is held.
		/// </summary>
		void IInventorySlotIOHandler.OnSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
		{
			SurvivorEquipmentInstance.RemoveItem(itemInstance);
			if (LureInstance != null && LureInstance != itemInstance)
				SurvivorEquipmentInstance.AddItem(LureInstance, false, false);
			LureInstance = itemInstance;
			RefreshSlots(false);
		}

		bool IInventorySlotIOHandler.AllowSlotInput(string slotIdentifier, EquipmentItemRuntime itemInstance)
		{
			// Only item references listed in allowedLures can be dropped into the lure slot.
			return allowedLures.Contains(itemInstance.Reference);
		}

		void IInventorySlotIOHandler.OnSlotOutput(string slotIdentifier)
		{
			// Returns the lure to the inventory and drops back to the waiting phase, which hides
			// the aiming preview again.
			SurvivorEquipmentInstance.AddItem(LureInstance, false, false);
			LureInstance = null;
			IsWaitingLure = true;

			RefreshSlots(false);
		}

		void IInventorySlotIOHandler.OnSlotDestroy(string slotIdentifier)
		{
			LureInstance = null;
			IsWaitingLure = true;

			RefreshSlots(false);
		}
	}
}
