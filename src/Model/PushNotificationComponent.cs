/*
 * Plain holder with no logic; both fields stay null until assigned.
 */
namespace ETModel
{
    /// <summary>
    /// 设备推送：推送服务与每日定时推送的定时器
    /// </summary>
    public class PushNotificationComponent : SingleComponent<PushNotificationComponent>
    {
        public NonePushNotification PN;

        public ChainTimer Timer;
    }
}
