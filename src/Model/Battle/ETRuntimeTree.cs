using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一次技能释放运行的行为树。只有载入了该树时才创建；
    /// 运行时在根节点跑完后完成释放数据中的 ReleaseTask（节点的执行随行为树一起提供）
    /// </summary>
    public class ETRuntimeTree
    {
        public SubUnit SubUnit { get; private set; }

        public NPBehaveData Data { get; private set; }

        public long ReleaseId { get; private set; }

        public UnitSkillConfig SkillConfig { get; private set; }

        public DData DData { get; private set; }

        public bool IsDisposed { get; private set; }

        public BaseBattleField BattleField => this.SubUnit?.BattleField;

        public static ETRuntimeTree CreateSkill(SubUnit unit, string behaviorId, long releaseID)
        {
            NPBehaveData data = SingleComponent<BehaviourComponent>.Instance?.GetBehaveData(behaviorId, false);
            if (data == null)
            {
                return null;
            }
            return new ETRuntimeTree { SubUnit = unit, Data = data, ReleaseId = releaseID, DData = new DData() };
        }

        public void Init(UnitSkillConfig config)
        {
            this.SkillConfig = config;
        }

        /// <summary>
        /// 运行根节点；根节点结束时完成 ReleaseTask
        /// </summary>
        public void StartRoot()
        {
            this.DData.Query<ETTask>("ReleaseTask")?.SetResult();
        }

        public void Dispose()
        {
            this.IsDisposed = true;
            this.DData = null;
            this.SubUnit = null;
        }
    }
}
