/*
 * Bundles the god-fall save with its chain timer and a disposable scanner handle behind the
 * IPlayService interface.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 区域服上的神之陨落服务：存档与赛季定时器
    /// </summary>
    public class AreaGodFallService : IPlayService
    {
        public AreaGodFall Data;

        public ChainTimer Timer;

        public IDisposable Scanner;
    }
}
