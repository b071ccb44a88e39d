/*
 * Stores one castle shape's star count, keyed by the shape's config id.
 */
namespace ETModel
{
    /// <summary>
    /// 城堡形态：键为形态配置 id，重复获得升星
    /// </summary>
    public class ShapeEns : DEntity
    {
        public int ID => int.Parse(this.Index);

        public int Star { get => this.m_Data.QueryInt("Star"); set => this.Set("Star", value); }
    }
}
