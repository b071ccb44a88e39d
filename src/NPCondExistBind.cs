/*
 * Checks whether the target has a bound unit in the battle field. A dead bound unit counts only
 * when IsDead is set, and the found/not-found result goes through CheckValue.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("存在绑定单位")]
	public class NPCondExistBind : NPBaseCondition
	{
		[CustomLabel("指定技能ID")]
		public int			SkillId;

		[CustomLabel("是否包括死亡")]
		public bool			IsDead;

		protected override void OnInit()
		{
			// Takes the self-target flag from IsSelf when the node initialises.
			IsSelfTarget = IsSelf;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			bool find = false;
			if (target?.BattleData != null)
			{
				long bindId = 0;
				// A positive SkillId looks up a skill-specific binding, e.g. SkillId 1203 reads
				// "SkillBindId1203"; otherwise the general "BindId" entry is used.
				if (SkillId > 0)
				{
					bindId = target.BattleData.QueryLong("SkillBindId" + SkillId.ToString());
				}
				else
				{
					bindId = target.BattleData.QueryLong("BindId");
				}
				// A zero or negative id means no binding, so find stays false.
				if (bindId > 0)
				{
					var bindTarget = battleField.GetUnit(bindId);
					if (bindTarget != null)
					{
						if (IsDead || !bindTarget.IsDie)
						{
							find = true;
						}
					}
				}
			}

			return CheckValue(find);
		}
	}
}
