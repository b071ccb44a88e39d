/*
 * Holds one battle's inputs and turns them into a data record. For seed, team, enemy and fill,
 * values in Args take precedence, and the player's stored battle state fills in whatever Args
 * lacks. Create wraps the pieces, and GetBattleCheckKind decides whether to wait for a battle
 * server or check the battle afterwards. GetBattleRecordDb builds the record and adds identity and
 * version fields when isCheck is set.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一场要校验的战斗的参数：玩家开战时存下的种子、队伍、敌方、附加数据与战术，加上客户端上报的结果。
    /// 校验时整理成发给战斗服（命令 8001）的战斗数据，不校验时整理成战斗记录
    /// </summary>
    public class BaseBattleArgs
    {
        public BattleType BattleType { get; private set; }

        public Player Player { get; private set; }

        public DData Args { get; private set; }

        /// <summary>
        /// 客户端上报了结果（胜负），不经战斗服时以它生成记录
        /// </summary>
        public bool NeedLog => this.Args.ContainsKey("isWin") || this.Args.ContainsKey("iswin");

        /// <summary>
        /// 客户端以纯净模式（不带额外操作）战斗
        /// </summary>
        public bool IsPure => this.Args.QueryBoolean("isPure");

        public static BaseBattleArgs Create(BattleType battleType, Player player, DData args)
        {
            // A null args becomes an empty DData, so the queries below work on an empty set rather
            // than on null.
            return new BaseBattleArgs { BattleType = battleType, Player = player, Args = args ?? new DData() };
        }

        /// <summary>
        /// 对手是真实玩家（PvP）、客户端没有上报结果或按伤害结算的 Boss 战（由战斗服的结果结算）时等待战斗服的结果；其余打电脑（PvE）时投递给战斗服事后校验
        /// </summary>
        public BattleCheckKind GetBattleCheckKind()
        {
            DData eteam = this.GetEnemy();
            // ActorId is read from the enemy's nested team when there is one, otherwise from the
            // enemy itself. A missing enemy or id yields null, and null > 0 is false. Example: an
            // ActorId of 0, with isWin reported and a non-boss type, gives Lazy.
            return (eteam?.QueryData("team") ?? eteam)?.QueryLong("ActorId") > 0 || !this.NeedLog
                || this.BattleType is BattleType.CarnivalDungeonBoss or BattleType.BossRise or BattleType.BossRelay ? BattleCheckKind.Battle : BattleCheckKind.Lazy;
        }

        /// <summary>
        /// 战斗数据：类型、种子、双方队伍（波次队伍）、附加数据、战术、等级，及客户端的结果（胜负、结束种子、统计、版本）。
        /// isCheck 时另带玩家 guid 与本服战斗版本，供战斗服比对
        /// </summary>
        public DData GetBattleRecordDb(bool isCheck)
        {
            DData args = this.Args;
            Player player = this.Player;
            int type = (int)this.BattleType;
            DData db = new DData();
            db.SetInt("type", type);
            // A seed key in Args wins even when its value is 0. The player's stored seed is used
            // only when Args has no seed and a player exists.
            db.SetLong("seed", args.ContainsKey("seed") || player == null ? args.QueryLong("seed") : player.GetBattleSeed(this.BattleType));
            db.SetData("team", args.QueryData("team") ?? player?.GetBattleTeam(this.BattleType));
            SetIfAny(db, "eteam", this.GetEnemy());
            SetIfAny(db, "teams", player?.GetBattleTeams(this.BattleType));
            SetIfAny(db, "inherit", player?.GetBattleInherit(this.BattleType));
            List<bool> tactics = player?.GetBattleTactics(this.BattleType);
            if (tactics != null)
            {
                db.Set("tactics", BattleHelper.GetTacticsLog(tactics));
            }
            DData fill = player?.GetBattleFills(this.BattleType)?.CopyData();
            // Client fill is merged over the player's fill. If the player has none, the merge
            // starts from an empty set. The key is written only if some fill exists.
            if (args.QueryData("fill") != null)
            {
                fill ??= new DData();
                fill.CopyDeeply(args.QueryData("fill"), true);
            }
            SetIfAny(db, "fill", fill);
            db.SetInt("checklv", args.QueryInt("checklv"));
            // The outer query falls back to isWin, so iswin wins whenever both keys are present.
            db.SetBoolean("iswin", args.QueryBoolean("iswin", args.QueryBoolean("isWin")));
            db.SetLong("fseed", args.QueryLong("fseed"));
            SetIfAny(db, "stat", args.QueryData("stat"));
            db.SetLong("cbv", args.QueryLong("cbv"));
            if (isCheck)
            {
                // guid is written as null when there is no player.
                db.Set("guid", player?.Guid);
                db.SetLong("sbv", CommonConfig.BattleVersion);
            }
            return db;
        }

        private DData GetEnemy()
        {
            return this.Args.QueryData("eteam") ?? this.Player?.GetBattleEnemy(this.BattleType);
        }

        private static void SetIfAny(DData db, string key, DData value)
        {
            if (value != null)
            {
                db.SetData(key, value);
            }
        }
    }
}
