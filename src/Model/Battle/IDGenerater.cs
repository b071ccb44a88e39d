namespace ETHotfix
{
    /// <summary>
    /// 一场战斗内的 id：单位与技能释放共用，从 10000000 起（释放 id 不小于 9999999）
    /// </summary>
    public class IDGenerater
    {
        private long m_Id = 10000000;

        public long Get()
        {
            return ++this.m_Id;
        }
    }
}
