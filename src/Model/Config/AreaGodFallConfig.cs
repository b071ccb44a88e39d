namespace ETModel
{
    /// <summary>
    /// 区域服的诸神黄昏：服务编号
    /// </summary>
    public static class AreaGodFallConfig
    {
        public const int AreaGodFallService = (int)PlayServiceId.AreaGodFall;
    }
}
