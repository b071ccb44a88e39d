/*
 * Declares OnlyArray, and its batch step returns success at once without touching the release or
 * its targets.
 */
using ETModel;

namespace ETHotfix
{
	public class ShakeCameraImpact : AImpactEffect
	{
		public override bool OnlyArray => true;
		
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
