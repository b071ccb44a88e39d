namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的一档：第 MinDraw 次起可抽中，Weight 为权重，Group 为奖励组
    /// </summary>
    public interface IThemePresentConfig
    {
        int No { get; }

        int MinDraw { get; }

        int Weight { get; }

        int Group { get; }
    }
}
