/*
 * A node that switches the "in skill" state of a skill release on or off. The state is marked by
 * the InSkill flag on the main release's data, found through MainIID. It changes only when the
 * flag differs from IsSet, so repeated nodes do not toggle twice. When it changes, the skill
 * component is told, and switching off also clears the release's attack time.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/设置处于技能状态")]
    public class NPSetInSkill : NPImpactData
    {
        [CustomLabel("是否设置（技能状态无法攻击，移动）")]
        public bool IsSet;

        /// <summary>
        /// Always true, so DoArray is the entry point here.
        /// </summary>
        public override bool IsArray
        {
            get
            {
                return true;
            }
        }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            SkillRelease skillRelease = battleField.SkillRelease;
            DData releaseData = skillRelease.Get(releaseID);

            SkillData skillData = releaseData.Query<SkillData>(ImpactKey.SkillData);
            long mainIID = releaseData.QueryLong(ImpactKey.MainIID);
            DData mainData = skillRelease.Get(mainIID);

            // Without main release data there is no flag to check, and the node succeeds without
            // changing anything.
            if (mainData == null)
            {
                return true;
            }
            bool inSkill = mainData.QueryBoolean(ImpactKey.InSkill);
            if (IsSet)
            {
                // The component and the flag are set together so they stay in step. Setting true
                // while the flag is already true does nothing.
                if (inSkill == false)
                {
                    skillData.SkillComponent?.SetInSkill(true);
                    mainData.SetBoolean(ImpactKey.InSkill, true);
                }
            }
            else
            {
                if (inSkill)
                {
                    skillData.SkillComponent?.SetInSkill(false);
                    // Only the off path clears the attack time for this release id.
                    skillData.ClearAtkTime(releaseID);
                    mainData.SetBoolean(ImpactKey.InSkill, false);
                }
            }
            return true;
        }
    }
}
