/*
 * Smooths a camera's field of view towards a target plus a per-frame offset and writes the world
 * value to the attached Camera. There are two channels, world and first person, each damped with
 * its own velocity and clamped to one shared min-max range. SetWorldFov changes only the base
 * value, and ResetWorldFov copies the base into the target. Offsets are zeroed at the end of every
 * Update, so a caller must reapply an offset each frame for it to last.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FOVController : MonoBehaviour
{
    [Title("FOV Settings", null, TitleAlignments.Left, true, true)]
    [MinMaxSlider(30f, 130f, ShowFields = true)]
    [SerializeField]
    Vector2 fovOffsetClamps = new Vector2(30, 130);
    [SerializeField]
    int baseWorldFov = 60;

    [Title("Damping settings", null, TitleAlignments.Left, true, true)]
    [SerializeField]
    float dampSmoothTime = 0.25f;
    [SerializeField]
    float dampMaxSpeed = 5f;

    public Vector2 FovClamps
    {
        get
        {
            return fovOffsetClamps;
        }
    }

    public int BaseWorldFov
    {
        get
        {
            return baseWorldFov;
        }
        set
        {
            baseWorldFov = value;
        }
    }
    public float ActualWorldFov { get; private set; }
    public float TargetWorldFov { get; private set; }
    public float OffsetWorldFov { get; private set; }

    public float ActualFirstPersonFov { get; private set; }
    public float TargetFirstPersonFov { get; private set; }
    public float OffsetFirstPersonFov { get; private set; }

    public float DampSmoothTime
    {
        get
        {
            return dampSmoothTime;
        }
    }
    public float DampMaxSpeed
    {
        get
        {
            return dampMaxSpeed;
        }
    }

    private Camera TargetCamera { get; set; }
    /// <summary>
    /// SmoothDamp keeps its velocity in these fields between frames, one per channel so the two
    /// dampings don't disturb each other.
    /// </summary>
    float fpVelocity;
    float wpVelocicy;

    /// <summary>
    /// Clamps to 50–90 and rounds, so 72.6 gives 73 and 120 gives 90; the target moves only after a
    /// later ResetWorldFov.
    /// </summary>
    public void SetWorldFov(float fov)
    {
        fov = Mathf.Clamp(fov, 50, 90);
        BaseWorldFov = Mathf.RoundToInt(fov);
    }
    /// <summary>
    /// With instant the actual value snaps to the base and skips damping; otherwise Update eases
    /// towards it.
    /// </summary>
    public void ResetWorldFov(bool instant = false)
    {
        TargetWorldFov = BaseWorldFov;
        if (instant)
        {
            ActualWorldFov = BaseWorldFov;
        }
    }
    /// <summary>
    /// Overwrites instead of adding, so the last call before Update wins.
    /// </summary>
    public void AddWorldFovOffset(float offsetFov)
    {
        OffsetWorldFov = offsetFov;
    }

    private void OnEnable()
    {
        TargetCamera = GetComponent<Camera>();
        // The snap makes the camera start at the base FOV instead of damping up from zero.
        ResetWorldFov(true);
    }

    void Update()
    {
        // Each channel eases towards target plus offset, and its rate of change is limited to
        // DampMaxSpeed per second.
        ActualFirstPersonFov = Mathf.SmoothDamp(ActualFirstPersonFov, TargetFirstPersonFov + OffsetFirstPersonFov, ref fpVelocity, DampSmoothTime, DampMaxSpeed, Time.deltaTime);
        ActualWorldFov = Mathf.SmoothDamp(ActualWorldFov, TargetWorldFov + OffsetWorldFov, ref wpVelocicy, DampSmoothTime, DampMaxSpeed, Time.deltaTime);

        // Clamping after damping keeps the values in range even when target plus offset falls
        // outside it.
        ActualFirstPersonFov = Mathf.Clamp(ActualFirstPersonFov, FovClamps.x, FovClamps.y);
        ActualWorldFov = Mathf.Clamp(ActualWorldFov, FovClamps.x, FovClamps.y);

        OffsetFirstPersonFov = 0f;
        OffsetWorldFov = 0f;

        // Only the world channel drives the camera; the first-person values are exposed through
        // properties.
        TargetCamera.fieldOfView = ActualWorldFov;
    }
}
