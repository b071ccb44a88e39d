/*
 * Extension methods on a unit save. Config lookups are by UnitId and tolerate a missing config.
 * Changes made through SetEquip and ReplaceEmblem mark the unit dirty, and every Refresh method
 * funnels into RefreshUnitAttr, which recomputes power, marks the unit dirty and queues a HeroData
 * message. RefreshPower builds a throwaway battle field and team from the unit's data to read its
 * battle power. Only when the power changes does it update the domain's max hero power record and
 * fire the unit-change action.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位存档的读取与刷新
    /// </summary>
    public static class UnitEnsSystem
    {
        public static UnitConfig Config(this UnitEns self)
        {
            return UnitConfigCategory.Instance.Get(self.UnitId);
        }

        public static bool IsHero(this UnitEns self)
        {
            return self.Config()?.IsHero ?? false;
        }

        /// <summary>
        /// 队长（充能者）英雄：上阵在 201 位
        /// </summary>
        public static bool IsLeader(this UnitEns self)
        {
            // A true IsHero() already proves a config exists, so the second Config() call is not
            // null here.
            return self.IsHero() && self.Config().UnitType == UnitType.Charger;
        }

        /// <summary>
        /// 可养成（升级、重生、回退）：自己拥有的英雄，特殊单位不行
        /// </summary>
        public static bool CanDevelop(this UnitEns self)
        {
            // Both checks must pass: the save's Type must be Hero and the config must be a hero,
            // so a hero config under another Type fails.
            return self.Type == (int)UnitType.Hero && self.IsHero();
        }

        /// <summary>
        /// 可派遣：自己拥有的英雄
        /// </summary>
        public static bool CanAssign(this UnitEns self)
        {
            // Uses exactly the same rule as CanDevelop.
            return self.CanDevelop();
        }

        public static long GetEquip(this UnitEns self, EquipType type)
        {
            return self.Equips.QueryLong(type.ToString());
        }

        public static void SetEquip(this UnitEns self, EquipType type, long iid)
        {
            // A non-positive iid removes the key instead of storing it, so empty slots have no
            // entry.
            if (iid > 0)
            {
                self.Equips.SetLong(type.ToString(), iid);
            }
            else
            {
                self.Equips.Remove(type.ToString());
            }
            self.SetDirty();
        }

        public static List<long> GetEquipIIDs(this UnitEns self)
        {
            List<long> list = new List<long>();
            // Ids follow the order of GlobalConstant.EquipTypes, and slots with iid <= 0 are
            // skipped.
            foreach (EquipType type in GlobalConstant.EquipTypes)
            {
                long iid = self.GetEquip(type);
                if (iid > 0)
                {
                    list.Add(iid);
                }
            }
            return list;
        }

        /// <summary>
        /// 该部位穿的装备；combineAll 时身上没有就取共鸣给的装备
        /// </summary>
        public static HeroEquipEns GetEquipEns(this UnitEns self, EquipType type, bool combineAll = false)
        {
            HeroEquipEns equip = self.Domain.HeroEquips.Get(self.GetEquip(type));
            // The resonance fallback applies only when nothing is worn, combineAll is set and the
            // unit is in resonance.
            if (equip == null && combineAll && self.Domain.ResonanceInfo.CheckResonanceUnit(self.IID))
            {
                equip = self.Domain.Player.GetUnitResonanceEquip(self.IID, type);
            }
            return equip;
        }

        public static EmblemEns GetEmblemEns(this UnitEns self, int slot)
        {
            long iid = self.GetEmblem(slot);
            // A non-positive slot value returns null without a lookup.
            return iid > 0 ? self.Domain.Emblems.Get(iid) : null;
        }

        /// <summary>
        /// 把槽位上的纹章 oldIID 换成 newIID（0 为卸下）
        /// </summary>
        public static void ReplaceEmblem(this UnitEns self, long oldIID, long newIID)
        {
            // Only the first slot holding oldIID changes, so passing oldIID 0 fills the first
            // empty slot. If no slot matches, nothing changes and no refresh runs.
            if (self.EmblemSlot1 == oldIID) self.EmblemSlot1 = newIID;
            else if (self.EmblemSlot2 == oldIID) self.EmblemSlot2 = newIID;
            else if (self.EmblemSlot3 == oldIID) self.EmblemSlot3 = newIID;
            else if (self.EmblemSlot4 == oldIID) self.EmblemSlot4 = newIID;
            else return;
            self.RefreshUnitAttr();
        }

        public static void RefreshAllEquips(this UnitEns self) => self.RefreshUnitAttr();

        public static void RefreshAwaken(this UnitEns self) => self.RefreshUnitAttr();

        public static void RefreshHoly(this UnitEns self) => self.RefreshUnitAttr();

        /// <summary>
        /// 单位数据变了：重算战力，通知客户端刷新该英雄
        /// </summary>
        public static void RefreshUnitAttr(this UnitEns self)
        {
            self.RefreshPower();
            self.SetDirty();
            self.Domain?.Player?.AddExtraMessage(MsgType.HeroData, self.IID);
        }

        /// <summary>
        /// 战力：单位的出战数据（等级、品质、觉醒、装备、纹章、圣物等级）在不打仗的战场里建出的战斗属性的战力。
        /// 变了时记下，并连到英雄战力记录与队伍战力
        /// </summary>
        public static void RefreshPower(this UnitEns self)
        {
            DData info = self.GetReadOnlyData().CopyData();
            // HolyItemLv is clamped to at least 0, and is 0 when the domain has no player.
            info.SetInt("HolyItemLv", Math.Max(0, self.Domain.Player?.GetHolyItemLevel(self.UnitId) ?? 0));
            BaseBattleField field = new BaseBattleField();
            // The field and team exist only to derive stats and are disposed right after the power
            // is read.
            field.Awake(BattleType.None, null);
            TeamData team = new TeamData();
            team.Awake(field, BattleCamp.Player, new DData("SlotInfos", new List<DData> { info }));
            // The single slot info passed in becomes unit 0.
            long power = team.UnitDatas[0].Power.Power;
            team.Dispose();
            field.Dispose();
            // Unchanged power returns early, so neither the max record nor the change action
            // fires.
            if (power == self.Power)
            {
                return;
            }
            self.Power = power;
            self.Domain.TrySetMaxHeroPower(self);
            PowerModifiableValue.s_ChangeUnitAction?.Invoke(self.Domain, self.IID);
        }
    }
}
