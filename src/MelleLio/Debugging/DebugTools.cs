/*
 * Debug commands that change the survivor's inventory, stats, afflictions, skills, sanity and
 * movement, plus world time, weather, map locations, journal text and UI visibility, by passing
 * each request on to game components. OnEnable finds the SurvivorEquipment, SurvivorHealth and
 * EnvironmentCore in the scene and caches them in properties, so the commands that use those
 * properties need OnEnable to have run and the components to exist. Item, blueprint and map
 * commands go through CreateAndAddItem and RemoveItem on the equipment. Skill and teleport
 * commands use SurvivorCore's static accessors instead. Teleporting runs a coroutine that pauses
 * the survivor and pins its position for about three seconds.
 */
using MelleLio.Engine.Environment;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Skills;
using MelleLio.Game.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Debugging
{
    public class DebugTools : MonoBehaviour 
    {
        /// <summary>
        /// Canvases that ToggleUI enables or disables together.
        /// </summary>
        public List<Canvas> masterCanvas;

        /// <summary>
        /// Items that MappingUnlockMaps adds or removes as one set.
        /// </summary>
        public List<EquipmentItem> maps;
        /// <summary>
        /// Items that BlueprintsUnlockAll adds or removes as one set.
        /// </summary>
        public List<EquipmentItem> blueprints;

        public SurvivorEquipment SurvivorEquipmentInstance { get; set; }
        public SurvivorHealth SurvivorHealthInstance { get; set; }
        public EnvironmentCore EnviCoreInstance { get; set; }

        /// <summary>
        /// The lookups run again each time the component is enabled. If a component is missing from
        /// the scene, FindObjectOfType returns null and the commands that use it will fail.
        /// </summary>
        public void OnEnable()
        {
            SurvivorEquipmentInstance = FindObjectOfType<SurvivorEquipment>();
            SurvivorHealthInstance = FindObjectOfType<SurvivorHealth>();
            EnviCoreInstance = FindObjectOfType<EnvironmentCore>();
        }

        public void AddItem(string id)
        {
            // Matches Id exactly and is case-sensitive, unlike SkillAddVal, which lowercases both
            // sides.
            EquipmentItem grabitem = SurvivorEquipmentInstance.ItemDatabase.Items.Find(x => x.Id == id);

            // The returned entry is used at once: clothing is equipped into the slot named by its
            // Reference's EquipmentSlotId.
            var count = SurvivorEquipmentInstance.CreateAndAddItem(grabitem, false, false);
            if(grabitem.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing) )
            {
                SurvivorEquipmentInstance.Equip(count, count.Reference.EquipmentSlotId);
            }
        }
        /// <summary>
        /// Adds one item per pass, so every copy gets the clothing auto-equip check. A count of
        /// zero or less adds nothing.
        /// </summary>
        public void AddItem(string id, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddItem(id);
            }
        }
        public void PassTime(int hours)
        {
            // Hours are passed as minutes, so PassTime(2) sends 120.
            EnviCoreInstance.AdvanceTime(0, hours * 60, true);
        }

        public void SkillAddVal(string id, int value)
        {
            // Both ids are lowercased, so "Fishing" and "fishing" find the same skill.
            var CachedSkill = SurvivorCore.InstanceSkillModule.ReferenceSkillSet.Find(x => x.SkillId.ToLower() == id.ToLower());
            SurvivorCore.InstanceSkillModule.AddPoints(CachedSkill, value);
        }

        public void AfflictionEnable(string id)
        {
            SurvivorHealthInstance.AfflictionEnable(id);
        }
        public void AfflictionDisable(string id)
        {
            SurvivorHealthInstance.AfflictionDisable(id);

        }

        public void AfflictionAddRisk(string id, float value)
        {
            SurvivorHealthInstance.AfflictionAddRisk(id, value, false);
        }

        public void StatSetVal(string id, float value)
        {
            SurvivorHealthInstance.StatSetValue(id, value);
        }
        public void StatFreeze(string id)
        {
            // An unknown id is ignored. Otherwise this only sets the stat's DebugFrozen flag.
            var res = (SurvivorHealthInstance.RuntimeStats.Find(x => x.Data.Id == id));
            if (res == null) return;
            res.DebugFrozen = true;
        }
        public void StatUnfreeze(string id)
        {
            var res = (SurvivorHealthInstance.RuntimeStats.Find(x => x.Data.Id == id));
            if (res == null) return;
            res.DebugFrozen = false;
        }
        public void SanitySetVal(float value)
        {
            SurvivorHealthInstance.SanityLevel = value;
        }
        /// <summary>
        /// true pauses SurvivorHealth and false unpauses it.
        /// </summary>
        public void ToggleGodMode(bool value)
        {
            if (value)
            {
                SurvivorHealthInstance.Pause();
            }
            else
            {
                SurvivorHealthInstance.UnPause();
            }
        }

        public void ToggleUI(bool value)
        {
            masterCanvas.ForEach(x => x.enabled = value);
        }
        /// <summary>
        /// true means weather runs: false pauses the weather module on the EnvironmentCore object.
        /// </summary>
        public void ToggleWeather(bool value)
        {
            if (!value)
            {
                EnviCoreInstance.GetComponent<EnvironmentModuleWeather>().Pause();
            }
            else
            {
                EnviCoreInstance.GetComponent<EnvironmentModuleWeather>().Unpause();
            }
        }
        /// <summary>
        /// Same sense as ToggleWeather: false pauses the environment core and true resumes it.
        /// </summary>
        public void ToggleTime(bool value)
        {
            if (!value)
            {
                EnviCoreInstance.Pause();
            }
            else
            {
                EnviCoreInstance.Unpause();
            }
        }
        /// <summary>
        /// One switch turns both fall-damage immunity and super speed on or off. The speed value is
        /// set to 30 even when disabling.
        /// </summary>
        public void ToggleSuperSpeed(bool value)
        {
            SurvivorHealthInstance.SurvivorCoreInstance.DbgDisableFallDamage = value;
            SurvivorHealthInstance.SurvivorCoreInstance.DbgSuperSpeed = value;
            SurvivorHealthInstance.SurvivorCoreInstance.DbgSuperSpeedValue = 30;
        }
        /// <summary>
        /// Opposite sense to ToggleTime: true pauses sanity.
        /// </summary>
        public void ToggleSanity(bool value)
        {
            SurvivorHealthInstance.SanityPaused = value;
        }

        /// <summary>
        /// true adds every blueprint with the same flags AddItem uses; false removes each one
        /// again.
        /// </summary>
        public void BlueprintsUnlockAll(bool value)
        {
            if (value)
            {
                blueprints.ForEach(x => {
                    SurvivorEquipmentInstance.CreateAndAddItem(x, false, false);
                });
            }
            else
            {
                blueprints.ForEach(x => {
                    SurvivorEquipmentInstance.RemoveItem(x);
                });
            }

        }
        public void MappingUnlockMaps(bool value)
        {
            if (value)
            {
                maps.ForEach(x => {
                    SurvivorEquipmentInstance.CreateAndAddItem(x, false, false);
                });
            }
            else
            {
                maps.ForEach(x => {
                    SurvivorEquipmentInstance.RemoveItem(x);
                });
            }
        }

        /// <summary>
        /// true discovers and then reveals each location in the scene. false copies LocationStatus
        /// back into ActualLocationStatus.
        /// </summary>
        public void MappingReveal(bool value)
        {
            foreach (var item in FindObjectsOfType<SurvivorMappingLocation>())
            {
                if (value)
                {
                    item.Discover();
                    item.Reveal();
                }
                else
                {
                    item.ActualLocationStatus = item.LocationStatus;
                }
            }
        }
        public void MappingTeleport(string id)
        {
            // Looks for an exact LocationId match among all locations in the scene. If none
            // matches, the player is not moved.
            List<SurvivorMappingLocation> l = new List<SurvivorMappingLocation>(FindObjectsOfType<SurvivorMappingLocation>());
            SurvivorMappingLocation cached = l.Find(x => x.LocationId == id);

            if (cached == null) return;

            StartCoroutine(TPWaitEnd(cached.transform.position));
        }

        public void JournalRevealText(bool value)
        {
            UIJournal.journalDebug = value;
        }
        /// <summary>
        /// Pauses the survivor and then, after each frame ends, sets its position again until
        /// deltaTime adds up to 3 seconds (about 180 frames at 60 fps). This stops other movement
        /// from pulling it away before it unpauses.
        /// </summary>
        IEnumerator TPWaitEnd(Vector3 position)
        {
            float time = 0;
            SurvivorCore.Instance.Pause(false);
            while (time < 3)
            {
                time += Time.deltaTime;
                SurvivorCore.Instance.transform.position = position;
                yield return new WaitForEndOfFrame();
            }
            SurvivorCore.Instance.UnPause();
        }
    }
}
