/*
 * One hook battle kind, timed from BeginTime to its finish.
 */
namespace ETModel
{
    /// <summary>
    /// 一种挂机战斗：开始时间（0 为未在挂机）与上次挂机的时长
    /// </summary>
    public class HookBattleEns : DEntity
    {
        public int BeginTime { get => this.m_Data.QueryInt("BeginTime"); set => this.Set("BeginTime", value); }

        public int LastDuration { get => this.m_Data.QueryInt("LastDuration"); set => this.Set("LastDuration", value); }

        /// <summary>
        /// 结束挂机：记下这次挂机的时长
        /// </summary>
        public async ETTask FinishHookBattle()
        {
            // Only an active hook (BeginTime > 0) is recorded; a second call finds BeginTime at 0
            // and leaves LastDuration unchanged.
            if (this.BeginTime > 0)
            {
                // Max clamps to 0 if the game clock reads earlier than the stored begin time.
                this.LastDuration = System.Math.Max(0, DateMgr.Game.Now - this.BeginTime);
                this.BeginTime = 0;
            }
            // Nothing is awaited before this point, so the task completes synchronously.
            await ETTask.CompletedTask;
        }
    }
}
