/*
 * None is -1 so that default(DrawType) equals Normal.
 */
namespace ETModel
{
    /// <summary>
    /// 召唤类型；普通召唤为默认值（心愿卡只对它生效）
    /// </summary>
    public enum DrawType
    {
        None = -1,
        Normal = 0,
        Race = 1,
        Score = 2,
        Theme = 3,
    }
}
