using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 纹章存档：配置、属性加成（百分数）与冷却缩减（百分数）
    /// </summary>
    public class EmblemEns : DEntity
    {
        public int ConfigId => this.m_Data.QueryInt("ConfigId");
        public int Attr => this.m_Data.QueryInt("Attr");
        public int CD => this.m_Data.QueryInt("CD");

        public EmblemConfig GetConfig()
        {
            return EmblemConfigCategory.Instance.Get(this.ConfigId);
        }
    }
}
