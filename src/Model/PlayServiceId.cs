namespace ETModel
{
    /// <summary>
    /// 玩法服务编号
    /// </summary>
    public enum PlayServiceId
    {
        AreaGodFall = 51,
    }
}
