/*
 * Shield ledger for one unit, keyed by the id of the buff that grants each shield. Shields holds
 * each buff's capacity, RemainShields what is left of it, and ShieldIds the order in which buff
 * ids were first registered, which is also the order that damage and steals draw them down.
 * TotalShield and TotalRemainShield are running sums kept beside them. UpdateShields and the fill
 * methods add amounts, while CostShield, StealShields, ClearShields and RemoveShield take them
 * away and publish "RefreshShield" with the owner's id. Entries are zeroed, never removed, until
 * Dispose hands the collections back to their pools.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class UnitShieldData : Pool<UnitShieldData>
    {
        /// <summary>
        /// Running sums beside the per-buff dictionaries. TotalShield is reset to 0 whenever
        /// TotalRemainShield reaches 0 after damage, a steal or ClearShields, so it can then differ
        /// from the sum of Shields.
        /// </summary>
        private int m_TotalShield;
        private int m_TotalRemainShield;

        private UnitData m_UnitData;
        
        private Dictionary<long, int> Shields;
        private Dictionary<long, int> RemainShields;
        /// <summary>
        /// Registration order of buff ids; each id is added once, the first time UpdateShields sees
        /// it.
        /// </summary>
        private LongArray ShieldIds;
        
        public int TotalShield
        {
            get
            {
                return m_TotalShield;
            }
            set
            {
                m_TotalShield = value;
            }
        }
        public int TotalRemainShield
        {
            get
            {
                return m_TotalRemainShield;
            }
            set
            {
                m_TotalRemainShield = value;
            }
        }
        private static UnitShieldData Create()
        {
            return Take();
        }
        public static UnitShieldData Create(UnitData unitData)
        {
            UnitShieldData data = Create();
            data.m_UnitData = unitData;
            return data;
        }
        /// <summary>
        /// Hands back the three lazily created collections and zeroes the totals, so the instance
        /// holds no shield state when it goes back to the pool.
        /// </summary>
        public override void Dispose()
        {
            m_UnitData = null;
            if(Shields!=null)
            {
                Pools.Release(Shields);
                Shields = null;
            }
            if (RemainShields != null)
            {
                Pools.Release(RemainShields);
                RemainShields = null;
            }
            if (ShieldIds != null)
            {
                ShieldIds.Dispose();
                ShieldIds = null;
            }
            m_TotalShield = 0;
            m_TotalRemainShield = 0;

            base.Dispose();
        }

        /// <summary>
        /// Adds value to a buff's capacity, or removes from it when negative. The collections are
        /// created on first use, and a new id is appended to ShieldIds.
        /// </summary>
        public void UpdateShields(long buffId, int value)
        {
            if (Shields == null)
            {
                Shields = Pools.GetDict<long, int>();
            }
            if (RemainShields == null)
            {
                RemainShields = Pools.GetDict<long, int>();
            }
            if (ShieldIds == null)
            {
                ShieldIds = LongArray.Create();
            }
            

            if (!Shields.ContainsKey(buffId))
            {
                Shields[buffId] = 0;
            }
            if (!RemainShields.ContainsKey(buffId))
            {
                RemainShields[buffId] = 0;
                ShieldIds.Add(buffId);
            }

            
            int preValue = Shields[buffId];
            
            // A cut cannot take capacity below zero: with 50 held, -80 becomes -50 and the
            // capacity ends at 0.
            if (value < 0 && value < -preValue)
            {
                value = -preValue;
            }

            Shields[buffId] += value;
            TotalShield += value;
            
            // Gains raise the remaining amount by the same value. Cuts lower it only when it now
            // exceeds capacity: remaining 30 with capacity cut to 20 drops remaining to 20 and
            // TotalRemainShield by 10.
            if (value > 0)
            {
                RemainShields[buffId] += value;
                TotalRemainShield += value;   
            }
            else
            {
                if (RemainShields[buffId] > Shields[buffId])
                {
                    TotalRemainShield -= RemainShields[buffId];
                    RemainShields[buffId] = Shields[buffId];
                    TotalRemainShield += RemainShields[buffId];
                }
            }

            if (m_UnitData != null)
            {
                m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
            }
        }

        /// <summary>
        /// Returns how much of the damage gets through the shields. With isReal false the result is
        /// worked out without consuming shields, disposing buffs or spending the attacker's
        /// one-shot bonus. damageType selects a skill's extra shield damage.
        /// </summary>
        public int CostShield(int damage, SubUnit unit, SubUnit fromUnit,bool isReal = true, long damageType = 0)
        {
            // Zero or negative damage is returned unchanged, and the attacker's one-shot bonus
            // stays in place.
            if (damage <= 0)
            {
                return damage;
            }
            //是否有护盾
            bool hasShield = RemainShields != null && RemainShields.Count > 0;
            //是否有城堡护盾
            SubUnit castle = unit.Castle;
            // Count checks entries, and entries are zeroed rather than removed, so a shield that
            // is used up still counts here; the draw-down below skips zero entries. The castle's
            // shields are considered only for targets flagged IsCastleTarget.
            if (!hasShield && unit.IsCastleTarget)
            {
                hasShield = castle != null && castle.UnitData.Shield.RemainShields != null && castle.UnitData.Shield.RemainShields.Count > 0;
            }
            
            if(hasShield)
            {
                int oldDamage = damage;
                int oldTotalRemain = TotalRemainShield;
                
                //护盾伤害
                Fix64 ShieldDamage = Fix64.zero;
                // Extra shield damage adds up the attacker's AtkShieldDamage and one-shot
                // OnceShieldAdd, the target's ShieldMagicHurt against magic attackers, and the
                // skill's configured ShieldDamage when damageType is at least 9999999 and the
                // skill is usable.
                if (fromUnit != null)
                {
                    if (fromUnit.UnitData != null)
                    {
                        ShieldDamage += fromUnit.UnitData.AtkShieldDamage;
                        ShieldDamage += fromUnit.UnitData.BattleData.OnceShieldAdd;
                        if (fromUnit.UnitData.AtkType == AtkType.Magic)
                        {
                            ShieldDamage += unit.UnitData.UnitAttr.Get("ShieldMagicHurt");
                        }
                    }
                }
                if(damageType >= 9999999 && !unit.BattleField.UnAvailableSkill(damageType))
                {
                    ShieldDamage += unit.BattleField.SkillRelease.Get(damageType).QueryFix64("ShieldDamage");
                }
                Fix64 ReduceShieldDamage = unit.UnitData.ShieldDamageReduce;
                bool extraShield = ShieldDamage > Fix64.zero || ReduceShieldDamage > Fix64.zero;

                //增伤
                if (extraShield)
                {
                    // Scales damage by 1 + ShieldDamage - ShieldDamageReduce: 100 damage with 0.5
                    // extra and 0.2 reduction becomes 130.
                    damage = (damage * (1 + ShieldDamage - ReduceShieldDamage)).int_value;
                }
                // A castle target's damage is drawn from the castle's shields first, then from the
                // unit's own.
                if (unit.IsCastleTarget && castle!=null)
                {
                    if (damage > 0)
                    {
                        damage = castle.UnitData.Shield.CostRemainShields(damage, castle, fromUnit, isReal);
                    }
                }
                damage = CostRemainShields(damage, unit, fromUnit, isReal);
                if (damage > 0)
                {
                    if (extraShield)
                    {
                        // Converts the leftover back from the scaled amount, and the long cast
                        // keeps the product from overflowing int. Example: 100 damage scaled to
                        // 130, no castle shields and 100 of the unit's own remaining leaves 30,
                        // which gives 100 * 30 / 130 = 23. oldTotalRemain is the unit's own total,
                        // taken before any castle draw.
                        damage = MathUtil.Long2Int((long) oldDamage * damage / (oldTotalRemain + damage));
                    }
                }
            }

            //获得一次性 伤害
            if (isReal)
            {
                // On a real hit, a living attacker's OnceShieldAdd is spent whether or not any
                // shield was present.
                if (fromUnit != null)
                {
                    if (!fromUnit.IsDie)
                    {
                        fromUnit.UnitData.BattleData.OnceShieldAdd = Fix64.zero;
                    }
                }
            }
            return damage;
        }

        /// <summary>
        /// Draws damage from shields in ShieldIds order and returns what is left. Nothing is
        /// changed or published when isReal is false.
        /// </summary>
        private int CostRemainShields(int damage, SubUnit unit, SubUnit fromUnit, bool isReal = true)
        {
            if (RemainShields != null && RemainShields.Count > 0 && damage > 0)
            {
                bool isChange = false;
                bool isLand = true;
                bool isPhysics = true;
                int floor = 1;
                // With no attacker, the hit is treated as coming from a land, physical, floor 1
                // attacker.
                if (fromUnit != null && fromUnit.UnitData != null)
                {
                    isLand = fromUnit.UnitData.Site != UnitSite.Air;
                    isPhysics = fromUnit.UnitData.AtkType != AtkType.Magic;
                    floor = fromUnit.UnitData.Floor;
                }

                if (ShieldIds != null)
                {
                    for (int i = 0; i < ShieldIds.Count; i++)
                    {
                        long buffId = ShieldIds[i];
                        if (damage <= 0)
                        {
                            break;
                        }
                        if (RemainShields.ContainsKey(buffId) && RemainShields[buffId] > 0)
                        {
                            // A shield whose buff is missing or disposed is skipped and keeps its
                            // remaining amount.
                            BuffData buff = unit.BuffComponent?.GetBuff(buffId);

                            if (buff != null && !buff.IsDisposed)
                            {
                                BuffType type = buff.Config.BuffType;
                                
                                // Type filters: sky and high shields ignore land attackers, and
                                // magic and physics shields both ignore physical attackers. Floor
                                // shields take only attackers on their floor, and a high shield
                                // also needs floor 3, so it stops only air attackers on floor 3.
                                if ((type == BuffType.SkyShield || type == BuffType.HighShield) && isLand) continue;
                                if ((type == BuffType.MagicShield  || type == BuffType.PhysicsShield) && isPhysics) continue;
                                if (type == BuffType.Floor1Shield && floor != 1) continue;
                                if (type == BuffType.Floor2Shield && floor != 2) continue;
                                if ((type == BuffType.Floor3Shield || type == BuffType.HighShield) && floor != 3) continue;
                                
                                isChange = true;
                                // Only a strictly larger shield absorbs the rest and stops the
                                // loop. An exact match falls through, so 40 damage on a 40 shield
                                // leaves 0 damage and disposes the buff.
                                if (RemainShields[buffId] > damage)
                                {
                                    if (isReal)
                                    {
                                        RemainShields[buffId] -= damage;
                                        TotalRemainShield -= damage;
                                    }
                                    damage = 0;
                                    break;
                                }

                                damage -= RemainShields[buffId];
                                if (isReal)
                                {
                                    TotalRemainShield -= RemainShields[buffId];
                                    RemainShields[buffId] = 0;
                                    buff.Dispose();
                                }

                            }
                        }

                    }
                }
                // Resets TotalShield once nothing remains, and publishes only if some shield
                // actually took damage.
                if (isReal)
                {
                    if (TotalRemainShield == 0)
                    {
                        TotalShield = 0;
                    }
                    if (isChange)
                    {
                        if (m_UnitData != null)
                        {
                            m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                        }
                    }
                }
            }
            return damage;
        }
        /// <summary>
        /// Moves a share of each shield from unit to the attacker, limited by a cooldown stored in
        /// the attacker's BattleData.
        /// </summary>
        public void StealShields(SubUnit unit, SubUnit fromUnit)
        {
            if(fromUnit == null || unit == null || fromUnit.IsDie)
            {
                return;
            }

            Fix64 StealPercent = fromUnit.UnitData.ShieldSteal;
            // A negative steal rate counts as 0, so nothing is taken.
            StealPercent = Fix64.Max(Fix64.zero, StealPercent);
            if (StealPercent > Fix64.zero)
            {
                if (RemainShields != null && RemainShields.Count > 0)
                {
                    // The stored value is the time the cooldown ends, so a value still ahead of
                    // FixedTime blocks the steal.
                    if (fromUnit.BattleData.QueryFix64("StealShieldInteval") > fromUnit.BattleField.FrameTimer.FixedTime)
                    {//cd中
                        return;
                    }
                    
                    bool isChange = false;
                    int steal = 0;
                    if (ShieldIds != null)
                    {
                        for (int i = 0; i < ShieldIds.Count; i++)
                        {
                            long buffId = ShieldIds[i];
                            if (RemainShields.ContainsKey(buffId) && RemainShields[buffId] > 0)
                            {
                                BuffData buff = unit.BuffComponent.GetBuff(buffId);
                                if (buff != null)
                                {
                                    // The stolen amount is truncated, so 80 remaining at a 0.25
                                    // rate gives 20. A rate above 1 still removes no more than
                                    // what remains.
                                    int realValue = (RemainShields[buffId]*StealPercent).int_value;
                                    if (realValue > 0)
                                    {
                                        int remainValue = realValue;
                                        if (remainValue > RemainShields[buffId])
                                        {
                                            remainValue = RemainShields[buffId];
                                        }

                                        RemainShields[buffId] -= remainValue;
                                        TotalRemainShield -= remainValue;

                                        isChange = true;
                                        steal += realValue;

                                        if (buff.Config.BuffType == BuffType.MagicShield ||
                                            buff.Config.BuffType == BuffType.PhysicsShield)
                                        {
                                            //用临时的buffData获得fixScale,动态更新给偷的unit加护盾
                                            BuffData tmp = BuffData.Create(buff.Config, null);
                                            tmp.Id = fromUnit.BattleField.IDGenerater.Get();
                                            tmp.Value = realValue;
                                            tmp.DamagePercent = Fix64._one;
                                            SingleComponent<BuffHelper>.Instance.AddBuff(
                                                tmp,
                                                fromUnit, fromUnit, false);
                                            tmp.Dispose();
                                        }
                                        else
                                        {
                                            // Other shield types reuse the helper's shared Shield
                                            // template, overwriting its id, value and duration
                                            // each time; the duration is copied from the source
                                            // buff.
                                            BuffData shield = SingleComponent<BuffHelper>.Instance.Shield;
                                            shield.Id = fromUnit.BattleField.IDGenerater.Get();
                                            shield.Value = realValue;
                                            shield.LastTime = buff.LastTime;
                                            SingleComponent<BuffHelper>.Instance.AddBuff(shield,
                                                fromUnit, fromUnit, false);
                                        }


                                        // A drained shield's buff is disposed, but its zeroed
                                        // entry stays in the dictionaries.
                                        if (RemainShields[buffId] == 0)
                                        {
                                            buff.Dispose();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (isChange)
                    {
                        if (!fromUnit.IsDie)
                        {
                            // Starts the next cooldown at now plus CommonConfig.StealShieldCd;
                            // this is skipped if the attacker is dead.
                            fromUnit.BattleData.SetOther("StealShieldInteval", fromUnit.BattleField.FrameTimer.FixedTime+CommonConfig.StealShieldCd);
                        }
                        if (TotalRemainShield == 0)
                        {//防止护盾归0
                            TotalShield = 0;
                        }
                        if (m_UnitData != null)
                        {
                            m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties every shield's remaining amount and disposes the matching buffs when unit has a
        /// buff component. Capacities in Shields are left as they are.
        /// </summary>
        public void ClearShields(SubUnit unit)
        {
            
            if (RemainShields != null && RemainShields.Count > 0)
            {
                bool isChange = false;
                if (ShieldIds != null)
                {
                    for (int i = 0; i < ShieldIds.Count; i++)
                    {
                        long buffId = ShieldIds[i];
                        if (RemainShields.ContainsKey(buffId) && RemainShields[buffId] > 0)
                        {
                            isChange = true;
                            TotalRemainShield -= RemainShields[buffId];
                            RemainShields[buffId] = 0;
                            if (unit != null && unit.BuffComponent != null)
                            {
                                BuffData buff = unit.BuffComponent.GetBuff(buffId);
                                buff?.Dispose();
                            }
                        }
                    }
                }

                if (TotalRemainShield == 0)
                {//防止护盾归0
                    TotalShield = 0;
                }

                if (isChange)
                {
                    // Publishes only for a unit with a positive Id, and uses the owner's id rather
                    // than unit's.
                    if (unit != null && unit.Id > 0)
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Remaining amount for a buff, or 0 if it was never registered.
        /// </summary>
        public int GetShield(long buffId)
        {
            if (RemainShields != null)
            {
                if (RemainShields.ContainsKey(buffId))
                {
                    return RemainShields[buffId];
                }
            }

            return 0;
        }

        /// <summary>
        /// Capacity for a buff, or 0 if it is unknown.
        /// </summary>
        public int GetTotalShield(long buffId)
        {
            if (Shields != null)
            {
                if (Shields.ContainsKey(buffId))
                {
                    return Shields[buffId];
                }
            }

            return 0;
        }
        /// <summary>
        /// Refills a registered shield to its capacity and returns the amount added, so capacity
        /// 100 with 35 left adds 65. An unregistered id returns 0 and changes nothing.
        /// </summary>
        public int FillAllShield(long buffId, SubUnit unit)
        {
            int fillValue = 0;
            if (RemainShields != null)
            {
                if (RemainShields.ContainsKey(buffId))
                {
                    int remainValue = GetShield(buffId);
                    int totalValue = GetTotalShield(buffId);
                    fillValue = totalValue - remainValue;

                    RemainShields[buffId] = totalValue;
                    TotalRemainShield += fillValue;

                    if (m_UnitData != null)
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);

                        // The log line is written only when battle logging is on and an owner is
                        // set.
                        if (GlobalConstant.PrintBattleLog)
                        {
                            unit.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(unit.UnitId)}]补充护盾: {fillValue} = [总:{totalValue}] - [剩余:{remainValue}]]",
                                unit.IsEnemy);
                        }
                    }
                }
            }
            return fillValue;
        }
        /// <summary>
        /// Tops a shield up to value and returns what was added: 30 left with value 50 fills 20,
        /// while 60 left adds nothing and returns 0. An unregistered id, or no shields at all,
        /// registers a new shield whose capacity and remaining amount are both value.
        /// </summary>
        public int FillTargetShield(long buffId, int value)
        {
            int fillValue = value;
            if (RemainShields != null && RemainShields.TryGetValue(buffId, out int shield))
            {
                fillValue = value - shield;
                if (fillValue > 0)
                {
                    FillShield(buffId, fillValue);
                }
                else
                {
                    fillValue = 0;
                }
            }
            else
            {
                UpdateShields(buffId, fillValue);
            }
            return fillValue;
        }

        /// <summary>
        /// Adds to the remaining amount, but only for a registered id. When remaining passes
        /// capacity, capacity and TotalShield rise to match: capacity 100 with 90 left and a fill
        /// of 30 gives 120 for both and raises TotalShield by 20. A negative value lowers remaining
        /// without touching capacity.
        /// </summary>
        public void FillShield(long buffId, int value)
        {
            if (RemainShields != null)
            {
                if (RemainShields.ContainsKey(buffId))
                {
                    RemainShields[buffId] += value;
                    TotalRemainShield += value;
                    if (Shields != null && Shields.ContainsKey(buffId))
                    {
                        int addShield = RemainShields[buffId] - Shields[buffId];
                        if (addShield > 0)
                        {
                            TotalShield += addShield;
                            Shields[buffId] = RemainShields[buffId];
                        }
                    }

                    if (m_UnitData != null)
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes a buff's capacity and remaining amount while keeping its entries, and returns the
        /// remaining amount from before the removal.
        /// </summary>
        public int RemoveShield(long buffId)
        {
            int removeShield = 0;
            int remainShield = 0;
            if (Shields != null)
            {
                if (Shields.ContainsKey(buffId))
                {
                    removeShield = Shields[buffId];
                    TotalShield -= removeShield;
                    Shields[buffId] = 0;
                }
            }
            if (RemainShields != null)
            {
                if (RemainShields.ContainsKey(buffId))
                {
                    remainShield = RemainShields[buffId];
                    RemainShields[buffId] = 0;
                    TotalRemainShield -= remainShield;

                    if (m_UnitData != null)
                    {
                        m_UnitData.BattleField.MsgManager.Publish("RefreshShield", m_UnitData.Id);
                    }
                }
            }

            // removeShield becomes the larger of capacity and remaining, so CostShield in the
            // trigger data is how much had been used: capacity 100 with 30 left reports 30
            // remaining and 70 cost. The trigger also fires for an unknown id, with 0 for both
            // amounts.
            if (removeShield < remainShield)
            {
                removeShield = remainShield;
            }
            m_UnitData?.SubUnit?.SkillComponent?.OnTriggerSkill(RefTriggerType.ShieldChange, null, new DData($"RemoveShieldBuffId", buffId, "RemainShield", remainShield, "CostShield", removeShield - remainShield));

            if (m_UnitData != null)
            {
                //除所有buff中 以自己为释放者的护盾buff
                SingleComponent<BuffHelper>.Instance.ReleaseBuff(m_UnitData.BattleField, m_UnitData.Id, 0, MethodTriggerType.RemoveShield);
            }
            
            return remainShield;
        }

        /// <summary>
        /// True if some shield with an amount left belongs to a buff that has an empty Effect and
        /// is not marked SpecialShieldBuff. The check runs in ShieldIds order and stops at the
        /// first match.
        /// </summary>
        public bool ExistCommonShield(SubUnit unit)
        {
            if (ShieldIds != null)
            {
                for (int i = 0; i < ShieldIds.Count; i++)
                {
                    long buffId = ShieldIds[i];
                    if (RemainShields != null && RemainShields.ContainsKey(buffId) && RemainShields[buffId] > 0)
                    {
                        BuffData buff = unit.BuffComponent.GetBuff(buffId);
                        if (buff != null && string.IsNullOrEmpty(buff.Effect) && !buff.SpecialShieldBuff)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
