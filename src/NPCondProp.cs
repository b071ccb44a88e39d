/*
 * Passes at random: a draw from the battle's random source is compared with Prop.
 * Presentation-only checks use the display generator, so they don't consume values from the fight
 * generator.
 */
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("概率")]
	public class NPCondProp : NPBaseCondition
	{
		[CustomLabel("概率")]
		public float			Prop;

		[CustomLabel("是否表现使用")]
		public bool				IsDisplay;

		protected override bool GetShowSelf
		{
			get
			{
				return false;
			}
		}

		protected override bool GetShowOpt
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
			var random = IsDisplay ? BattleField.BattleInfo.DisplayRandom : BattleField.BattleInfo.FightRandom;
			// The node returns true only when the drawn value is strictly below Prop.
			return random.Next(Fix64.hundred, 10000) < (Fix64)Prop;
		}
	}
}
