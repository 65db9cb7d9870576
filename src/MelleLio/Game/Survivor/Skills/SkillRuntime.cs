/*
 * Tracks one skill's runtime level, starting at 1, and the points earned toward the next level,
 * measured against the level range that applies to that level.
 */
namespace MelleLio.Game.Survivor.Skills
{
    public class SkillRuntime{
		public Skill SkillData{get; private set;}
		public int ActualSkillLevel{get; private set;}
		public int ActualSkillLevelPoints{get; private set;}

		public SkillRuntime(Skill reference){
			this.SkillData = reference;
			this.ActualSkillLevelPoints = 0;
			this.ActualSkillLevel = 1;
		}

		public void AddSkillPoint(int value){
			SkillLevelRange range = GetCurrentSkillRange();
			// Overflow past the threshold: with threshold 10, 7 points held and 5 added, this
			// gives 2, which the recursive call adds against the next level's range.
			int extraPoints = value - (range.SkillPointsToLevelUp - ActualSkillLevelPoints);
			this.ActualSkillLevelPoints += value;
			if (ActualSkillLevelPoints >= range.SkillPointsToLevelUp){
				ActualSkillLevel += 1;
				ActualSkillLevelPoints = 0;
			}
			if (extraPoints > 0){
				AddSkillPoint(extraPoints);
			}
		}

		public void AddLevel(int value){
			ActualSkillLevel += value;
		}

		public SkillLevelRange GetCurrentSkillRange(){
			SkillLevelRange skill = null;
			// Scans from the end and returns the last range whose start is at or below the current
			// level, or null if there is none.
			for(int i = SkillData.SkillLevelsList.Count-1; i >= 0; i--){
				if (ActualSkillLevel >= SkillData.SkillLevelsList[i].SkillStartingLevel){
					skill = SkillData.SkillLevelsList[i];
					break;
				}
			}
			return skill;
		}
	}
}
