/*
 * Keeps a SkillRuntime for each referenced Skill and answers level and effect-value queries by
 * matching SkillId. While the survivor has any listed disabling affliction active, queries fall
 * back to base values: level 1 and the first level range's effects. Levels persist through the
 * save system under the "survivorSkills" container, keyed by skill id.
 */
using System.Collections.Generic;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor.Health;
using MelleLio.UI.HUD;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Skills
{
	[HideMonoScript]
	[RequireComponent(typeof(SurvivorCore))]
	public class SurvivorSkills : MonoBehaviour, ISaveable{

		[SerializeField, InlineEditor]
		List<Skill> referenceSkillSet = new List<Skill>();
		public List<Skill> ReferenceSkillSet{ get{ return referenceSkillSet; } }
		List<SkillRuntime> ActualSkillCollection{get; set;}
		[SerializeField]
		List<Affliction> skillDisablingAfflictions;
		public List<Affliction> SkillDisablingAfflictions{ get{ return skillDisablingAfflictions; } }

		void OnEnable(){
			// Rebuilt on every enable, so any progress not restored by OnGameLoaded resets to
			// level 1 with zero points.
			this.ActualSkillCollection = new List<SkillRuntime>();
			this.ReferenceSkillSet.ForEach(x => {
				ActualSkillCollection.Add(new SkillRuntime(x));
			});
		}

		public int GetLevel(Skill skillReference){
			SkillRuntime skillRuntime = ActualSkillCollection.Find(x => x.SkillData.SkillId == skillReference.SkillId);
			if (PausedByAfflictions()){
				return 1;
			}
			return skillRuntime.ActualSkillLevel;
		}

		public float GetValue(Skill skillReference, string effectId){
			SkillRuntime skillRuntime = ActualSkillCollection.Find(x => x.SkillData.SkillId == skillReference.SkillId);
			// Uses the effect from the range that matches the current level; a missing runtime or
			// range leaves it null.
			SkillEffect skillEffect = (skillRuntime != null && skillRuntime.GetCurrentSkillRange() != null) ? skillRuntime.GetCurrentSkillRange().SkillLevelEffects.Find(x => x.EffectId == effectId) : null;
			if (skillRuntime != null && PausedByAfflictions()){
				// While paused, the first range's effect replaces the level-based one.
				skillEffect = skillRuntime.SkillData.SkillLevelsList[0].SkillLevelEffects.Find(x => x.EffectId == effectId);
			}
			if (skillEffect != null){
				return skillEffect.GetValue();
			} else {
				Debug.LogWarning("Skill efect returned 1 for invalid skill reference or effect id - " + skillReference + " " + effectId);
				// An unknown skill, a missing range or an unmatched effect id all return 1.
				return 1;
			}
		}

		public void AddPoints(Skill skillReference, int value){
			SkillRuntime skillRuntime = ActualSkillCollection.Find(x => x.SkillData.SkillId == skillReference.SkillId);
			if (skillRuntime == null){
				Debug.LogError("Trying to add skillpoint to invalid skill - " + skillReference);
				return;
			}
			skillRuntime.AddSkillPoint(value);
			// This getter yields the localized name text, not the locale id.
			string skillName = skillReference.SkillNameLocaleId;
			UIHUDNotificationQueue.Instance.AddNotification(skillName + " +" + value, "", null);
		}

		bool PausedByAfflictions(){
			SurvivorHealth health = GetComponent<SurvivorHealth>();
			var runtimes = health.EnabledAfflictions();
			foreach(Affliction affliction in SkillDisablingAfflictions){
				if (runtimes.Find(x => x.Data == affliction) != null){
					return true;
				}
			}
			return false;
		}

		#region ISaveable implementation

        void ISaveable.OnGameLoaded()
        {
			SaveContainer reader = SaveManager.Instance.ReadContainer("survivorSkills");
			if (reader == null){return;}
			for(int i = 0; i < ActualSkillCollection.Count; i++ ){
				SkillRuntime x = ActualSkillCollection[i];
				// Only raises levels: a saved 4 with current 1 adds 3, while a saved 2 with
				// current 3 adds 0.
				x.AddLevel(Mathf.Max(0, reader.GetEntry<int>(x.SkillData.SkillId) - x.ActualSkillLevel));
			}
		}

        void ISaveable.OnGameSaving()
        {
			SaveContainer souvenirContainer = new SaveContainer("survivorSkills");
			foreach(SkillRuntime set in ActualSkillCollection ){
				// Only the level is stored; points toward the next level are not saved.
				souvenirContainer.SetEntry(set.SkillData.SkillId, set.ActualSkillLevel);
			}
			SaveManager.Instance.UpdateSave(souvenirContainer);
		}

		#endregion
	
	}
}
