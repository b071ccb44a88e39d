/*
 * Creates and tracks the battle fields on the battle server, keyed by a generated battle id.
 * CreateBattle picks the field class from the battle type and sets this manager as its parent. It
 * binds a cooldown component to the field and its frame timer before calling the field's Awake.
 * RemoveBattleId is the matching teardown.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗服上进行中的战斗
    /// </summary>
    public class BattleMgr : Entity
    {
        /// <summary>
        /// The fields are owned here: RemoveBattleId disposes a field as it removes it.
        /// </summary>
        private readonly Dictionary<long, BaseBattleField> m_Battles = new Dictionary<long, BaseBattleField>();

        /// <summary>
        /// 前端校验用的战斗版本
        /// </summary>
        public static long FVersion => CommonConfig.BattleVersion;

        public int Count => this.m_Battles.Count;

        /// <summary>
        /// 按战斗类型创建战场（深渊、竞技场有专用战场，其余为玩家战场）
        /// </summary>
        public BaseBattleField CreateBattle(BattleType battleType, object config = null)
        {
            BaseBattleField battle;
            switch (battleType)
            {
                case BattleType.Abyss:
                    battle = new AbyssBattleField();
                    break;
#pragma warning disable CS0618
                // Arena is marked obsolete, so the CS0618 warning is silenced around its case, but
                // it still gets its own field class.
                case BattleType.Arena:
                    battle = new ArenaBattleField();
                    break;
#pragma warning restore CS0618
                default:
                    battle = new PlayerBattleField();
                    break;
            }
            battle.Parent = this;
            battle.BattleId = IdGenerater.GenerateId();
            // The cooldown component is set up fully before battle.Awake runs.
            BattleCoolDownComponent coolDown = battle.AddComponent<BattleCoolDownComponent>();
            coolDown.SetBattle(battle);
            coolDown.Awake(battle.FrameTimer);
            battle.Awake(battleType, config);
            // The field is registered only after Awake, so an exception in Awake leaves it out of
            // the table.
            this.m_Battles[battle.BattleId] = battle;
            return battle;
        }

        public void RemoveBattleId(long battleId)
        {
            // Unknown ids are ignored; only a field that was actually removed is disposed.
            if (this.m_Battles.Remove(battleId, out BaseBattleField battle))
            {
                battle.Dispose();
            }
        }
    }
}
