/*
 * Serializable inspector data that pairs a modifier kind with an optional door reference and a 0–1
 * weight. Odin's ShowIf attributes call the predicate methods below to decide what is drawn: the
 * door field appears only for the Openable kind, and the weight only while IsValid holds.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    [Serializable]
    public class EnviTempVolumeModifier
    {
        public enum ModifierType { Openable, Buildable }

        [SerializeField]
        private ModifierType modifierKind;
        [SerializeField, ShowIf(nameof(IsOpenable))]
        private Game.Mechanics.Doors.Door openableTarget;
        [SerializeField, ShowIf(nameof(IsValid)), Range(0.0f, 1.0f)]
        private float weightImpact = 0.1f;

        public ModifierType ModifierKind => modifierKind;
        public Game.Mechanics.Doors.Door OpenableTarget => openableTarget;
        public float WeightPenalty => weightImpact;

        internal bool IsOpenable()
        {
            return modifierKind == ModifierType.Openable;
        }
        internal bool IsBuildable()
        {
            return ModifierKind == ModifierType.Buildable;
        }
        /// <summary>
        /// Returns true only for the Openable kind with a door assigned. A Buildable modifier
        /// always yields false, so its weight field stays hidden in the inspector.
        /// </summary>
        internal bool IsValid()
        {
            if (ModifierKind == ModifierType.Openable && OpenableTarget != null)
            {
                return true;
            }

            return false;
        }
    }
}
