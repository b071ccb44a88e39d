/*
 * Shape bond rows, each listing the shapes to collect and the attribute and Fix64 value granted
 * once they are all owned.
 */
namespace ETModel
{
    /// <summary>
    /// 形态羁绊：集齐 Shapes 里的全部形态后给全体单位的属性
    /// </summary>
    public class ShapeFetterConfig : IConfig
    {
        public int Id { get; set; }

        public int[] Shapes { get; set; } = new int[0];

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class ShapeFetterConfigCategory : ConfigCategory<ShapeFetterConfigCategory, ShapeFetterConfig>
    {
    }
}
