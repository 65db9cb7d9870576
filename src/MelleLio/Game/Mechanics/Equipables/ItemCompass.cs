/*
 * Shows a compass whose needle turns with the survivor's heading, adding damping and random
 * jitter. Update decides each frame whether the compass is visible, from hold or toggle input and
 * from blocking conditions, and sets the visual and UI changes only when that visibility changes.
 * Two coroutines started in Initialize run while EquipmentItemInstance is non-null. One re-rolls
 * the jitter offset every 0.2 s, and the other periodically raises jitter to its maximum for 0.7
 * s. Each environment minute, the baseline jitter level is set from the current aurora intensity.
 */
using System;
using System.Collections;
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MelleLio.Game.Mechanics.Equipables
{
	public class ItemCompass : ItemLogicBase, IEnvironmentTimeListener
	{
		[TitleAttribute("Item Logic - Compass", null, TitleAlignments.Left)]
		[SerializeField]
		private Axe rotationAxe;
		[SerializeField, Required]
		private GameObject renderObject;
		[SerializeField, Required]
		private GameObject needle;
		[SerializeField, Required]
		private GameObject survivor;
		[SerializeField]
		private float northPoleDirection = 0;

		[Header("Control Settings")]
		[SerializeField]
		private string controlCompass;

		[Header("Animation Settings")]
		[SerializeField]
		private string compassEnableAnimationProp;

		[Header("Damping")]
		[SerializeField]
		private float dampSpeed = 0;
		[SerializeField]
		private float dampSmooth = 0;
		[SerializeField]
		private float dampVelocity = 0;
		[SerializeField]
		private float dampDeadzone = 0;

		[Header("Jitter")]
		[SerializeField]
		private float jitter = 50;
		[SerializeField]
		private float maxJitter = 200;
		[Range(0, 1), SerializeField]
		private float maxJitterEnabled = 0;

		// Public Accessors

		public Axe RotationAxe => rotationAxe;
		public GameObject Needle => needle;
		public GameObject Survivor => survivor;
		public float NorthPoleDirection => northPoleDirection;
		public string CompassEnableAnimationProp => compassEnableAnimationProp;
		public string ControlCompass => controlCompass;
		public float DampSpeed => dampSpeed;
		public float DampSmooth => dampSmooth;
		protected float DampVelocity => dampVelocity;
		public float DampDeadzone => dampDeadzone;
		public float Jitter => jitter;
		public float MaxJitter => maxJitter;

		public float MaxJitterEnabled
		{
			get => maxJitterEnabled;
			private set { maxJitterEnabled = value; }
		}

		public float CurrentAngle { get; set; }
		public float CurrentJitterEnabled { get; set; }
		public float CurrentJitterValue { get; set; }

		public bool IsVisible { get; private set; }
		public bool ControlIsToggle { get; set; }
		public bool ControlToggled { get; set; }

		public enum Axe
		{
			x,
			y,
			z
		}

		// Monobehavior Functions

		protected override void OnEnable()
		{
			base.OnEnable();

			EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);

			Initialize();
		}

		// Update Functions

		protected override void Update()
		{
			base.Update();

			bool shouldStart;
			// In toggle mode a press edge flips ControlToggled. In hold mode visibility simply
			// follows the held control.
			if (ControlIsToggle)
			{
				if (Control.ListenActionStart(ControlCompass))
				{
					ControlToggled = !ControlToggled;
				}

				shouldStart = ControlToggled;
			}
			else
			{
				shouldStart = Control.ListenAction(ControlCompass);
			}

			// Pausing or leaving the ground hides the compass but keeps ControlToggled, so a
			// toggled compass reappears afterwards. A conflicting handheld lock also clears the
			// toggle.
			if (SurvivorCoreInstance.Paused)
				shouldStart = false;

			if (!SurvivorCoreInstance.MovementCharacterController.isGrounded)
				shouldStart = false;

			if (SurvivorEquipmentInstance.HandheldOverridedLockId != "compass" && SurvivorEquipmentInstance.HandheldOverridedLockId != "")
			{
				shouldStart = false;
				ControlToggled = false;
			}

			// The handheld lock, crosshair events, tutorial request and object activation run only
			// on a change of visibility, not every frame.
			if (shouldStart != IsVisible)
			{
				if (shouldStart)
				{
					SurvivorEquipmentInstance.HandheldOverrideStart("compass");
				}
				else
				{
					SurvivorEquipmentInstance.HandheldOverrideReset();
				}
				
				if (shouldStart)
					GameEventMessage.SendEvent("UIGlobals_OnHideCrosshair");
				else
					GameEventMessage.SendEvent("UIGlobals_OnShowCrosshair");

				if (shouldStart)
					TutorialWindow.RequestTutorial("tut_map");

				renderObject.SetActive(shouldStart);
				needle.SetActive(shouldStart);
			}

			IsVisible = shouldStart;

			// The animator flag is written every frame so it stays in step with IsVisible.
			SurvivorAnimatorInstance.SetBoolProperty(CompassEnableAnimationProp, IsVisible);

			if (IsVisible)
				CompassUpdate();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (EnvironmentCore.Instance)
				EnvironmentCore.Instance.DeregisterTimeListener(this);
		}

		public override void Initialize()
		{
			base.Initialize();

			renderObject.SetActive(false);
			needle.SetActive(false);
			StartCoroutine(CompassControlRoutine());
			StartCoroutine(CompassJitterRoutine());
		}

		private IEnumerator CompassControlRoutine()
		{
			while (EquipmentItemInstance != null)
			{
				// Interpolates between Jitter and MaxJitter by CurrentJitterEnabled. With 50, 200
				// and 0.5, the range is ±125 and the offset is drawn uniformly from it.
				float jitterInterpolated = Mathf.Lerp(Jitter, MaxJitter, CurrentJitterEnabled);
				CurrentJitterValue = Random.Range(-jitterInterpolated, jitterInterpolated);

				yield return new WaitForSeconds(0.2f);
			}
		}

		private IEnumerator CompassJitterRoutine()
		{
			while (EquipmentItemInstance != null)
			{
				// The integer Random.Range excludes its maximum, so this waits 1 or 2 seconds.
				yield return new WaitForSeconds(Random.Range(1, 3));
				CurrentJitterEnabled = 1;
				yield return new WaitForSeconds(0.7f);
				// Drops back to the aurora-driven baseline rather than to zero.
				CurrentJitterEnabled = MaxJitterEnabled;
			}
		}

		private void CompassUpdate()
		{
			// The target is the north direction minus the survivor's yaw minus 180, plus jitter.
			// With north 0, yaw 90 and no jitter the target is −270, which SmoothDampAngle treats
			// as 90.
			float temp = (NorthPoleDirection - Survivor.transform.localRotation.eulerAngles.y - 180) + CurrentJitterValue;
			// dampVelocity is passed by ref and carries the damping velocity between frames.
			// DampSmooth is the smooth time and DampSpeed the maximum speed.
			CurrentAngle = Mathf.SmoothDampAngle(CurrentAngle, temp, ref dampVelocity, DampSmooth, DampSpeed, Time.deltaTime);
			// Only the chosen axis is overwritten. The other two keep their current euler values.
			Needle.transform.localRotation = Quaternion.Euler(RotationAxe == Axe.x ? CurrentAngle : Needle.transform.localRotation.eulerAngles.x,
				RotationAxe == Axe.y ? CurrentAngle : Needle.transform.localRotation.eulerAngles.y,
				RotationAxe == Axe.z ? CurrentAngle : Needle.transform.localRotation.eulerAngles.z);
		}

		public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
		{
			EnviroSky enviSkyInstance = EnviroSky.instance;
			// Evaluates the aurora curve at solar time, scales it by the sky's aurora intensity
			// and clamps the result to 0–1, giving the jitter baseline.
			float auroraIntensity = enviSkyInstance.auroraSettings.auroraIntensity.Evaluate(enviSkyInstance.GameTime.solarTime) * enviSkyInstance.auroraIntensity;
			MaxJitterEnabled = Mathf.Clamp01(auroraIntensity);
		}

		public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
		{
		}

		public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
		{
		}
	}
}
