using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// GM 命令：按类名调用
    /// </summary>
    public abstract class IGMCommand
    {
        public abstract ETTask<DData> Handle(Player player, DData args);
    }
}
