/*
 * Runs one server-side battle as pure logic. The call order is Awake (type and config hooks), then
 * FillData (seed, level, teams, and a level's monsters when the enemy has no slots), then
 * EnterBattle, which builds the player and enemy teams, spawns them and sets Fighting. After that,
 * each UpdateFrame lets the living units act and calls Finish once a camp has no live, damageable,
 * non-invincible unit. Disposal tears down the teams, units, frame timer, messages and skill
 * releases.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一场战斗：双方队伍与单位、计时、消息、技能释放记录；逐帧更新单位直到一方全灭
    /// </summary>
    public class BaseBattleField : Entity
    {
        public virtual BattleType BattleType => this.m_BattleType;

        protected BattleType m_BattleType;

        public long BattleId { get; set; }

        public BattleState State { get; set; }

        public bool InBattle => this.State == BattleState.Fighting;

        /// <summary>
        /// 战斗时长（秒），时间用尽算进攻方失败
        /// </summary>
        public int BattleTime { get; set; } = 300;

        public bool IsPvP { get; protected set; }

        public bool IsWin { get; private set; }

        public BattleInfo BattleInfo { get; private set; }

        public BattleFrameTimerComponent FrameTimer { get; } = new BattleFrameTimerComponent();

        public MsgManager MsgManager { get; } = new MsgManager();

        public IDGenerater IDGenerater { get; } = new IDGenerater();

        public SkillRelease SkillRelease { get; } = new SkillRelease();

        public BattleUnit BattleUnit { get; } = new BattleUnit();

        public DData FillLogDb { get; } = new DData();

        public DData Args { get; private set; }

        public readonly List<TeamData> Teams = new List<TeamData>();

        public FightComponent FightComponent { get; }

        /// <summary>
        /// 服务器上的战斗只跑逻辑，没有表现层
        /// </summary>
        public bool IsLogic => true;

        public BaseBattleField()
        {
            this.FightComponent = new FightComponent(this);
        }

        /// <summary>
        /// 一方的队伍：isPlayer 为我方，否则敌方
        /// </summary>
        public TeamData GetTeam(bool isPlayer) => this.GetCampTeams(isPlayer ? BattleCamp.Player : BattleCamp.Enemy).Find(t => t != null);

        /// <summary>
        /// 单位所在阵营（isEnemy 时为其敌方阵营）的队伍
        /// </summary>
        public List<TeamData> GetCampTeamsByUnit(bool isEnemy, SubUnit unit) => this.GetCampTeams(unit.GetBattleCamp(isEnemy));

        /// <summary>
        /// A camp loses once ExistFighter finds none of its units able to fight, e.g. a camp left
        /// with only invincible units counts as lost.
        /// </summary>
        public bool IsCampLose(BattleCamp camp) => !this.ExistFighter(camp);

        /// <summary>
        /// 敌方总血量上限变化（表现层刷新血条）
        /// </summary>
        public void AddEnemyMaxHp(int hp) => this.MsgManager.Publish("AddEnemyMaxHp", hp);

        public void RefreshTeamHp(TeamData team) => this.MsgManager.Publish("RefreshTeamHp", team);

        public void SlowTimeScale(bool slow) => this.MsgManager.Publish("SlowTimeScale", slow);

        public TeamData PlayerTeam => this.GetCampTeams(BattleCamp.Player).Find(t => t != null);

        public void Awake(BattleType battleType, object config)
        {
            this.m_BattleType = battleType;
            this.State = BattleState.None;
            this.OnAwake();
            // OnAwake runs before OnConfig, so subclass setup is already in place when the config
            // is read.
            this.OnConfig(config);
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnConfig(object args)
        {
        }

        protected virtual void OnEnterBattle()
        {
        }

        /// <summary>
        /// 读入战斗参数：种子、双方队伍（team/eteam）、等级；敌方没有槽位时取 fill 所指关卡的队伍
        /// </summary>
        public virtual void FillData(DData data)
        {
            this.Args = data;
            this.BattleInfo = new BattleInfo(this, data.QueryLong("seed"));
            // checklv is used when it is present, with fill.lv (or 0 without fill) passed as the
            // fallback.
            this.BattleInfo.Level = data.QueryInt("checklv", data.QueryData("fill")?.QueryInt("lv") ?? 0);
            // The battle is PvP when the enemy team carries a positive ActorId. A missing eteam
            // counts as 0.
            this.IsPvP = (data.QueryData("eteam")?.QueryLong("ActorId") ?? 0) > 0;
            DData fill = data.QueryData("fill");
            DData eteam = data.QueryData("eteam");
            // The enemy slots may sit under eteam.team or directly in eteam. The enemy is replaced
            // only when fill exists and neither place has SlotInfos.
            if (fill != null && (eteam?.QueryData("team") ?? eteam)?.QueryDataList("SlotInfos") == null)
            {
                // 打电脑：敌方为 fill 中第 cpt 章第 lv 关配置的怪物
                LevelConfig level = SingleComponent<LevelHelper>.Instance.GetLevel(fill.QueryInt("cpt"), fill.QueryInt("lv"));
                // If the chapter and level lookup fails, eteam is left unchanged.
                if (level != null)
                {
                    data.SetData("eteam", SingleComponent<LevelHelper>.Instance.GetLevelTeam(level));
                }
            }
        }

        public async ETTask EnterBattle(int level, bool isServer)
        {
            // FillData must have run first, because BattleInfo and Args are only set there. This
            // line overrides the level that FillData chose.
            this.BattleInfo.Level = level;
            this.AddTeam(BattleCamp.Player, this.Args.QueryData("team"));
            this.AddTeam(BattleCamp.Enemy, this.Args.QueryData("eteam"));
            // State becomes Fighting before spawning, so InBattle is already true for anything
            // that runs during Spawn.
            this.State = BattleState.Fighting;
            this.OnEnterBattle();
            foreach (TeamData team in this.Teams)
            {
                team.Spawn();
            }
            // The check runs immediately, so a side that spawns with no fighter ends the battle
            // before any frame runs.
            this.CheckOver();
            await ETTask.CompletedTask;
        }

        private void AddTeam(BattleCamp camp, DData teamDb)
        {
            if (teamDb == null)
            {
                return;
            }
            TeamData team = new TeamData();
            team.Parent = this;
            // Accepts either a wrapper that holds the team under the key team or the team data
            // itself.
            team.Awake(this, camp, teamDb.QueryData("team") ?? teamDb);
            this.Teams.Add(team);
        }

        public List<TeamData> GetCampTeams(BattleCamp camp)
        {
            return this.Teams.FindAll(t => t.BattleCamp == camp);
        }

        public SubUnit GetUnit(long id, bool includeDie = false)
        {
            // Missing and disposed units both return null. Dead units are returned only when
            // includeDie is true.
            if (!this.BattleUnit.Units.TryGetValue(id, out SubUnit unit) || unit.IsDisposed)
            {
                return null;
            }
            return includeDie || !unit.IsDie ? unit : null;
        }

        /// <summary>
        /// 技能释放已结束或战斗已结束
        /// </summary>
        public bool UnAvailableSkill(long releaseId)
        {
            return !this.InBattle || !this.SkillRelease.Contains(releaseId);
        }

        /// <summary>
        /// 一帧：各存活单位行动，然后判断胜负
        /// </summary>
        public void UpdateFrame()
        {
            // Iterating a ToArray copy keeps enumeration intact if the living set changes while
            // units act. The loop stops as soon as an action ends the battle.
            foreach (SubUnit unit in this.BattleUnit.Alives.ToArray())
            {
                if (!this.InBattle)
                {
                    return;
                }
                // Units that died earlier in this frame are skipped, and units without a
                // UnitAIComponent do nothing.
                if (!unit.IsDie)
                {
                    unit.Logic.GetComponent<UnitAIComponent>()?.Update();
                }
            }
            this.CheckOver();
        }

        /// <summary>
        /// 一方没有存活的可被击杀单位时结束
        /// </summary>
        public void CheckOver()
        {
            if (!this.InBattle)
            {
                return;
            }
            // The enemy camp is checked first, so if both camps are empty in the same check, the
            // player wins.
            if (!this.ExistFighter(BattleCamp.Enemy))
            {
                this.Finish(true);
            }
            else if (!this.ExistFighter(BattleCamp.Player))
            {
                this.Finish(false);
            }
        }

        private bool ExistFighter(BattleCamp camp)
        {
            foreach (SubUnit unit in this.BattleUnit.Alives)
            {
                if (!unit.IsDie && unit.UnitData.RealCamp == camp && unit.UnitData.ExistHp && !unit.UnitData.IsInvincible)
                {
                    return true;
                }
            }
            return false;
        }

        public void Finish(bool isWin)
        {
            // Setting Over makes InBattle false, which stops CheckOver and UpdateFrame and makes
            // UnAvailableSkill report true for every release.
            this.IsWin = isWin;
            this.State = BattleState.Over;
        }

        /// <summary>
        /// 双方各单位的伤害、承伤、治疗统计
        /// </summary>
        public List<DamageInfo> GetDamageInfos(BattleCamp camp)
        {
            List<DamageInfo> infos = new List<DamageInfo>();
            foreach (TeamData team in this.GetCampTeams(camp))
            {
                // Entries are each unit's Stat, in team order and then unit order.
                foreach (SubUnit unit in team.Units)
                {
                    infos.Add(unit.Stat);
                }
            }
            return infos;
        }

        /// <summary>
        /// Teams are disposed before the units, then the unit map, frame timer, messages and skill
        /// releases are cleared.
        /// </summary>
        protected override void OnDisposed()
        {
            foreach (TeamData team in this.Teams)
            {
                team.Dispose();
            }
            this.Teams.Clear();
            foreach (SubUnit unit in this.BattleUnit.Units.Values)
            {
                unit.Dispose();
            }
            this.BattleUnit.Units.Clear();
            this.FrameTimer.Clear();
            this.MsgManager.Clear();
            this.SkillRelease.Clear();
        }
    }
}
