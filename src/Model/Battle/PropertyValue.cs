/*
 * Pooled value holder. Create takes an instance from the pool and sets its value. Dispose zeroes
 * Value before the base Dispose, so a reused instance starts from zero.
 */
namespace ETModel
{
    /// <summary>
    /// 一个属性来源的数值：属性组写入，单位属性读取时累加
    /// </summary>
    public class PropertyValue : Pool<PropertyValue>
    {
        public Fix64 Value;

        public static PropertyValue Create(int value, bool fresh)
        {
            PropertyValue property = Take(fresh);
            property.Value = value;
            return property;
        }

        public override void Dispose()
        {
            this.Value = Fix64.zero;
            base.Dispose();
        }
    }
}
