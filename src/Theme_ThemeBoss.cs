/*
 * Runs a shared boss for each period whose stage and total damage live in ThemeBossData from the
 * ThemeBoss module. AddDamageAsync advances the stage against the config tiers. Import merges
 * cross-server state and saves the module only when ImportData reports a change. SyncRole pushes
 * the state to the role's player. ReceiveAllReward pays the stage tiers between what the role last
 * claimed and the stage it may reach.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 活动 Boss：全服（跨服同步）的 Boss 阶段与累计伤害在 ThemeBoss 模块，个人最高伤害进排行；
    /// 全服每到一个阶段，参加过的角色可领该阶段的奖励档（No 为阶段）
    /// </summary>
    public class Theme_ThemeBoss : Theme_Rank
    {
        /// <summary>
        /// 发给客户端的 Boss 状态消息
        /// </summary>
        public const int SyncMessage = 93;

        public override void Initialize(ThemesConfig config, bool reload)
        {
            base.Initialize(config, reload);
            this.Module.Start(this);
        }

        private ThemeModule Module => SingleComponent<ThemeComponent>.Instance.GetModule(nameof(ThemeBoss));

        /// <summary>
        /// The as-cast yields null when the module has no data or data of another type; every
        /// caller here handles that null.
        /// </summary>
        private ThemeBossData Data => this.Module.Get(this.ID, this.StartTime) as ThemeBossData;

        /// <summary>
        /// 跨服同步来的全服状态
        /// </summary>
        public void Import(DData args)
        {
            ThemeBossData data = this.Data;
            if (data != null && data.ImportData(args))
            {
                this.Module.Save();
            }
        }

        public void SyncRole(Role role)
        {
            ThemeBossData data = this.Data;
            if (data != null)
            {
                // Player is null-conditional, so nothing is sent when the role has no player.
                role.Player?.SendMessage(SyncMessage, data.ExportData());
            }
        }

        public string CheckChallenge(ThemeBoss theme, bool isSweep = false)
        {
            return SingleComponent<ThemeComponent>.Instance.CheckThemeBossStart(theme, isSweep);
        }

        /// <summary>
        /// 伤害计入全服累计，累计达到下一档的 Cond 即进入该阶段
        /// </summary>
        public async ETTask<DData> AddDamageAsync(Role role, long damage)
        {
            ThemeBossData data = this.Data;
            if (data == null)
            {
                return ResponseUtil.CommonError("Activity_Expired");
            }
            data.Damage += damage;
            data.ServerTime = DateMgr.Game.Now;
            ThemeConfigCategory category = this.Config.GetCategory();
            // Several stages can be crossed in one call. From stage 2 with tier 3 at Cond 5000 and
            // tier 4 at Cond 8000, a total of 9000 ends at stage 4. The loop stops at the first
            // missing tier or unmet Cond.
            while (category.GetConfig(data.Stage + 1) is ThemeConfig next && data.Damage >= next.Cond)
            {
                data.Stage++;
            }
            // The target becomes the next tier's Cond, or 0 once the last tier is reached.
            data.TargetDamage = category.GetConfig(data.Stage + 1)?.Cond ?? 0;
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// 领全服阶段奖励：到自己打到的阶段为止，补领（isFill）时到全服阶段为止
        /// </summary>
        public string ReceiveAllReward(Role role, ThemeBoss theme, bool isFill)
        {
            ThemeBossData data = this.Data;
            // A normal claim is capped at the lower of the global stage and theme.BossStep (global
            // 5, BossStep 3 → 3), while isFill caps at 5. With no data the cap is 0, which fails
            // the check below.
            int stage = isFill ? data?.Stage ?? 0 : System.Math.Min(data?.Stage ?? 0, theme.BossStep);
            if (stage <= theme.ReceiveStep)
            {
                return "Activity_NoBonus";
            }
            // Pays every stage from ReceiveStep + 1 through the cap: ReceiveStep 1 with cap 4 pays
            // stages 2, 3 and 4. ReceiveStep then becomes 4, so those stages cannot be claimed
            // again.
            for (int no = theme.ReceiveStep + 1; no <= stage; no++)
            {
                role.GiveBonus(theme.GetConfig(no)?.GetBonusInfos(), this.Name);
            }
            theme.ReceiveStep = stage;
            return null;
        }
    }
}
