/*
 * Queues role actions, each an async function paired with a string, and flags whether one is
 * running.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩家身上排队执行的角色行为
    /// </summary>
    public class RoleActionComponent : Component
    {
        public readonly Queue<(Func<Role, ETTask>, string)> Actions = new Queue<(Func<Role, ETTask>, string)>();

        public bool IsRunning { get; set; }
    }
}
