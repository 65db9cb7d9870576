/*
 * Marks a transform as an IK goal for AnimatorIk, with an inspector weight from 0 to 1 for that
 * goal.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Animation
{
    public class AnimatorIkTarget : MonoBehaviour
    {
        public float IkWeight { get { return ikWeight; } }

        [Range(0f, 1f), SerializeField]
        private float ikWeight = 1f;
    }
}
