namespace ETModel
{
    /// <summary>
    /// 春日之约的任务（主题任务配置行）：购买特权后已领的任务另给 VipBonus × VipNum
    /// </summary>
    public class SpringAppointmentTaskConfig : ThemeTaskConfig
    {
        public int VipBonus { get; set; }

        public int VipNum { get; set; }
    }
}
