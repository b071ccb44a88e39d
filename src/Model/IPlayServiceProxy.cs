/*
 * Contract for a play service proxy. Each proxy carries its own Id and Service numbers and is set
 * up from a PlayServiceConfig. Two Invoke overloads take a message id and DData args, one of them
 * also taking the acting role, and return a reply DData.
 */
namespace ETModel
{
    /// <summary>
    /// 玩法服务代理：由 PlayServiceComponent / AreaPlayServiceComponent 创建与驱动
    /// </summary>
    public interface IPlayServiceProxy
    {
        int Id { get; }

        int Service { get; }

        void Initialize(PlayServiceConfig config);

        ETTask LoadAsync();

        void Start();

        void Reload();

        ETTask ResetAsync();

        ETTask<DData> Invoke(ushort msgId, DData args);

        ETTask<DData> Invoke(ushort msgId, Role role, DData args);
    }
}
