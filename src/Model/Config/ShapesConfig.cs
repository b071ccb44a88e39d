using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 城堡外形
    /// </summary>
    public class ShapesConfig : IConfig
    {
        public int Id { get; set; }
        public AtkType AtkType;
    }

    public class ShapesConfigCategory : ConfigCategory<ShapesConfigCategory, ShapesConfig>
    {

    }
}
