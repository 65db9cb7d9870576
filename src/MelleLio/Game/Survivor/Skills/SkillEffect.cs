/*
 * Pairs an effect id with a value, serialized inside whatever object holds it; GetValue returns
 * that value, which is 1 unless set in data.
 */
using System;
using UnityEngine;

namespace MelleLio.Game.Survivor.Skills
{
    [Serializable]
    public class SkillEffect
    {
        [SerializeField]
        private string effectId;
        [SerializeField]
        private float effectValue = 1f;

        public string EffectId => effectId;

        public float GetValue()
        {
            return effectValue;
        }
    }
}
