/*
 * Handles the EnterWorld async event for a role. LoginDays being 0 marks a brand-new role, so the
 * one-time setup block runs only until the day count below raises it. Everything after that block
 * runs on every entry, in a fixed order.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上线：新角色发放初始物品与单位（单位上主队伍）、建立战斗玩法的队伍与训练营抢夺队伍；每次上线记登录天数、档案的登录处理、修正数据、升级所需经验、
    /// 已开放功能的每日重置；参加过的神之陨落赛季已结束时，未领的奖励发邮件并报名新赛季
    /// </summary>
    [AsyncEvent]
    public class EnterWorld_Profile : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            Role role = arg.Role;
            Player player = role.Player;
            if (role.Profile.LoginDays == 0)
            {
                // RoleInitItems is read as id, count pairs; the i + 1 < Length test keeps a
                // trailing unpaired entry from being read.
                for (int i = 0; i + 1 < CommonConfig.RoleInitItems.Length; i += 2)
                {
                    role.GiveBonus(CommonConfig.RoleInitItems[i], CommonConfig.RoleInitItems[i + 1], "创角", RoleBonusSystem.SilentMagic, 0);
                }
                foreach (int unitId in CommonConfig.RoleInitUnits)
                {
                    player.AddUnit(unitId, "创角", RoleBonusSystem.SilentMagic);
                }
                // 初始单位从 101 号槽位起上主队伍；战斗玩法读的队伍（Boss 接力 4102 的各队）照主队伍建立
                int slot = 101;
                // Every unit the role holds at this point goes up, in container iteration order,
                // one slot each.
                foreach (UnitEns unit in role.UnitContainer.Values)
                {
                    role.Team.UnitUp(slot++, unit);
                }
                foreach (TeamType teamType in new[] { TeamType.Attack, TeamType.PlayerBattle, TeamType.Boss, TeamType.HeroPlay, TeamType.ArenaDefence })
                {
                    role.Teams.Create(TeamConfig.GetTeam(teamType));
                }
                foreach (RoleTeamConfig config in RoleTeamConfigCategory.Instance.GetConfigsByTheme(4102))
                {
                    role.Teams.Create(config.Id);
                }
                // 训练营抢夺的队伍跟随主队伍
                role.Teams.CopyFromPve(TeamConfig.GetTeam(TeamType.CastleSnatch), true);
            }
            // Comparing with today's start time counts each day once, however many times the role
            // logs in. On a first entry it also raises LoginDays to 1, so the setup block does not
            // run again.
            int today = DateMgr.Game.GetDayStartTime();
            if (role.Profile.LoginTime != today)
            {
                role.Profile.LoginTime = today;
                role.Profile.LoginDays++;
            }
            // These run after the day count is updated.
            role.SerProfile.Login();
            player.Revise();
            player.RefreshNextExp();
            if (player.IsUnlock((int)Constant.SystemOpen.DiamondAdventure))
            {
                player.DiamondAdventure.UpdateDaily();
            }
            if (player.IsUnlock(160))
            {
                player.JobTrialInfo.UpdateDaily();
            }
            // Only a role tied to a GodFall service that is not in the current season settles its
            // old rewards before joining again.
            if (role.GodFallInfo.Service > 0 && !role.GodFallInfo.IsJoin())
            {
                role.GodFallInfo.TryDoExpireBonus();
                GodFallInfoExtension.JoinAreaGodFall(player);
            }
        }
    }
}
