/*
 * Server-wide state kept in one static instance that lives only in the memory of this process.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 本服的全服状态
    /// </summary>
    public class GameWorld
    {
        public static readonly GameWorld I = new GameWorld();

        /// <summary>
        /// 已有人通关（已公告过）的远野塔章节
        /// </summary>
        public readonly HashSet<int> PassTohne = new HashSet<int>();
    }
}
