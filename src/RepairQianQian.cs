/*
 * Copies the castle level onto the figure level when the two differ, bringing a role that missed
 * the level-up sync back into line.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色数据修复：形象等级应随堡垒等级同步（升级时同步），补上漏同步的角色
    /// </summary>
    public static class RepairQianQian
    {
        public static void Execute(Role role)
        {
            if (role.Figure.Level != role.Castle.Level)
            {
                role.Figure.Level = role.Castle.Level;
            }
        }
    }
}
