/*
 * Ends the caster's in-skill state early. When the main release (MainIID) is still flagged
 * InSkill, it clears the skill component's flag, clears the attack time for this release and
 * resets InSkill on the main release. A missing main release counts as not in skill.
 */
using ETModel;

namespace ETHotfix
{
	public class UnlockSkillImpact : AImpactEffect
	{
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");

			long mainIID = releaseData.QueryLong("MainIID");
			bool toRelease = battleField.SkillRelease.Get(mainIID)?.QueryBoolean("InSkill") ?? false;
			if (toRelease)
			{
				skillData.SkillComponent?.SetInSkill(false);
				skillData.ClearAtkTime(releaseID);
				battleField.SkillRelease.Get(mainIID).SetBoolean("InSkill", false);
			}
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
