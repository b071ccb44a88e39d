namespace ETModel
{
    /// <summary>
    /// 秘境
    /// </summary>
    public class SecretMapInfo : DEntity
    {
        /// <summary>
        /// 各秘境的进度：{秘境 id: {FinishValue, ...}}
        /// </summary>
        public DData Datas { get => this.m_Data.QueryData("Datas"); set => this.Set("Datas", value); }
    }
}
