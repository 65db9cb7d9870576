/*
 * Lets the survivor look through binoculars to discover undiscovered map locations that are near
 * enough and not blocked from view. Update starts SurveyControlRoutine when the survey control is
 * pressed. The routine gathers its candidate locations once, fades into an eyes view, and then, on
 * each frame while the control lasts, tests the candidates against the camera viewport. When one
 * is in view, the core is paused for 5 seconds while Update calls SurveyUpdate to turn the view
 * toward it, and then the location is marked discovered. A non-null ViewCoroutine marks a running
 * survey, and it stays set until the routine's cleanup finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor.Mapping;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Equipables
{
	public class ItemBinoculars : ItemLogicBase
	{
		[TitleAttribute("Item Logic - Binoculars", null, TitleAlignments.Left)]
		[SerializeField]
		private float surveyRange = 50;
		[SerializeField]
		private LayerMask surveyObscuranceMask;
		[SerializeField]
		private float zoomFov = 30;
		[SerializeField]
		private UIView fadeInView;
		[SerializeField]
		private UIView eyesView;
		[SerializeField]
		private GameObject renderObject;

		[Header("Control Settings")]
		[SerializeField]
		private string controlSurvey;

		[Header("Animation Settings")]
		[SerializeField]
		private string surveyEnableAnimationProp;

		[Header("Camera Settings")]
		[SerializeField]
		private float dampCameraMaxSpeed = 1f;

		// Public Accessors

		public float SurveyRange => surveyRange;
		public LayerMask SurveyObscuranceMask => surveyObscuranceMask;
		public float ZoomFov => zoomFov;
		public UIView FadeInView => fadeInView;
		public UIView EyesView => eyesView;
		public GameObject RenderObject => renderObject;
		public string ControlSurvey => controlSurvey;
		public string SurveyEnableAnimationProp => surveyEnableAnimationProp;
		public float DampCameraMaxSpeed => dampCameraMaxSpeed;
		public SurvivorMappingLocation SurveyActiveLocation { get; set; }
		public SurvivorMapping SurvivorMappingInstance { get; set; }
		public bool ControlIsToggle { get; set; }

		[ShowInInspector, ReadOnly]
		public float SurveyRangeMultiplier { get; set; } = 1;

		// Protected & Private Accessors

		private Coroutine ViewCoroutine { get; set; }

		// Monobehavior Functions

		protected override void OnEnable()
		{
			base.OnEnable();
			Initialize();
		}

		// Update Functions

		protected override void Update()
		{
			base.Update();

			// Update returns on pause only when no survey is running. The routine pauses the core
			// itself while it focuses a location, and Update must keep going then so SurveyUpdate
			// can turn the view.
			if (SurvivorCoreInstance.Paused && ViewCoroutine == null)
				return;

			if (!SurvivorCoreInstance.MovementCharacterController.isGrounded)
				return;

			// Input is blocked when another handheld holds the override lock. Only an empty id or
			// this item's own "binocs" id lets it through.
			if (SurvivorEquipmentInstance.HandheldOverridedLockId != "binocs" && SurvivorEquipmentInstance.HandheldOverridedLockId != "")
				return;

			// A survey starts only on the press edge and only when no routine is active. While a
			// survey runs, the else branch turns the view only while a location is being focused.
			if (Control.ListenActionStart(controlSurvey) && ViewCoroutine == null)
			{
				ViewCoroutine = StartCoroutine(SurveyControlRoutine());
			}
			else if (ViewCoroutine != null && SurveyActiveLocation != null)
			{
				SurveyUpdate();
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			// Resolves the survivor components from the parent equipment. This runs from OnEnable,
			// and Update and the routine rely on these references.
			SurvivorEquipmentInstance = GetComponentInParent<MelleLio.Game.Survivor.Equipment.SurvivorEquipment>();
			SurvivorMappingInstance = SurvivorEquipmentInstance.GetComponent<SurvivorMapping>();
			SurvivorCoreInstance = SurvivorEquipmentInstance.GetComponent<MelleLio.Game.Survivor.SurvivorCore>();
			SurvivorAnimatorInstance = SurvivorEquipmentInstance.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>();
			SurvivorSkillsInstance = SurvivorEquipmentInstance.GetComponent<MelleLio.Game.Survivor.Skills.SurvivorSkills>();
		}

		// Survey Functions

		private IEnumerator SurveyControlRoutine()
		{
			// Candidates are fixed when the survey starts. A location that comes into range later
			// is not considered until the next survey.
			var surveyLocations = GetLocationsInRadius();
			SetRenderObject(true);
			SurvivorAnimatorInstance.SetBoolProperty(SurveyEnableAnimationProp, true);

			SurvivorEquipmentInstance.HandheldOverrideStart("binocs");
			GameEventMessage.SendEvent("UIGlobals_OnHideHud");

			FadeInView.Show();
			// Waits the fade view's whole show animation, so the model is hidden and the camera
			// switched while the fade covers the screen.
			yield return new WaitForSeconds(FadeInView.ShowBehavior.Animation.TotalDuration);

			SetRenderObject(false);
			// Clears bit 10 of the culling mask so the camera stops rendering layer 10 during the
			// survey. The mask is restored after the fade-out.
			SurvivorCoreInstance.CameraInstance.cullingMask &= ~(1 << 10);
			FadeInView.Hide();
			EyesView.Show();

			// Wait for control to continue normally or end survey by toggle
			while (ControlIsToggle ? !Control.ListenActionStart(controlSurvey) : Control.ListenAction(controlSurvey))
			{
				// The zoom offset is applied on every pass of the hold or toggle loop.
				// ResetWorldFov drops it at the end.
				SurvivorCoreFov.AddWorldFovOffset(-ZoomFov);
				foreach (var location in surveyLocations)
				{
					// CheckLocationInFrustum re-checks Undiscovered, so a candidate discovered
					// earlier in this survey is skipped.
					if (CheckLocationInFrustum(location))
					{
						SurveyActiveLocation = location;
						SurvivorCoreInstance.Pause(false);
						// During this fixed 5-second wait the control is not read, so releasing it
						// does not cancel a discovery in progress. SurveyActiveLocation stays set
						// so Update keeps aiming at it.
						yield return new WaitForSeconds(5);
						SurvivorMappingInstance.LocationDiscover(location);
						SurveyActiveLocation = null;
						SurvivorCoreInstance.UnPause();
					}
				}
				yield return new WaitForEndOfFrame();
			}

			// The exit mirrors the entry: fade in, wait the full animation, then restore the HUD,
			// animator flag, handheld lock, layer 10 and eyes view behind the fade.
			FadeInView.Show();
			yield return new WaitForSeconds(FadeInView.ShowBehavior.Animation.TotalDuration);

			GameEventMessage.SendEvent("UIGlobals_OnShowHud");
			SurvivorAnimatorInstance.SetBoolProperty(SurveyEnableAnimationProp, false);
			SurvivorEquipmentInstance.HandheldOverrideReset();
			SetRenderObject(true);
			SurvivorCoreInstance.CameraInstance.cullingMask |= (1 << 10);
			EyesView.Hide();
			FadeInView.Hide();

			SurvivorCoreFov.ResetWorldFov(true);

			// The model is shown for half a second and then hidden again. ViewCoroutine is cleared
			// last, so a new survey cannot start before cleanup ends.
			yield return new WaitForSeconds(0.5f);
			SetRenderObject(false);
			ViewCoroutine = null;
		}

		private void SurveyUpdate()
		{
			// Aims from the camera at the location origin. The player's yaw and the camera
			// container's pitch are turned separately.
			var targetRotation = Quaternion.LookRotation(SurveyActiveLocation.transform.position - SurvivorCoreInstance.CameraInstance.transform.position);

			SurvivorCoreFov.AddWorldFovOffset(-ZoomFov);

			float playerAngleDiff = Quaternion.Angle(SurvivorCoreInstance.transform.rotation, targetRotation);
			float cameraAngleDiff = Quaternion.Angle(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, targetRotation);

			// Each frame the step is DampCameraMaxSpeed times deltaTime times the remaining angle,
			// so the turn slows as it closes in. With speed 1 at 60 fps and 30° left, the step is
			// 0.5°.
			float playerTargetY = Quaternion.RotateTowards(SurvivorCoreInstance.transform.rotation, targetRotation,
				DampCameraMaxSpeed * Time.deltaTime * playerAngleDiff).eulerAngles.y;
			// Only the yaw is kept, so the body stays upright.
			SurvivorCoreInstance.transform.rotation = Quaternion.Euler(0, playerTargetY, 0);

			float cameraTargetX = Quaternion.RotateTowards(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, targetRotation,
				DampCameraMaxSpeed * Time.deltaTime * cameraAngleDiff).eulerAngles.x;
			// Only the pitch is kept on the container, so yaw stays with the body.
			SurvivorCoreInstance.CameraContainerInstance.transform.localRotation = Quaternion.Euler(cameraTargetX, 0, 0);
		}

		private void SetRenderObject(bool visible)
		{
			if (RenderObject == null)
				return;

			// GetComponentsInChildren without the include-inactive flag only reaches renderers on
			// active objects.
			foreach (var meshRenderer in RenderObject.GetComponentsInChildren<MeshRenderer>())
			{
				meshRenderer.enabled = visible;
			}
		}

		private List<SurvivorMappingLocation> GetLocationsInRadius()
		{
			List<SurvivorMappingLocation> output = new List<SurvivorMappingLocation>();
			foreach (var location in SurvivorMappingInstance.LocationInstances)
			{
				// Only locations that allow surveying and are still Undiscovered are candidates.
				if (!location.LocationSurveyAllowed || location.ActualLocationStatus != SurvivorMappingLocation.LocationState.Undiscovered)
					continue;

				float applyRangeMultiplier = 1;

				float applyRadiusExtra = 1;

				float radius = SurveyRange;
				float distance = Vector3.Distance(transform.position, location.transform.position);
				// With SurveyRange 50, a multiplier of 1 and a locationMappingExtraRadius of 10, a
				// location counts out to 60 units from this item.
				if (distance > radius * SurveyRangeMultiplier * applyRangeMultiplier * applyRadiusExtra + location.locationMappingExtraRadius)
					continue;

				var cameraLocation = SurvivorCoreInstance.CameraInstance.transform.position;
				// Aims one unit above the location origin.
				var direction = location.transform.position + Vector3.up * 1 - SurvivorCoreInstance.CameraInstance.transform.position;
				// The ray stops 5 units short of the measured distance, so obstacles in the last 5
				// units near the location do not block it. The location is kept only when nothing
				// on the obscurance mask is hit.
				if (!Physics.Raycast(cameraLocation, direction, distance - 5, SurveyObscuranceMask))
					output.Add(location);
			}

			return output;
		}

		private bool CheckLocationInFrustum(SurvivorMappingLocation location)
		{
			// Viewport x and y lie strictly between 0 and 1 for on-screen points, with screen
			// edges excluded. A z above 0 means the point is in front of the camera.
			var screenPos = SurvivorCoreInstance.CameraInstance.WorldToViewportPoint(location.transform.position);

			return location.ActualLocationStatus == SurvivorMappingLocation.LocationState.Undiscovered && (0 < screenPos.x && screenPos.x < 1) && (0 < screenPos.y && screenPos.y < 1) &&
					screenPos.z > 0;
		}
	}
}
