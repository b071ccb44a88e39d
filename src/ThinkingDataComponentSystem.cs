/*
 * Connects ThinkingDataComponent's awake and load lifecycle events, with each one handing the
 * component to TA.Awake or TA.Load.
 */
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class ThinkingDataAwakeSystem : AwakeSystem<ThinkingDataComponent>
	{
		public override void Awake(ThinkingDataComponent self)
		{
			TA.Awake(self);
		}
	}

	[ObjectSystem]
	public class ThinkingDataLoadSystem : LoadSystem<ThinkingDataComponent>
	{
		public override void Load(ThinkingDataComponent self)
		{
			TA.Load(self);
		}
	}
}
