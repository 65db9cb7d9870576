/*
 * Moves a survivor along a ladder or climbable wall between two points and drains stamina while
 * climbing. Initialize captures the survivor, chooses a start near the closer end, disables its
 * CharacterController and starts a stats coroutine. Update runs in phases: smooth-damp onto the
 * ladder line, climb from vertical input, then leave at the top exit point or at the bottom.
 * ClimbProgress (0 at BottomPoint, 1 at TopPoint) and the enabled flag are shared by Update and
 * the coroutine. Deinitialize restores the controller, camera and rotation and stops the coroutine
 * by clearing enabled.
 */
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Utils;
using MelleLio.Game.Survivor.Equipment;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
	/// <summary>
	/// Represents logic for ladders and climbable walls.
	/// </summary>
	[HideMonoScript]
	public class ClimbableCore : InteractionLogic
	{
		#region Variables
		[Title("Climbing Settings")]
		[SerializeField]
		private float climbingSpeed = 1.5f;
		[SerializeField]
		private string climbingDirectionProperty = "Climbable_Direction";
		[SerializeField]
		[Required]
		private Transform bottomPoint = null;
		[SerializeField]
		[Required]
		private Transform topPoint = null;
		[SerializeField]
		[Required]
		private Transform exitPoint = null;

		[Title("Climbing Camera Settings")]
		[SerializeField]
		private CameraBobLerp cameraBob = new CameraBobLerp();
		[SerializeField]
		private float cameraBobStepSpeed = 2.5f;

		[Title("Climbing Animation Settings")]
		[SerializeField]
		private int climbingAnimationClass = 0;

		[Title("Climbing Enter/Leave Damping Settings")]
		[SerializeField]
		private float dampTime = 0.4f;
		[SerializeField]
		private float dampMaxSpeed = 3.0f;
		[SerializeField]
		private float dampRotationMaxSpeed = 2.0f;
		[SerializeField]
		private float dampEndThreshold = 0.01f;

		[SerializeField]
		[Required]
		[Space]
		private Stat statEncumbrance = null;
		[SerializeField]
		[Required]
		private Stat statStamina = null;
		[Title("Climbing Stat Settings")]
		[SerializeField]
		private float statUpdateInterval = 0.5f;
		[SerializeField]
		private float statUpdateMinimumProgress = 0.2f;

		[Title("Climbing Falling Settings")]
		[SerializeField]
		private bool fallingAllowed = false;
		[SerializeField]
		[ShowIf("fallingAllowed", true)]
		private float fallingEncumbranceTreshold = 0.0f;
		[SerializeField]
		[ShowIf("fallingAllowed", true)]
		private float fallingStaminaTreshold = 0.0f;
		[SerializeField]
		private float fallingMinimumProgress = 0.2f;

		[SerializeField]
		[Range(0.0f, 2.0f)]
		private float climbingItemsSpeedMultiplier = 1.0f;
		[SerializeField]
		[Range(0.0f, 2.0f)]
		private float climbingItemsFallingMultiplier = 0.25f;
		[SerializeField]
		[Range(0.0f, 2.0f)]
		private float climbingItemsStaminaMultiplier = 0.25f;
		[Title("Climbing Items Settings")]
		[SerializeField]
		private List<EquipmentItem> climbingItems = null;

		/// <summary>
		/// Shared by SmoothDamp in both the aligning phase and the top-exit phase, so velocity left
		/// from aligning carries into the exit move.
		/// </summary>
		private Vector3 dampingVelocity = new Vector3();
		#endregion

		#region Properties
		public float ClimbingSpeed => climbingSpeed;
		public int ClimbingAnimationClass => climbingAnimationClass;

		public Transform BottomPoint => bottomPoint;
		public Transform TopPoint => topPoint;
		public Transform ExitPoint => exitPoint;

		public CameraBobLerp CameraBob => cameraBob;
		public float CameraBobStepSpeed => cameraBobStepSpeed;

		public float DampTime => dampTime;
		public float DampMaxSpeed => dampMaxSpeed;
		public float DampRotationMaxSpeed => dampRotationMaxSpeed;
		public float DampEndThreshold => dampEndThreshold;

		public SurvivorHealth CurrentSurvivorHealth { get; protected set; } = null;

		public float ClimbProgress { get; protected set; } = 0.0f;
		public bool OnLadder { get; protected set; } = false;

		public float BobProgress { get; set; } = 0.0f;

		public bool HasClimbingEquipment { get; set; } = false;

		public Vector3 DampingVelocity { get { return dampingVelocity; } protected set { dampingVelocity = value; } }
		#endregion

		#region Logic
		private void Update()
		{
			if (OnLadder)
			{
				// Exact comparisons work because Mathf.Clamp01 in the climbing branch snaps
				// progress to exactly 0 or 1 at the ends.
				if (ClimbProgress == 1.0f)
				{
					// exiting: at top
					SurvivorAnimatorInstance.SetBoolProperty("Climbable_Enable", false);
					// Keeps easing toward ExitPoint each frame and ends the interaction only once
					// closer than DampEndThreshold.
					SurvivorCoreInstance.transform.position = Vector3.SmoothDamp(
						SurvivorCoreInstance.transform.position,
						ExitPoint.position,
						ref dampingVelocity,
						DampTime,
						DampMaxSpeed,
						Time.deltaTime);
					if (Vector3.Distance(SurvivorCoreInstance.transform.position, ExitPoint.position) < DampEndThreshold)
					{
						InteractionEntity.InteractOver();
					}
				}
				else if (ClimbProgress == 0.0f)
				{
					// exiting: at bottom
					SurvivorAnimatorInstance.SetBoolProperty("Climbable_Enable", false);
					InteractionEntity.InteractOver();
				}
				else
				{
					// progressing
					var climbAxis = Control.ListenAxis("movement_y");
					Debug.Log(climbAxis);

					SurvivorAnimatorInstance.SetBoolProperty("Climbable_Enable", true);
					SurvivorAnimatorInstance.SetFloatProperty(climbingDirectionProperty, climbAxis, false);

					float climbingItemsMultiplier = HasClimbingEquipment ? climbingItemsSpeedMultiplier : 1.0f;
					// Dividing by the ladder length makes ClimbingSpeed a world-space speed: speed
					// 1.5 on a 3-unit ladder with full input and no items gives 0.5 progress per
					// second.
					float progressDelta = climbAxis * ClimbingSpeed * climbingItemsMultiplier * Time.deltaTime / Vector3.Distance(BottomPoint.position, TopPoint.position);
					ClimbProgress = Mathf.Clamp01(ClimbProgress + progressDelta);

					// BobProgress wraps within 0..1; each wrap starts one bob cycle, reversed when
					// climbing down, and Offset lifts the position by the current bob.
					BobProgress += climbAxis * CameraBobStepSpeed * Time.deltaTime;
					if (BobProgress < 0.0f)
					{
						BobProgress = 1.0f;
						StartCoroutine(CameraBob.DoBobCycleReverse());
					}
					else if (BobProgress > 1.0f)
					{
						BobProgress = 0.0f;
						StartCoroutine(CameraBob.DoBobCycle());
					}

					// Position is set directly from progress rather than moved, which relies on
					// the CharacterController being disabled in Initialize.
					SurvivorCoreInstance.transform.position = Vector3.Lerp(BottomPoint.position, TopPoint.position, ClimbProgress) + Vector3.up * CameraBob.Offset();
				}
			}
			else
			{
				// aligning to ladder
				SurvivorAnimatorInstance.SetBoolProperty("Climbable_Enable", false);

				var targetPosition = Vector3.Lerp(BottomPoint.position, TopPoint.position, ClimbProgress);

				SurvivorCoreInstance.transform.position = Vector3.SmoothDamp(
					SurvivorCoreInstance.transform.position,
					targetPosition,
					ref dampingVelocity,
					DampTime,
					DampMaxSpeed,
					Time.deltaTime);

				float rotationAngle = Quaternion.Angle(SurvivorCoreInstance.transform.rotation, BottomPoint.rotation);
				float cameraAngle = Quaternion.Angle(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, Quaternion.identity);

				// The step is scaled by the remaining angle, so rotation slows as it nears
				// BottomPoint's rotation; the camera container is eased to identity the same way.
				SurvivorCoreInstance.transform.rotation = Quaternion.RotateTowards(
					SurvivorCoreInstance.transform.rotation,
					BottomPoint.rotation,
					DampRotationMaxSpeed * Time.deltaTime * rotationAngle);

				SurvivorCoreInstance.CameraContainerInstance.transform.localRotation = Quaternion.RotateTowards(
					SurvivorCoreInstance.CameraContainerInstance.transform.localRotation,
					Quaternion.identity,
					DampRotationMaxSpeed * Time.deltaTime * cameraAngle);

				// Only position is checked; rotation may still be converging when climbing begins.
				if (Vector3.Distance(SurvivorCoreInstance.transform.position, targetPosition) < DampEndThreshold)
				{
					OnLadder = true;
				}
			}
		}

		/// <summary>
		/// Draws the ladder line and end markers in magenta, a marker 1.8 units above the top, and
		/// the exit point in green.
		/// </summary>
		private void OnDrawGizmos()
		{
			Gizmos.color = new Color(1.0f, 0.0f, 1.0f, 0.7f);

			Gizmos.DrawLine(BottomPoint.position, TopPoint.position);
			Gizmos.DrawLine(TopPoint.position, TopPoint.position + Vector3.up * 1.8f);
			Gizmos.DrawSphere(BottomPoint.position, 0.2f);
			Gizmos.DrawSphere(TopPoint.position, 0.2f);
			Gizmos.DrawSphere(TopPoint.position + Vector3.up * 1.8f, 0.2f);

			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.7f);
			Gizmos.DrawSphere(ExitPoint.position, 0.2f);
		}
		#endregion

		#region Implementation
		public override void Initialize(SurvivorCore survivor, InteractionLogic parentLogic = null)
		{
			base.Initialize(survivor, null);
			float dBottom = Vector3.Distance(survivor.transform.position, TopPoint.transform.position);
			float dTop = Vector3.Distance(survivor.transform.position, BottomPoint.transform.position);

			// The first distance is to TopPoint, so a positive difference means the survivor is
			// nearer BottomPoint and starts at the bottom.
			if (dBottom - dTop > 0.0f)
			{
				// Starting at 0.01 or 0.99 rather than 0 or 1 keeps Update from treating the start
				// as an exit.
				ClimbProgress = 0.01f;
			}
			else
			{
				ClimbProgress = 0.99f;
			}
			enabled = true;
			OnLadder = false;

			CurrentSurvivorHealth = survivor.GetComponent<SurvivorHealth>();

			// Disabled so Update's direct transform writes move the survivor; Deinitialize
			// re-enables it.
			SurvivorCoreInstance.GetComponent<CharacterController>().enabled = false;
			SurvivorCoreInstance.CameraInstance.transform.localRotation = Quaternion.identity;

			SurvivorAnimatorInstance.SetFloatProperty("Climbable_Type", ClimbingAnimationClass, false);
			Control.HideCursor();
			SurvivorEquipmentInstance.HandheldOverrideStart("climbing");

			HasClimbingEquipment = false;
			// Any equipped slot whose item references one of climbingItems sets the flag; the
			// search stops at the first match.
			foreach (var item in climbingItems)
			{
				if(SurvivorEquipmentInstance.EquipmentSlots.Find(
					x => x.ItemInstance != null && x.ItemInstance.Reference == item) != null)
				{
					HasClimbingEquipment = true;
					break;
				}
			}

			// The coroutine reads enabled, so it must start after enabled is set true above.
			StartCoroutine(StatsCoroutineTask());
		}

		public override void Deinitialize()
		{
			// The survivor core is switched off while the controller is re-enabled and camera and
			// body rotation are reset to BottomPoint's facing, then switched back on.
			SurvivorCoreInstance.enabled = false;
			SurvivorCoreInstance.GetComponent<CharacterController>().enabled = true;
			enabled = false;

			SurvivorCoreInstance.CameraInstance.transform.localRotation = Quaternion.identity;
			SurvivorCoreInstance.CameraContainerInstance.transform.localRotation = Quaternion.identity;
			SurvivorCoreInstance.transform.rotation = BottomPoint.transform.rotation;

			SurvivorCoreInstance.enabled = true;

			SurvivorAnimatorInstance.SetIntegerProperty("Climbable_Type", -1);
			Control.ShowCursor();
			SurvivorEquipmentInstance.HandheldOverrideReset();
			base.Deinitialize();
		}

		private float GetEncumbranceValue()
		{
			return CurrentSurvivorHealth.StatGetValue(statEncumbrance.Id);
		}

		private float GetStaminaValue()
		{
			return CurrentSurvivorHealth.StatGetValue(statStamina.Id);
		}

		/// <summary>
		/// Ticks every statUpdateInterval while the component is enabled, applying stamina cost and
		/// a chance to fall.
		/// </summary>
		private IEnumerator StatsCoroutineTask()
		{
			float lastProgress = ClimbProgress;
			while(enabled)
			{
				yield return new WaitForSeconds(statUpdateInterval);
				// Re-checked after the wait so a tick pending when Deinitialize runs does nothing.
				if (!enabled) yield break;

				if(ClimbProgress > statUpdateMinimumProgress)
				{
					float climbingItemsMultiplier = HasClimbingEquipment ? climbingItemsStaminaMultiplier : 1.0f;
					// lastProgress is the progress when the coroutine started; at or below it the
					// multiplier halves, doubling the amount. With interval 0.5 and no items: 2
					// above start, 4 at or below.
					climbingItemsMultiplier *= ClimbProgress <= lastProgress ? 0.5f : 1.0f;
					CurrentSurvivorHealth.TriggerHealthAction(SurvivorCoreInstance.ClimbingHealthAction, 1.0f / statUpdateInterval / climbingItemsMultiplier, false);
				}
				
				if(fallingAllowed && ClimbProgress > fallingMinimumProgress)
				{
					float climbingItemsMultiplier = HasClimbingEquipment ? climbingItemsFallingMultiplier : 1.0f;
					// Example: encumbrance threshold 10 and encumbrance 20 give 0.5; stamina
					// threshold 50 and stamina 40 give 0.2; without items the fall chance per tick
					// is 0.7.
					var statEncumbranceSample = 1.0f - fallingEncumbranceTreshold / GetEncumbranceValue();
					var statStaminaSample = 1.0f - GetStaminaValue() / fallingStaminaTreshold;

					var fall = Mathf.Clamp01((statEncumbranceSample + statStaminaSample) * climbingItemsMultiplier);
					if(Random.Range(0.0f, 1.0f) < fall)
					{
						InteractionEntity.InteractOver();
					}
				}
			}
		}
		#endregion
	}
}
