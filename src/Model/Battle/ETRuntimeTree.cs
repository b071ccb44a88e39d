/*
 * Builds and runs an NPBehave behaviour tree for one skill release. CreateSkill loads the tree
 * data, seeds DData with the unit's position and turns the JSON root into nodes. Sequence and
 * Selector recurse over their children; any other name is resolved to an ETHotfix type,
 * deserialized and wrapped in an ActionNode bound to this tree. StartRoot hooks the root clock to
 * the battle frame timer. When the root finishes, the clock is unhooked and the ReleaseTask stored
 * in DData is completed. Dispose stops the root, unhooks the clock and drops the targets and data.
 */
using System;
using System.Linq;
using ETModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 一次技能释放运行的行为树。只有载入了该树时才创建；每棵运行的树有自己的一份节点数据。
    /// 组合节点 Sequence/Selector，其它节点为动作/条件节点数据；时钟随战斗帧更新，根节点结束时完成释放数据中的 ReleaseTask
    /// </summary>
    public class ETRuntimeTree
    {
        /// <summary>
        /// Shared by all trees; node fields are deserialized with the DData serializer settings.
        /// </summary>
        private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(DData.Settings);

        public SubUnit SubUnit { get; private set; }

        public NPBehaveData Data { get; private set; }

        public long ReleaseId { get; private set; }

        public UnitSkillConfig SkillConfig { get; private set; }

        public DData DData { get; private set; }

        public bool IsDisposed { get; private set; }

        public BaseBattleField BattleField { get; private set; }

        public BattleType BattleType => this.BattleField?.BattleType ?? BattleType.None;

        /// <summary>
        /// 父树（子树运行时），根树为没有父树的那一棵
        /// </summary>
        public ETRuntimeTree Parent { get; set; }

        /// <summary>
        /// Walks up the Parent chain recursively; a tree without a parent is its own root.
        /// </summary>
        public ETRuntimeTree Root => this.Parent?.Root ?? this;

        /// <summary>
        /// Null for a root tree, since only a parent supplies the main data.
        /// </summary>
        public DData MainData => this.Parent?.DData;

        /// <summary>
        /// True once disposed, when there is no battlefield, or when the battlefield reports this
        /// release as unavailable.
        /// </summary>
        public bool UnAvailable => this.IsDisposed || this.BattleField == null || this.BattleField.UnAvailableSkill(this.ReleaseId);

        private NPBehave.Root m_Root;

        public static ETRuntimeTree CreateSkill(SubUnit unit, string behaviorId, long releaseID)
        {
            // Returns null without building anything when the behaviour data or its root is
            // missing.
            NPBehaveData data = SingleComponent<BehaviourComponent>.Instance?.GetBehaveData(behaviorId, false);
            if (data?.Root == null)
            {
                return null;
            }
            ETRuntimeTree tree = new ETRuntimeTree { SubUnit = unit, BattleField = unit.BattleField, Data = data, ReleaseId = releaseID, DData = new DData() };
            tree.DData.Set("Position", unit.Position);
            tree.m_Root = new NPBehave.Root(tree.CreateNode(data.Root));
            return tree;
        }

        private Node CreateNode(JToken token)
        {
            // Only the first property of each node object is read; its name picks the node kind
            // and its value holds children or fields.
            JProperty node = ((JObject)token).Properties().First();
            switch (node.Name)
            {
                case "Sequence":
                    return new Sequence(node.Value.Select(this.CreateNode).ToArray());
                case "Selector":
                    return new Selector(node.Value.Select(this.CreateNode).ToArray());
            }
            // Any name other than the two composites must match a class in ETHotfix; an unknown
            // name throws with the tree id in the message.
            Type type = typeof(ETRuntimeTree).Assembly.GetType("ETHotfix." + node.Name) ?? throw new Exception($"行为树{this.Data.Id}节点不存在：{node.Name}");
            // Each call deserializes a new action-data object, so trees built from the same data
            // do not share node state.
            ANPActionData actionData = (ANPActionData)node.Value.ToObject(type, s_Serializer);
            actionData.OwnerRuntimeTree = this;
            return new ActionNode(actionData.GetFunc2ToBeDone());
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
            // Subscribed before Start, so a finish that happens during Start still completes the
            // ReleaseTask.
            this.m_Root.OnFinish += this.OnFinish;
            this.BattleField.FrameTimer.BattleFrameUpdate += this.m_Root.Clock.Update;
            this.m_Root.Start();
        }

        private void OnFinish(bool success)
        {
            this.BattleField.FrameTimer.BattleFrameUpdate -= this.m_Root.Clock.Update;
            // The task is removed before SetResult, so a second finish finds nothing to complete;
            // a disposed tree has null DData and skips this.
            ETTask task = this.DData?.Query<ETTask>("ReleaseTask");
            this.DData?.Remove("ReleaseTask");
            task?.SetResult();
        }

        public Blackboard GetBlackboard() => this.m_Root.Blackboard;

        /// <summary>
        /// 中断整棵树（根节点随之结束）
        /// </summary>
        public void RequestStop()
        {
            this.m_Root.Stop();
        }

        /// <summary>
        /// 本次释放的数据，isMain 时为主释放的数据
        /// </summary>
        public DData GetReleaseData(bool isMain = false)
        {
            DData data = this.BattleField?.SkillRelease.Get(this.ReleaseId);
            // With isMain, follows the MainIID stored in this release's data; if that id has no
            // data, this release's own data is returned.
            return isMain && data != null ? this.BattleField.SkillRelease.Get(data.QueryLong("MainIID")) ?? data : data;
        }

        public void SetPosition(Fix3 position)
        {
            this.DData.Set("Position", position);
        }

        public int GetTargetsNum()
        {
            // Zero when no Targets list is stored.
            return this.DData.Query<LongArray>("Targets")?.Length ?? 0;
        }

        public long GetUniqueId()
        {
            return this.BattleField.IDGenerater.Get();
        }

        public void Dispose()
        {
            // Repeated calls do nothing.
            if (this.IsDisposed)
            {
                return;
            }
            this.m_Root.Stop();
            this.IsDisposed = true;
            this.BattleField.FrameTimer.BattleFrameUpdate -= this.m_Root.Clock.Update;
            // The Targets array is disposed with the tree before the data is dropped.
            this.DData.Query<LongArray>("Targets")?.Dispose();
            this.DData = null;
            this.SubUnit = null;
        }
    }
}
