/*
 * Runs an Abyss battle for the player. FillData reads a level, a number, a list of attribute boost
 * ids and a spell id from the saved DData, and OnEnterBattle logs those four values, runs the base
 * entry, fixes the battle time, then applies them. Each distinct boost id is applied once per
 * player-camp team, with its value scaled by how often the id occurs in the list. A positive spell
 * id is added as a skill on the player team's castle.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class AbyssBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.Abyss;
        public int Level { get; set; }
        public int No { get; set; }

        public override TeamType TeamType => TeamType.CrazyAfker;
        public override bool BeforeBattleResult => true;
        public List<int> AttrUpList { get; set; }
        public int Spell { get; set; }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("lv", this.Level);
            FillLogDb.SetInt("no", this.No);
            FillLogDb.Set("attrs", AttrUpList);
            FillLogDb.SetInt("spell", Spell);
            
            base.OnEnterBattle();
            // Set after the base entry, so 180 is the value that stays whatever the base assigned;
            // the boosts and spell are applied only after both steps.
            this.BattleTime = 180;
            RefreshAttrs();
            RefreshSpell();
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            Level = data.QueryInt("lv");
            No = data.QueryInt("no");
            AttrUpList = data.QueryIntList("attrs");
            Spell = data.QueryInt("spell");
        }

        private void RefreshAttrs()
        {
            if(AttrUpList == null || AttrUpList.Count <=0)
            {
                return;
            }

            // Counts each id, so [305, 305, 7] gives {305: 2, 7: 1}.
            Dictionary<int, int> AttrUp = new Dictionary<int, int>();
            for (int i = 0; i < AttrUpList.Count; i++)
            {
                int item = AttrUpList[i];
                if (!AttrUp.ContainsKey(item))
                {
                    AttrUp[item] = 0;
                }
                AttrUp[item]++;
            }

            var teams = GetCampTeams(BattleCamp.Player);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if(team != null)
                    {
                        // Each team works on its own copy because ids are removed from it as they
                        // are applied. The first occurrence of an id in AttrUpList takes the whole
                        // count and later repeats find the id gone, so each id is applied once per
                        // team.
                        Dictionary<int, int> teamAttrUp = new Dictionary<int, int>(AttrUp);
                        for (int j = 0; j < AttrUpList.Count; j++)
                        {
                            int item = AttrUpList[j];
                            if (teamAttrUp.ContainsKey(item))
                            {
                                int count = teamAttrUp[item];
                                teamAttrUp.Remove(item);

                                // Ids of zero or below are skipped. The hundreds part picks a job:
                                // 305 gives jobId 3, config row 105 and a key prefixed with
                                // UnitJob 3's name; 7 gives jobId 0, config row 7 and the prefix
                                // "Hero". Job ids with the same last two digits, such as 205 and
                                // 305, read the same config row.
                                if(item > 0)
                                {
                                    int jobId = item / 100;
                                    item = item % 100;
                                    AbyssAttrConfig ab = AbyssAttrConfigCategory.Instance.Get(item + (jobId > 0 ? 100 : 0));
                                    if(ab != null)
                                    {
                                        string key = ab.Key;
                                        if(jobId > 0)
                                        {
                                            key = ((UnitJob)jobId).ToString() + key;
                                        }
                                        else
                                        {
                                            key = "Hero" + key;
                                        }

                                        // The config value is multiplied by the occurrence count,
                                        // so 305 listed twice adds twice its value.
                                        Fix64 addValue = ab.Value* count;
                                        SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, key, addValue, 37);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RefreshSpell()
        {
            // Zero or negative means no spell, so the castle gets no extra skill.
            if (Spell <= 0)
            {
                return;
            }
            PlayerTeam.Castle.AddSkill(Spell);
        }
    }
}
