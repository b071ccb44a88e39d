/*
 * Per-cell saved state. Level tags the level a record belongs to, so DiceMapNodeContainer.GetNode
 * can replace stale records.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图节点
    /// </summary>
    public class DiceMapNodeEns : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public int RandomEvent { get => this.m_Data.QueryInt("RandomEvent"); set => this.Set("RandomEvent", value); }
    }
}
