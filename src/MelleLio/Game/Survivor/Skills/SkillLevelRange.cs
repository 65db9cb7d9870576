/*
 * Serializable data for one span of skill levels: its starting level, the points needed to level
 * up and its effects. MinValue(1) is enforced only in the Odin Inspector, so code still reads
 * whatever value was serialized.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Skills
{
    [Serializable]
    public class SkillLevelRange
    {
        [SerializeField, MinValue(1)]
        private int skillStartingLevel = 1;
        [SerializeField, MinValue(1)]
        private int skillPointsToLevelUp = 1;
        [SerializeField]
        private List<SkillEffect> skillLevelEffects = new List<SkillEffect>();

        public int SkillStartingLevel => skillStartingLevel;
        public int SkillPointsToLevelUp => skillPointsToLevelUp;
        public List<SkillEffect> SkillLevelEffects => skillLevelEffects;
    }
}
