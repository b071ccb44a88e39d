namespace ETHotfix
{
    /// <summary>
    /// 一棵行为树的数据：args 为树的附加信息（BehaveInfo）
    /// </summary>
    public class NPBehaveData
    {
        public string Id;

        public object args;
    }
}
