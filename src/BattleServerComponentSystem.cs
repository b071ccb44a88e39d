/*
 * Registers object systems that forward BattleServerComponent's awake and per-frame update events
 * to the component's own Awake and Update methods, keeping its logic inside the component.
 */
using ETModel;
using System.IO.Compression;

namespace ETHotfix
{
    [ObjectSystem]
    public class BattleServerAwakeSystem : AwakeSystem<BattleServerComponent>
    {
        public override void Awake(BattleServerComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// 每帧更新组件
    /// </summary>
    [ObjectSystem]
    public class BattleServerUpdateSystem : UpdateSystem<BattleServerComponent>
    {
        public override void Update(BattleServerComponent self)
        {
            self.Update();
        }
    }
}
