/*
 * Shows a wrist watch while its control is held, or while it is toggled on in toggle mode, as long
 * as the survivor is grounded, unpaused and not locked into another handheld. Update turns this
 * into a visible flag, then on a change claims or releases the "watch" handheld override, swaps
 * the crosshair and shows or hides the render object after a short delay. While the watch is
 * visible, WatchUpdate cycles the faces and fills in the stat bars, the time and two temperature
 * readouts. Separately, a beep plays at most once a minute while the watch is hidden, if hunger,
 * thirst or warmth is below 0.17.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using TMPro;

using Doozy.Engine;

using Sirenix.OdinInspector;

using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;

namespace MelleLio.Game.Mechanics.Equipables
{
    public class ItemWatch : ItemLogicBase
    {
        [TitleAttribute("Item Logic - Watch")]
        [SerializeField, Required]
        private string watchEnableAnimationProp;

        public string WatchEnableAnimationProp { get { return watchEnableAnimationProp; } }

        [SerializeField]
        private string controlWatchLook;

        public string ControlWatch { get { return controlWatchLook; } }

        [SerializeField]
        private string controlWatchNext;

        public string ControlWatchNext { get { return controlWatchNext; } }

        [SerializeField]
        private string controlWatchPrev;

        public string ControlWatchPrev { get { return controlWatchPrev; } }

        [HeaderAttribute("Component Settings")]
        [SerializeField, Required]
        private GameObject renderObject;

        public GameObject RenderObject { get { return renderObject; } }

        public bool IsVisible { get; private set; } = false;

        [Space]
        [SerializeField]
        private List<GameObject> watchFaces;

        public List<GameObject> WatchFaces { get { return watchFaces; } }

        public int CurrentWatchFace { get; private set; } = 0;

        /// <summary>
        /// The face shown on the next reopen. It falls back to 0 once the watch has been hidden for
        /// more than 2 s.
        /// </summary>
        public int LastWatchFace { get; private set; } = 0;

        /// <summary>
        /// Counts up only while the watch is hidden, and every face switch resets it.
        /// </summary>
        public float TimeSinceLastFace { get; private set; } = 0.0f;

        [Space]
        [SerializeField, Required]
        private TextMeshPro textMeshHours;

        public TextMeshPro TextMeshHours { get { return textMeshHours; } }

        [SerializeField, Required]
        private TextMeshPro textMeshTemperature;

        public TextMeshPro TextMeshTemperature { get { return textMeshTemperature; } }

        [SerializeField, Required]
        private TextMeshPro textMeshFeelslike;

        public TextMeshPro TextMeshFeelslike { get { return textMeshFeelslike; } }

        [Space]
        [SerializeField]
        private TextMeshPro hungerBar;

        public TextMeshPro HungerBar { get { return hungerBar; } }

        [SerializeField]
        private TextMeshPro thirstBar;

        public TextMeshPro ThirstBar { get { return thirstBar; } }

        [SerializeField]
        private TextMeshPro warmthBar;

        public TextMeshPro WarmthBar { get { return warmthBar; } }

        public AudioSource beepingAudio;

        public float TimeSinceLastBeeping { get; private set; } = 0.0f;

        /// <summary>
        /// Selects toggle mode, where a press flips ControlToggled, over hold mode, where the watch
        /// is visible only while the action is reported.
        /// </summary>
        public bool ControlIsToggle { get; set; } = false;

        public bool ControlToggled { get; set; } = false;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Every enable hides the render object and returns to face 0.
            Initialize();
        }

        protected override void Update()
        {
            base.Update();

            // Control update
            bool isActive = false;
            if (ControlIsToggle)
            {
                if (Control.ListenActionStart(ControlWatch))
                {
                    // Flips only on the frame the press starts, so holding the button does not
                    // toggle it over and over.
                    ControlToggled = !ControlToggled;
                }
                isActive = ControlToggled;
            }
            else
            {
                isActive = Control.ListenAction(ControlWatch);
            }

            // Force disable watch usage to certain states
            if (SurvivorCoreInstance.Paused) isActive = false;
            if (!SurvivorCoreInstance.MovementCharacterController.isGrounded) isActive = false;
            // A different non-empty handheld lock hides the watch and also clears the toggle, so
            // the watch stays off after that lock ends instead of coming back.
            if (SurvivorEquipmentInstance.HandheldOverridedLockId != "watch" && SurvivorEquipmentInstance.HandheldOverridedLockId != "") { isActive = false; ControlToggled = false; }

            if (!isActive)
            {
                TimeSinceLastFace += Time.deltaTime;
                // For example, closing and reopening within 2 s returns to the last face, while
                // more than 2 s hidden reopens on face 0.
                if (TimeSinceLastFace > 2.0f)
                {
                    LastWatchFace = 0;
                }
            }

            // The side effects below run only on the frame the state changes.
            if (isActive != IsVisible)
            {
                if (isActive)
                {
                    SurvivorEquipmentInstance.HandheldOverrideStart("watch");
                }
                else
                {
                    SurvivorEquipmentInstance.HandheldOverrideReset();
                }

                if (isActive)
                {
                    GameEventMessage.SendEvent("UIGlobals_OnHideCrosshair");
                }
                else
                {
                    GameEventMessage.SendEvent("UIGlobals_OnShowCrosshair");
                }

                // Started before IsVisible is updated below. After its wait, the coroutine
                // compares against IsVisible, which by then holds this frame's value or a later
                // one.
                StartCoroutine(ToggleVisibility(isActive));
                // WatchSwitchFace also resets TimeSinceLastFace.
                if (isActive) { WatchSwitchFace(LastWatchFace); }
            }

            IsVisible = isActive;

            // Play beeping on critical stats
            if (TimeSinceLastBeeping > 60.0f && !IsVisible)
            {
                // The timer resets only when a check runs while the watch is hidden. If the watch
                // is up at the 60 s mark, the check waits until it is put away.
                TimeSinceLastBeeping = 0.0f;
                // Any one of the three stats under 0.17 is enough to beep.
                if (SurvivorCore.InstanceHealthModule.StatGetValue("hunger") < 0.17f || 
                    SurvivorCore.InstanceHealthModule.StatGetValue("thirst") < 0.17f || 
                    SurvivorCore.InstanceHealthModule.StatGetValue("warmth") < 0.17f)
                {
                    beepingAudio.Play();
                }
            }

            TimeSinceLastBeeping += Time.deltaTime;

            // Set every frame, not only on a change, so the animator always matches IsVisible.
            SurvivorAnimatorInstance.SetBoolProperty(WatchEnableAnimationProp, IsVisible);
            if (IsVisible)
            {
                 WatchUpdate();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override void Initialize()
        {
            base.Initialize();
            RenderObject.SetActive(false);
            WatchSwitchFace(0);
        }

        private void WatchUpdate()
        {
            // Change watch face if it is activated
            if (Control.ListenActionStart(ControlWatchNext))
            {
                // WatchSwitchFace wraps indices that fall out of range.
                WatchSwitchFace(CurrentWatchFace + 1);
            }
            else if (Control.ListenActionStart(ControlWatchPrev))
            {
                WatchSwitchFace(CurrentWatchFace - 1);
            }

            // Change stat value text
            if (HungerBar)
            {
                HungerBar.text = GetProgressString(SurvivorCore.InstanceHealthModule.StatGetValue("hunger"));
            }

            if (ThirstBar)
            {
                ThirstBar.text = GetProgressString(SurvivorCore.InstanceHealthModule.StatGetValue("thirst"));
            }

            if (WarmthBar)
            {
                WarmthBar.text = GetProgressString(SurvivorCore.InstanceHealthModule.StatGetValue("warmth"));
            }

            // Change hours text
            if (textMeshHours)
            {
                // Both parts are padded to two digits, so 7 and 5 give 07:05.
                TextMeshHours.text = EnvironmentCore.Instance.CurrentHour.ToString("00") + ":" + EnvironmentCore.Instance.CurrentMinute.ToString("00");
            }

            // Change temperature text
            float currentTemp = EnvironmentCore.Instance.GetComponent<EnvironmentModuleTemperature>().Evaluate(transform.position, true, false, 1.0f);
            // The two readings differ only in the third Evaluate argument, and the second one
            // feeds the feels-like text.
            float feelTemp = EnvironmentCore.Instance.GetComponent<EnvironmentModuleTemperature>().Evaluate(transform.position, true, true, 1.0f);

            if (textMeshTemperature)
            {
                // The "#0.0" format keeps one decimal and at least one integer digit, so 21.36
                // shows as 21.4*C.
                TextMeshTemperature.text = currentTemp.ToString("#0.0") + "*C";
            }

            if (TextMeshFeelslike)
            {
                TextMeshFeelslike.text = feelTemp.ToString("#0.0") + "*C";
            }
        }

        private void WatchSwitchFace(int faceNum)
        {
            // An empty face list leaves the current index unchanged.
            if (WatchFaces.Count == 0) return;

            // Wraps at both ends. With 3 faces, -1 becomes 2 and 3 becomes 0, and any value past
            // the end also becomes 0.
            if (faceNum < 0) faceNum = WatchFaces.Count - 1;
            else if (faceNum >= WatchFaces.Count) faceNum = 0;

            CurrentWatchFace = faceNum;
            LastWatchFace = CurrentWatchFace;
            TimeSinceLastFace = 0.0f;

            // Exactly one face object stays active.
            for (int i = 0; i < WatchFaces.Count; i++)
            {
                WatchFaces[i].SetActive(i == CurrentWatchFace);
            }
        }

        private string GetProgressString(float percent)
        {
            string baseStr = "|||||||||||||";
            int baseStrLen = baseStr.Length;

            // percent scales the bar length, so 0 gives an empty string and 1 gives the full bar.
            // The rounded length must lie between 0 and the bar length, or Substring throws.
            int fillLength = Mathf.RoundToInt(percent * baseStrLen);
            return baseStr.Substring(0, fillLength);
        }

        private IEnumerator ToggleVisibility(bool visibility)
        {
            // Showing waits 0.01 s and hiding waits 0.5 s. If visibility changed again during the
            // wait, this run exits and leaves the object to the newer coroutine.
            yield return new WaitForSeconds(visibility ? 0.01f : 0.5f);
            if (visibility != IsVisible) yield break;

            RenderObject.SetActive(visibility);
        }
    }
}
