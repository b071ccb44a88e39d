namespace ETModel
{
    /// <summary>
    /// 玩法服务在区域服上的数据（由 PlayServiceSystem.GetOrNewService 创建）
    /// </summary>
    public interface IPlayService
    {
    }
}
