/*
 * Holds a single constant used as the first training camp service number.
 */
namespace ETModel
{
    /// <summary>
    /// 区域服的堡垒训练营：第一个训练营服务的编号
    /// </summary>
    public static class AreaTrainConfig
    {
        public const int AreaTrainService = 11;
    }
}
