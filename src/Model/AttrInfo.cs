/*
 * A pooled attribute entry. Create takes an instance from the Pool base, passing fresh through,
 * and overwrites all three fields, so no values from an earlier use remain.
 */
namespace ETModel
{
    /// <summary>
    /// 一条属性加成：属性名、数值，以及 ExtBonus 给出的道具
    /// </summary>
    public class AttrInfo : Pool<AttrInfo>
    {
        public string Attr;

        public Fix64 Value;

        public int Item;

        public static AttrInfo Create(string attr, Fix64 value, int item, bool fresh)
        {
            AttrInfo info = Take(fresh);
            info.Attr = attr;
            info.Value = value;
            info.Item = item;
            return info;
        }
    }
}
