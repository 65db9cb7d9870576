/*
 * Runs a door that the survivor toggles by interacting with it, and that can be locked behind one
 * or two equipment items. Initialize flips the door between Open and Close. Open is refused while
 * locked unless every required item is held; in that case it unlocks the door, consumes the first
 * item and opens. Open and Close only set OpenStatus and fire the matching UnityEvent, so any
 * visible motion is left to listeners or to subclasses that read OpenStatus. The lock state is
 * saved per transform id and restored on load, and a flag stops OnEnable from overwriting a
 * restored lock with the default.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.Events;

using Sirenix.OdinInspector;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;

using MelleLio.Audio;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Settings;
using Rewired;

namespace MelleLio.Game.Mechanics.Doors
{
    [HideMonoScript]
    public class Door : InteractionLogic, ISaveable
    {
        [TitleAttribute("Door Settings")]
        [SerializeField]
        private bool oneTime = false;

        [TitleAttribute("Animation Settings")]
        [SerializeField]
        private bool characterAnimation = false;

        [SerializeField, ShowIf("characterAnimation")]
        private string characterAnimationId = string.Empty;

        [TitleAttribute("Door settings")]
        [SerializeField]
        private GameObject targetMesh;

        public GameObject TargetMesh { get { return targetMesh; } set { targetMesh = value; } }

        [SerializeField]
        private bool openStatus;

        public bool OpenStatus { get { return openStatus; } set { openStatus = value; } }

        [SerializeField]
        private bool defaultLocked = false;

        /// <summary>
        /// True while a key check gates Open. It is set from defaultLocked on the first enable or
        /// from the save, and only a successful unlock clears it.
        /// </summary>
        public bool LockedStatus { get; private set; } = false;

        /// <summary>
        /// Guards the one-time copy of defaultLocked in OnEnable, so a lock state already restored
        /// by OnGameLoaded is not replaced.
        /// </summary>
        private bool lockInitialized = false;

        [SerializeField]
        private UnityEvent onOpenEvent;

        [SerializeField]
        private UnityEvent onCloseEvent;

        [SerializeField, ShowIf("defaultLocked"), Indent]
        private EquipmentItem requiredKeyItem;

        [SerializeField, ShowIf("defaultLocked"), Indent]
        private EquipmentItem requiredKeySecondaryItem;

        [SerializeField, ShowIf("defaultLocked"), Indent]
        private List<DialogueClip> lockedDialogues;

        [SerializeField, ShowIf("defaultLocked"), Indent]
        private AudioClip lockedAudio;

        [SerializeField, Indent]
        private AudioClip unlockedAudio = null;

        [SerializeField]
        private string lockedQuestTrigger;

        [SerializeField]
        private string unlockedQuestTrigger;

        [TitleAttribute("Door Damping settings")]
        [SerializeField]
        private float dampSpeed = 100.0f;

        public float DoorDampSpeed { get { return dampSpeed; } }

        [SerializeField]
        private float dampSmooth = 0.2f;

        public float DoorDampSmooth { get { return dampSmooth; } }

        /// <summary>
        /// Protected so subclasses can pass it by ref to Vector3.SmoothDamp, which carries the
        /// damping velocity from one frame to the next.
        /// </summary>
        [SerializeField]
        protected Vector3 dampVelocity;

        public Vector3 DoorDampVelocity { get { return dampVelocity; } }

        [SerializeField]
        private float dampDeadzone = 0.0f;

        public float DoorDampDeadzone { get { return dampDeadzone; } set { dampDeadzone = value; } }

        protected void OnEnable()
        {
            if (!lockInitialized) { LockedStatus = defaultLocked; lockInitialized = true; }
            // Fires the open or close event on every enable so listeners match OpenStatus, since
            // they get no other first signal.
            if (OpenStatus) { onOpenEvent.Invoke(); }
            else { onCloseEvent.Invoke(); }
        }

        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            // The parentLogic argument is ignored, and null is always passed to the base.
            base.Initialize(survivorCoreInstance, null);
            // A closed door tries to open, which fails while locked without the keys, and an open
            // door closes.
            if (!OpenStatus)
            {
                Open();
            }
            else
            {
                Close();
            }

            // Runs after either branch, including a refused locked open, so the interaction always
            // ends here. With oneTime set, the entity stops being interactable after this first
            // use.
            InteractionEntity.InteractOver();
            InteractionEntity.IsInteractable = !oneTime;
        }

        public virtual void Open()
        {
            if (LockedStatus)
            {
                // Collects up to two keys and skips null slots, so a locked door with no keys
                // assigned unlocks on the first try. After the check passes, only requiredItems[0]
                // is consumed, and the secondary key stays in the equipment.
                List<EquipmentItem> requiredItems = new List<EquipmentItem>();
                if (requiredKeyItem != null) { requiredItems.Add(requiredKeyItem); }
                if (requiredKeySecondaryItem != null) { requiredItems.Add(requiredKeySecondaryItem); }

                // Check if player has required items
                foreach (EquipmentItem item in requiredItems)
                {
                    // Every collected item must be held. The first missing one plays the locked
                    // feedback and returns before OpenStatus changes.
                    if (!SurvivorEquipmentInstance.ContainsItem(item))
                    {
                        // Play locked door dialogues and audio
                        PlayLockedDoorActions();
                        return;
                    }
                }

                // Play unlocked door actions
                PlayUnlockedDoorActions();

                // Remove consumable item
                if (requiredItems.Count > 0) { SurvivorEquipmentInstance.UseNotifyHud(SurvivorEquipmentInstance.FindItem(requiredItems[0])); }
            }

            // Reached both by unlocked doors and by locked doors whose keys were all held.
            OpenStatus = true;

            if (characterAnimation && characterAnimationId != string.Empty)
            {
                SurvivorAnimatorInstance.PlayAnimation(characterAnimationId);
            }

            onOpenEvent.Invoke();
        }

        public virtual void Close()
        {
            OpenStatus = false;
            onCloseEvent.Invoke();
        }

        /// <summary>
        /// Feedback for a refused open. Random.Range over ints excludes the upper bound, so any
        /// dialogue index from 0 to Count-1 can be picked. The locked clip plays at the door's
        /// position, scaled by the environment mixer volume, and the locked quest trigger is
        /// reported on each refused attempt.
        /// </summary>
        private void PlayLockedDoorActions()
        {
            // Play dialogue
            if (lockedDialogues.Count > 0) { PlayInteractableDialogue(lockedDialogues[Random.Range(0, lockedDialogues.Count)]); }

            // Audio
            if (lockedAudio != null) { AudioSource.PlayClipAtPoint(lockedAudio, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment)); }

            // Track for quest
            QuestManager.Instance.OnObjectiveCustomTriggerTracked(lockedQuestTrigger);
        }

        private void PlayUnlockedDoorActions()
        {
            // Clearing the lock makes the unlock permanent. Later Open calls skip the key check,
            // and only a loaded save can set the lock again.
            LockedStatus = false;

            // Audio
            if (unlockedAudio != null) { AudioSource.PlayClipAtPoint(unlockedAudio, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment)); }

            QuestManager.Instance.OnObjectiveCustomTriggerTracked(unlockedQuestTrigger);
        }

        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            // The key joins a fixed prefix with the transform id and must match the one built in
            // OnGameSaving for the entry to be found.
            SaveContainer door = SaveManager.Instance.ReadContainer("door_" + TransformSaveUtils.GetIdOfTransform(transform));
            // With no saved entry, the lock state from OnEnable and defaultLocked stays in place.
            if (door == null) return;

            LockedStatus = door.GetEntry<bool>("locked");
            // Marks the lock as set, so a later OnEnable does not reset it to defaultLocked.
            lockInitialized = true;

            // Set init state
            if (OpenStatus) { onOpenEvent.Invoke(); }
            else { onCloseEvent.Invoke(); }
        }

        public override void OnGameSaving()
        {
            base.OnGameSaving();

            SaveContainer door = new SaveContainer("door_" + TransformSaveUtils.GetIdOfTransform(transform));
            // Only the lock state is written. OpenStatus is not part of this container.
            door.SetEntry("locked", LockedStatus);
            SaveManager.Instance.UpdateSave(door);
        }
    }
}
