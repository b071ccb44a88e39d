/*
 * Holds per-battle runtime state: the field, two random streams, a log and a free-form store.
 * FightRandom is created from the seed and DisplayRandom from seed + 1. RunBattleServer steps the
 * frame timer and the field in a loop until InBattle ends. It calls Finish(false) once the clock
 * reaches BattleTime seconds.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一场战斗的运行信息：战斗随机数（由种子决定结果）、表现随机数、日志，以及在服务器上逐帧跑完战斗
    /// </summary>
    public class BattleInfo
    {
        public BaseBattleField BattleField { get; }

        public long Seed { get; }

        public RandomX FightRandom { get; }

        public RandomX DisplayRandom { get; }

        public Action EndAction;

        public int Level;

        public DData Other { get; } = new DData();

        public List<string> Logs { get; } = new List<string>();

        public BattleInfo(BaseBattleField battleField, long seed)
        {
            this.BattleField = battleField;
            this.Seed = seed;
            this.FightRandom = RandomX.Get(seed);
            this.DisplayRandom = RandomX.Get(seed + 1);
        }

        /// <summary>
        /// 一方存活的单位数
        /// </summary>
        public int GetAllNum(bool isPlayer)
        {
            BattleCamp camp = isPlayer ? BattleCamp.Player : BattleCamp.Enemy;
            // A unit is counted only if it is in Alives, is not IsDie, and belongs to the chosen
            // camp.
            return this.BattleField.BattleUnit.Alives.FindAll(u => !u.IsDie && u.UnitData.BattleCamp == camp).Count;
        }

        public void AddLog(string log, bool isEnemy)
        {
            // Each entry is prefixed with the battle time in seconds and a tag for the enemy or
            // own side.
            this.Logs.Add($"[{this.BattleField.FrameTimer.FixedTime}]{(isEnemy ? "[敌]" : "[我]")}{log}");
        }

        /// <summary>
        /// 逐帧运行到一方全灭或时间用尽
        /// </summary>
        public async ETTask RunBattleServer(Action<BaseBattleField> overAction)
        {
            BaseBattleField battle = this.BattleField;
            // BattleTime is in seconds. For example, 90 gives a 90000 ms cap, reached after 450
            // ticks of 200 ms.
            long maxMs = battle.BattleTime * 1000;
            while (battle.InBattle)
            {
                // Timers fire before the field updates, so callbacks due this frame have run
                // before UpdateFrame looks at the state.
                battle.FrameTimer.Tick();
                battle.UpdateFrame();
                // InBattle is checked again, so a battle that UpdateFrame already ended is not
                // finished a second time.
                if (battle.InBattle && battle.FrameTimer.FixedMSTime >= maxMs)
                {
                    battle.Finish(false);
                }
            }
            // The whole battle runs synchronously inside this call, and overAction sees the
            // finished field.
            overAction?.Invoke(battle);
            await ETTask.CompletedTask;
        }
    }
}
