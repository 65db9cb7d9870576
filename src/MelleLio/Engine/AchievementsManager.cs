/*
 * Checks each reported stat against the serialized achievement list and marks a reached
 * achievement in PlayerPrefs under "achievement_" plus its id, logging the unlock.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine
{
    // Unlocks an achievement when its session stat reaches the target; unlocks are kept in PlayerPrefs
    [HideMonoScript]
    public class AchievementsManager : MonoBehaviour
    {
        [System.Serializable]
        public class Achievement
        {
            public string achievementId;
            public string statId;
            public int targetValue;
        }

        [SerializeField, Title("Achievements")]
        private List<Achievement> achievements = new List<Achievement>();

        public void OnStatChanged(string statId, int value)
        {
            foreach (Achievement achievement in achievements)
            {
                string key = "achievement_" + achievement.achievementId;
                // The target counts as reached at equality: target 10 and value 10 unlocks. A key
                // already set to 1 is skipped, so each achievement unlocks and logs once, even
                // across sessions.
                if (achievement.statId != statId || value < achievement.targetValue || PlayerPrefs.GetInt(key) == 1)
                {
                    continue;
                }

                // Several achievements on the same stat can unlock in one call; the loop does not
                // stop at the first.
                PlayerPrefs.SetInt(key, 1);
                Debug.Log("Achievement unlocked: " + achievement.achievementId);
            }
        }
    }
}
