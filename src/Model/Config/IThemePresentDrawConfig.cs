namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励第 n 次抽奖的消耗
    /// </summary>
    public interface IThemePresentDrawConfig
    {
        int DrawItem { get; }

        int DrawNum { get; }
    }
}
