/*
 * Serializable settings that tie one equipment item to an animation name and duration, an audio
 * clip with a start delay, a stamina amount and a struggle-dialogue flag.
 */
using MelleLio.Game.Survivor.Equipment;
using System;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    using Survivor;

    [Serializable]
    public class FireStarter
    {
        public EquipmentItem targetItem;
        public string targetAnimation;
        public float targetAnimationDuration = 3f;
        public AudioClip targetAudio;
        public float targetAudioDelay = 0;
        public float staminaUsed = 0;
        public bool useStruggleDialogue = false;
    }

}
