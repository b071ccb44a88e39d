/*
 * Passes whether the current battle is a player battle through CheckValue. It reads the battle
 * type from the node's BattleField and ignores the targets.
 */
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否PVP")]
	public class NPCondIsPvP : NPBaseCondition
	{
		protected override bool GetShowSelf
		{
			get
			{
				return false;
			}
		}

		public override bool IsArray
		{
			get
			{
				return true;
			}
		}

		public override async ETModel.ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, ETModel.LongArray targets)
		{
			bool isPvP = MapComponent.IsPlayerBattle(BattleField.BattleType);
			return CheckValue(isPvP);
		}
	}
}
