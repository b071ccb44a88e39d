/*
 * Runs batch battle simulations through BattleServerComponent.DoCheck and writes one CSV row per
 * fight under a fixed folder. Each public entry rebuilds the unit pools with CreateList. It then
 * walks every level id from the start level to the config MaxId, every guard combination and its
 * orderings, and every charger set. For each, it builds a team with GetTeamData and hands it to a
 * per-team battle loop. The shared fields m_IsTest, m_Index and m_Stop let only one run proceed at
 * a time, count progress, and let Stop end a run at its next check. GetCsvHead and GetCsv walk the
 * unit config in the same order, so header and rows line up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ETModel;

namespace ETHotfix
{
    public class BattleServerTestComponent: SingleComponent<BattleServerTestComponent>
    {
        /// <summary>
        /// Set when a run starts and cleared when it finishes, stops, or rejects its start level;
        /// while set, every entry method logs and returns at once.
        /// </summary>
        private bool m_IsTest;
        /// <summary>
        /// 1-based count of team runs (one per call of a *Start method), used for progress logs and
        /// as the CSV Id column, so all rows from one team's run share an Id.
        /// </summary>
        private ulong m_Index;
        /// <summary>
        /// Expected final value of m_Index, computed before the loops; it is only shown in progress
        /// logs.
        /// </summary>
        private ulong m_MaxIndex;

        /// <summary>
        /// Guard ids from config rows without a fixed slot; this pool feeds the guard combinations.
        /// </summary>
        private List<int> m_Guard = new();
        /// <summary>
        /// Charger ids from config rows without a fixed slot; this pool feeds m_ChargerPerm.
        /// </summary>
        private List<int> m_Charger = new();

        /// <summary>
        /// Start level id after clamping to at least 1; the level loops begin here.
        /// </summary>
        private int m_LvId;

        /// <summary>
        /// Each entry holds free guard ids sized 6 minus the fixed guard slots. When all six slots
        /// are fixed, it holds a single one-element placeholder instead.
        /// </summary>
        private List<int[]> m_GuardComb = new();
        /// <summary>
        /// Filled from PermutationHelper.GetCombination with sets sized 2 minus the fixed charger
        /// slots. Entries are used as given, with no further reordering.
        /// </summary>
        private List<int[]> m_ChargerPerm = new();

        /// <summary>
        /// Slot number to fixed guard id; if two config rows name the same slot, the later row
        /// wins.
        /// </summary>
        private Dictionary<int, int> m_GuardSlot = new();
        /// <summary>
        /// Slot number to fixed charger id, filled the same way as m_GuardSlot.
        /// </summary>
        private Dictionary<int, int> m_ChargerSlot = new();

        /// <summary>
        /// Polled by every loop; once true, the run closes its file and ends at the next check.
        /// </summary>
        private bool m_Stop;

        public void Awake()
        {
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
        }

        /// <summary>
        /// Only raises the flag. A battle already awaited still finishes, and the loops exit at
        /// their next m_Stop check.
        /// </summary>
        public void Stop()
        {
            m_Stop = true;
        }

        /// <summary>
        /// Fire-and-forget (async void), so callers cannot await it or observe its exceptions. It
        /// plays stage battles for every team at every level from startLevel to the config MaxId.
        /// </summary>
        public async void NormalBattle(int startLevel)
        {
            if (m_IsTest)
            {
                Log.Error(@"正在进行测试");
                return;
            }

            m_IsTest = true;
            m_Index = 1;
            m_Stop = false;
            // For example, a startLevel of 0 or -3 starts at level 1.
            m_LvId = Math.Max(1, startLevel);

            int maxId = HeroBattleTestLevelConfigCategory.Instance.MaxId;
            // The flag must be cleared here, or every later start would be refused.
            if (m_LvId > maxId)
            {
                m_IsTest = false;
                Log.Error(@"当前输入等级超过配置表中等级");
                return;
            }

            // Must run before the counts below, since they read the lists this call rebuilds.
            await CreateList();

            // arrangement = (6 - fixed guard slots)!, the number of orderings of one free-guard
            // set. For example, 2 fixed slots gives 4! = 24; 6 fixed slots skips the loop and
            // leaves 1.
            int arrangement = 1;
            for (int i = 1; i <= 6 - m_GuardSlot.Count; i++)
            {
                arrangement *= i;
            }

            // Team runs per level. For example, 10 guard combinations × 24 orderings × 3 charger
            // sets = 720. With start level 2 and MaxId 5, m_MaxIndex = 4 × 720 = 2880.
            ulong count = (ulong)m_GuardComb.Count * (ulong)arrangement * (ulong)m_ChargerPerm.Count;
            m_MaxIndex = (ulong)(maxId - m_LvId + 1) * count;

            // Added to every file name so each run writes its own files.
            int startTime = DateMgr.Game.Now;
            
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(@"e:\HeroBattleTest"); 
            Log.Error($"开始主线测试 英灵组合数：{m_GuardComb.Count} 先锋排列数：{m_ChargerPerm.Count} 队伍排列数：{count} 预计进度：{m_MaxIndex}");
            for (int lv = m_LvId; lv <= maxId; lv++)
            {
                for (int i = 0; i < m_GuardComb.Count; i++)
                {
                    // One file per level and guard-combination index i, holding the rows of all
                    // its orderings and charger sets.
                    string filePath = $@"e:\HeroBattleTest\Normal_Lv{lv}_{i}_{startTime}.csv";
                    using FileStream fs = File.Open(filePath, FileMode.OpenOrCreate);
                    // OpenOrCreate keeps existing bytes, so the file is truncated before the
                    // header is written.
                    fs.SetLength(0);
                    using StreamWriter sw = new(fs);
                    
                    sw.WriteLine(GetCsvHead());
                    
                    int[] guardComb = m_GuardComb[i];
                    // Every ordering is tried because the array index decides which robot slot a
                    // guard takes in GetTeamData.
                    List<int[]> guardPerm = PermutationHelper.GetAllPermutation(guardComb);
                    for (int j = 0; j < guardPerm.Count; j++)
                    {
                        int[] guardPermArr = GetGuardArr(guardPerm[j]);
                        for (int k = 0; k < m_ChargerPerm.Count; k++)
                        {
                            // Checked between teams; the writer is closed before the stream so its
                            // buffered rows reach the file.
                            if (m_Stop)
                            {
                                sw.Close();
                                fs.Close();
                                m_IsTest = false;
                                Log.Error("已停止");
                                return;
                            }
                            
                            int[] chargerPermArr = GetChargerArr(m_ChargerPerm[k]);
                            // A fresh team is built for each charger set, combining the current
                            // guard ordering with that set.
                            DData teamData = GetTeamData(lv, guardPermArr, chargerPermArr, TeamType.Normal);
                            await NormalStart(teamData, guardPermArr, chargerPermArr, sw, lv);
                            
                            // Advanced only after the team's whole chapter run, so every row of
                            // that run carries the same Id.
                            m_Index++;
                        }
                    }

                    sw.Close();
                    fs.Close();
                }
            }

            m_IsTest = false;
            Log.Error("已结束");
        }

        /// <summary>
        /// Plays stage battles for one team, starting at chapter 1 level 1 and moving forward on
        /// each win. It ends when the chapter counter reaches MaxBattleChapter, after three losses
        /// in a row, or on stop. Each battle writes one CSV row.
        /// </summary>
        private async ETTask NormalStart(DData teamData, int[] guardPermArr, int[] chargerPermArr, StreamWriter sw, int lv)
        {
            int battleChapter = 1;
            int battleLevel = 1;
            int loseCount = 0;
            string guardStr = string.Empty;
            // Ids are joined with trailing spaces, e.g. [3,5] becomes "3 5 ", so the list stays in
            // one CSV cell.
            for (int i = 0; i < guardPermArr.Length; i++)
            {
                guardStr += $"{guardPermArr[i]} ";
            }
            
            string chargerStr = string.Empty;
            for (int i = 0; i < chargerPermArr.Length; i++)
            {
                chargerStr += $"{chargerPermArr[i]} ";
            }
            
            while (true)
            {
                // A stop here returns without writing a row for the pending battle.
                if (m_Stop)
                {
                    return;
                }
                
                Log.Error($"开始测试 进度：{m_Index}/{m_MaxIndex} 等级：{lv} 章节：{battleChapter} 关卡{battleLevel} 英灵：{guardStr} 先锋：{chargerStr}");
                // teamData already wraps its content under "team" (see GetTeamData), so the
                // request nests it a second time under "team".
                DData battleData = new DData("team", teamData);
                battleData.SetInt("type", (int)BattleServer.FightDataType.FightData_Stage);
                
                // A new seed for each battle, written into the row next to its result.
                long seed = IdGenerater.GenerateId();
                battleData.SetLong("seed", seed);
                battleData.SetData("fill", new DData
                {
                    { "cpt", battleChapter },
                    { "lv", battleLevel }
                });
                // The enemy is sent as only a TeamType value of 998 with no slot list.
                DData enemyTeam = new DData
                {
                    { "team", new DData
                    {
                        {"TeamType", 998}
                    }}
                };
                battleData.SetData("eteam", enemyTeam);
                DData result = await BattleServerComponent.Instance.DoCheck(battleData);

                // The win flag and the "self" damage list under "stat" are the only result fields
                // read.
                bool isWin = result.QueryBoolean("iswin");
                List<DamageInfo> damageInfos = result.QueryData("stat").QueryList<DamageInfo>("self");

                sw.WriteLine(GetCsv(battleChapter.ToString(), battleLevel.ToString(), isWin, guardStr, chargerStr, seed, damageInfos));
                
                Log.Error($"是否胜利{isWin}");
                
                // A win resets the loss streak and moves to the next level. Past the chapter's
                // level count, it rolls to level 1 of the next chapter. For example, if chapter 1
                // has 10 levels, winning level 10 makes battleLevel 11 > 10, so the next battle is
                // chapter 2 level 1.
                if (isWin)
                {
                    loseCount = 0;
                    battleLevel++;

                    int levelNum = SingleComponent<LevelHelper>.Instance.GetLevelNum(battleChapter);
                    if (battleLevel > levelNum && battleChapter < SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                    {
                        battleChapter++;
                        battleLevel = 1;
                    }
                }
                else
                {
                    loseCount++;
                }
                
                // Runs after the advance step. Once a roll-over brings the chapter to
                // MaxBattleChapter, the loop ends, so battles are only fought while the chapter is
                // below that value.
                if (battleChapter >= SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                {
                    Log.Error($"通关跳出");
                    break;
                }

                // Only consecutive losses count, since any win resets loseCount to 0.
                if (loseCount >= 3)
                {
                    Log.Error($"失败跳出{loseCount}");
                    break;
                }
            }
        }

        /// <summary>
        /// Same structure, counts and stop handling as NormalBattle, but it writes Tower_ files and
        /// runs TowerStart for each team.
        /// </summary>
        public async void TowerBattle(int startLevel)
        {
            if (m_IsTest)
            {
                Log.Error(@"正在进行测试");
                return;
            }

            m_IsTest = true;
            m_Index = 1;
            m_Stop = false;
            m_LvId = Math.Max(1, startLevel);

            int maxId = HeroBattleTestLevelConfigCategory.Instance.MaxId;
            if (m_LvId > maxId)
            {
                m_IsTest = false;
                Log.Error(@"当前输入等级超过配置表中等级");
                return;
            }

            await CreateList();

            int arrangement = 1;
            for (int i = 1; i <= 6 - m_GuardSlot.Count; i++)
            {
                arrangement *= i;
            }

            ulong count = (ulong)m_GuardComb.Count * (ulong)arrangement * (ulong)m_ChargerPerm.Count;
            m_MaxIndex = (ulong)(maxId - m_LvId + 1) * count;

            int startTime = DateMgr.Game.Now;

            Directory.CreateDirectory(@"e:\HeroBattleTest"); 
            Log.Error($"开始黑潮测试 英灵组合数：{m_GuardComb.Count} 先锋排列数：{m_ChargerPerm.Count} 队伍排列数：{count} 预计进度：{m_MaxIndex}");
            for (int lv = m_LvId; lv <= maxId; lv++)
            {
                for (int i = 0; i < m_GuardComb.Count; i++)
                {
                    string filePath = $@"e:\HeroBattleTest\Tower_Lv{lv}_{i}_{startTime}.csv";
                    using FileStream fs = File.Open(filePath, FileMode.OpenOrCreate);
                    fs.SetLength(0);
                    using StreamWriter sw = new (fs);
                    
                    sw.WriteLine(GetCsvHead());
                    
                    int[] guardComb = m_GuardComb[i];
                    List<int[]> guardPerm = PermutationHelper.GetAllPermutation(guardComb);
                    for (int j = 0; j < guardPerm.Count; j++)
                    {
                        int[] guardPermArr = GetGuardArr(guardPerm[j]);
                        for (int k = 0; k < m_ChargerPerm.Count; k++)
                        {
                            if (m_Stop)
                            {
                                sw.Close();
                                fs.Close();
                                m_IsTest = false;
                                Log.Error("已停止");
                                return;
                            }
                            
                            int[] chargerPermArr = GetChargerArr(m_ChargerPerm[k]);
                            // The team is still built with TeamType.Normal, as in the normal run.
                            DData teamData = GetTeamData(lv, guardPermArr, chargerPermArr, TeamType.Normal);
                            await TowerStart(teamData, guardPermArr, chargerPermArr, sw, lv);
                            
                            m_Index++;
                        }
                    }

                    sw.Close();
                    fs.Close();
                }
            }

            m_IsTest = false;
            Log.Error("已结束");
        }

        /// <summary>
        /// Plays challenge battles for one team at levels 1, 2, 3 and so on, with enemies taken
        /// from LevelHelper level config 50000. It ends when no config exists for the next level,
        /// after three losses in a row, or on stop.
        /// </summary>
        private async ETTask TowerStart(DData teamData, int[] guardPermArr, int[] chargerPermArr, StreamWriter sw, int lv)
        {
            int battleLevel = 1;
            int loseCount = 0;
            string guardStr = string.Empty;
            for (int i = 0; i < guardPermArr.Length; i++)
            {
                guardStr += $"{guardPermArr[i]} ";
            }
            
            string chargerStr = string.Empty;
            for (int i = 0; i < chargerPermArr.Length; i++)
            {
                chargerStr += $"{chargerPermArr[i]} ";
            }
            
            while (true)
            {
                if (m_Stop)
                {
                    return;
                }
                
                Log.Error($"开始测试 进度：{m_Index}/{m_MaxIndex} 等级：{lv} 关卡{battleLevel} 英灵：{guardStr} 先锋：{chargerStr}");
                DData battleData = new DData("team", teamData);
                battleData.SetInt("type", (int)BattleServer.FightDataType.FightData_Challenge);
                
                long seed = IdGenerater.GenerateId();
                battleData.SetLong("seed", seed);
                battleData.SetData("fill", new DData
                {
                    { "lv", battleLevel }
                });

                // A null config is treated as clearing every level and ends the loop before any
                // battle is sent.
                LevelConfig levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(50000, battleLevel);
                if (levelConfig == null)
                {
                    Log.Error($"通关跳出{battleLevel}");
                    break;
                }
                
                // Unlike the stage run, the enemy team comes from the level config.
                DData eteam = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
                
                battleData.SetData("eteam", eteam);
                DData result = await BattleServerComponent.Instance.DoCheck(battleData);

                bool isWin = result.QueryBoolean("iswin");
                List<DamageInfo> damageInfos = result.QueryData("stat").QueryList<DamageInfo>("self");

                // There are no chapters here, so the Chapter column is always "0".
                sw.WriteLine(GetCsv("0", battleLevel.ToString(), isWin, guardStr, chargerStr, seed, damageInfos));

                Log.Error($"是否胜利{isWin}");
                
                // A win only moves to the next level; there is no chapter roll-over.
                if (!isWin)
                {
                    loseCount++;
                }
                else
                {
                    loseCount = 0;
                    battleLevel++;
                }

               
                if (loseCount >= 3)
                {
                    Log.Error($"失败跳出{loseCount}");
                    break;
                }
                
            }
        }

        /// <summary>
        /// Fights every attacking team against every defending team built at the same level. There
        /// is one battle per pairing and one file per level and pair of guard-combination indexes.
        /// </summary>
        public async void PvpBattle(int startLevel)
        {
            if (m_IsTest)
            {
                Log.Error(@"正在进行测试");
                return;
            }

            m_IsTest = true;
            m_Index = 1;
            m_Stop = false;
            m_LvId = Math.Max(1, startLevel);

            int maxId = HeroBattleTestLevelConfigCategory.Instance.MaxId;
            if (m_LvId > maxId)
            {
                m_IsTest = false;
                Log.Error(@"当前输入等级超过配置表中等级");
                return;
            }

            await CreateList();

            int arrangement = 1;
            for (int i = 1; i <= 6 - m_GuardSlot.Count; i++)
            {
                arrangement *= i;
            }

            ulong count = (ulong)m_GuardComb.Count * (ulong)arrangement * (ulong)m_ChargerPerm.Count;
            // count is squared because both sides range over all teams. For example, 720 teams per
            // side gives 518400 battles per level.
            count *= count;
            m_MaxIndex = (ulong)(maxId - m_LvId + 1) * count;

            int startTime = DateMgr.Game.Now;
            
            Directory.CreateDirectory(@"e:\HeroBattleTest"); 
            Log.Error($"开始主线测试 英灵组合数：{m_GuardComb.Count} 先锋排列数：{m_ChargerPerm.Count} 队伍排列数：{count} 预计进度：{m_MaxIndex}");
            for (int lv = m_LvId; lv <= maxId; lv++)
            {
                for (int i = 0; i < m_GuardComb.Count; i++)
                {
                    int[] guardComb = m_GuardComb[i];
                    List<int[]> guardPerm = PermutationHelper.GetAllPermutation(guardComb);
                    for (int j = 0; j < guardPerm.Count; j++)
                    {
                        int[] guardPermArr = GetGuardArr(guardPerm[j]);
                        for (int k = 0; k < m_ChargerPerm.Count; k++)
                        {
                            int[] chargerPermArr = GetChargerArr(m_ChargerPerm[k]);
                            DData teamData = GetTeamData(lv, guardPermArr, chargerPermArr, TeamType.PVPOffline);
                            
                            // The attacker's ordering and charger set are fixed at this point;
                            // this loop walks the defender's guard combinations l.
                            for (int l = 0; l < m_GuardComb.Count; l++)
                            {
                                string filePath = $@"e:\HeroBattleTest\Pvp_Lv{lv}_{i}_{l}_{startTime}.csv";
                                using FileStream fs = File.Open(filePath, FileMode.OpenOrCreate);
                                // The file for (lv, i, l) is reopened for each attacker ordering j
                                // and charger set k. Only the first visit (j = 0, k = 0) truncates
                                // it and writes the header; later visits seek to the end and
                                // append.
                                if (j == 0 && k == 0)
                                {
                                    fs.SetLength(0);
                                }
                                else
                                {
                                    fs.Seek(0, SeekOrigin.End);
                                }
                                using StreamWriter sw = new (fs);
                    
                                if (j == 0 && k == 0)
                                {
                                    sw.WriteLine(GetCsvHead());
                                }

                                int[] defGuardComb = m_GuardComb[l];
                                List<int[]> defGuardPerm = PermutationHelper.GetAllPermutation(defGuardComb);
                                for (int m = 0; m < defGuardPerm.Count; m++)
                                {
                                    int[] defGuardPermArr = GetGuardArr(defGuardPerm[m]);
                                    for (int n = 0; n < m_ChargerPerm.Count; n++)
                                    {
                                        // Checked before each pairing, the finest step of this
                                        // run.
                                        if (m_Stop)
                                        {
                                            sw.Close();
                                            fs.Close();
                                            m_IsTest = false;
                                            Log.Error("已停止");
                                            return;
                                        }

                                        int[] defChargerPermArr = GetChargerArr(m_ChargerPerm[n]);
                                        // The defender uses the same level config and
                                        // TeamType.PVPOffline as the attacker.
                                        DData defTeamData = GetTeamData(lv, defGuardPermArr, defChargerPermArr, TeamType.PVPOffline);
                                        
                                        await PvpStart(teamData, guardPermArr, chargerPermArr, defTeamData, defGuardPermArr, defChargerPermArr, sw, lv);
                                        
                                        // Here m_Index counts single battles, matching the squared
                                        // count behind m_MaxIndex.
                                        m_Index++;
                                    }
                                }

                                sw.Close();
                                fs.Close();
                            }
                        }
                    }
                }
            }

            m_IsTest = false;
            Log.Error("已结束");
        }

        /// <summary>
        /// Runs one PvP battle with no retries or loss counting. The defender's guard and charger
        /// strings are written in the Chapter and BLevel columns.
        /// </summary>
        private async ETTask PvpStart(DData teamData, int[] guardPermArr, int[] chargerPermArr, DData defTeamData,
            int[] defGuardPermArr, int[] defChargerPermArr, StreamWriter sw, int lv)
        {
            string guardStr = string.Empty;
            for (int i = 0; i < guardPermArr.Length; i++)
            {
                guardStr += $"{guardPermArr[i]} ";
            }
            
            string chargerStr = string.Empty;
            for (int i = 0; i < chargerPermArr.Length; i++)
            {
                chargerStr += $"{chargerPermArr[i]} ";
            }
            
            string defGuardStr = string.Empty;
            for (int i = 0; i < defGuardPermArr.Length; i++)
            {
                defGuardStr += $"{defGuardPermArr[i]} ";
            }
            
            string defChargerStr = string.Empty;
            for (int i = 0; i < defChargerPermArr.Length; i++)
            {
                defChargerStr += $"{defChargerPermArr[i]} ";
            }
            
            // The id strings are built before this check, but a stop still skips the battle and
            // its row.
            if (m_Stop)
            {
                return;
            }
            
            Log.Error($"开始测试 进度：{m_Index}/{m_MaxIndex} 等级：{lv} 对手英灵：{defGuardStr} 对手先锋：{defChargerStr} 英灵：{guardStr} 先锋：{chargerStr}");
            DData battleData = new DData("team", teamData);
            battleData.SetInt("type", (int)BattleServer.FightDataType.FightData_PvP);
                
            long seed = IdGenerater.GenerateId();
            battleData.SetLong("seed", seed);
        
            battleData.SetData("eteam", defTeamData);
            // A fixed tactics string is sent with every PvP request.
            battleData.SetString("tactics", "1,1,0,1,1,1,0,0");
            DData result = await BattleServerComponent.Instance.DoCheck(battleData);

            bool isWin = result.QueryBoolean("iswin");
            List<DamageInfo> damageInfos = result.QueryData("stat").QueryList<DamageInfo>("self");
            
            // The defender's id lists fill the first two data columns in place of chapter and
            // level.
            sw.WriteLine(GetCsv(defGuardStr, defChargerStr, isWin, guardStr, chargerStr, seed, damageInfos));
            
            Log.Error($"是否胜利{isWin}");
        }

        /// <summary>
        /// Shares the stage battle logic with NormalBattle but changes the loop order: charger sets
        /// are outer and guard orderings inner. Progress carries over between orderings: each
        /// ordering resumes at the chapter and level where the previous one failed. Once one
        /// ordering clears everything, the rest of that charger set is skipped.
        /// </summary>
        public async void TestNormalBattle(int startLevel)
        {
            if (m_IsTest)
            {
                Log.Error(@"正在进行测试");
                return;
            }

            m_IsTest = true;
            m_Index = 1;
            m_Stop = false;
            m_LvId = Math.Max(1, startLevel);

            int maxId = HeroBattleTestLevelConfigCategory.Instance.MaxId;
            if (m_LvId > maxId)
            {
                m_IsTest = false;
                Log.Error(@"当前输入等级超过配置表中等级");
                return;
            }

            await CreateList();

            int arrangement = 1;
            for (int i = 1; i <= 6 - m_GuardSlot.Count; i++)
            {
                arrangement *= i;
            }

            ulong count = (ulong)m_GuardComb.Count * (ulong)arrangement * (ulong)m_ChargerPerm.Count;
            m_MaxIndex = (ulong)(maxId - m_LvId + 1) * count;

            int startTime = DateMgr.Game.Now;
            
            Directory.CreateDirectory(@"e:\HeroBattleTest"); 
            Log.Error($"开始优化版主线测试 英灵组合数：{m_GuardComb.Count} 先锋组合数：{m_ChargerPerm.Count} 队伍排列数：{count} 预计进度：{m_MaxIndex}");
            for (int lv = m_LvId; lv <= maxId; lv++)
            {
                for (int i = 0; i < m_GuardComb.Count; i++)
                {
                    string filePath = $@"e:\HeroBattleTest\Normal_Lv{lv}_{i}_{startTime}.csv";
                    using FileStream fs = File.Open(filePath, FileMode.OpenOrCreate);
                    fs.SetLength(0);
                    using StreamWriter sw = new(fs);
                    
                    sw.WriteLine(GetCsvHead());
                    
                    int[] guardComb = m_GuardComb[i];
                    List<int[]> guardPerm = PermutationHelper.GetAllPermutation(guardComb);
                    // Chapter and level restart at 1 for each charger set.
                    for (int j = 0; j < m_ChargerPerm.Count; j++)
                    {
                        int battleChapter = 1;
                        int battleLevel = 1;
                        
                        int[] chargerPermArr = GetChargerArr(m_ChargerPerm[j]);
                        for (int k = 0; k < guardPerm.Count; k++)
                        {
                            int[] guardPermArr = GetGuardArr(guardPerm[k]);
                            // This stop check runs before each guard ordering plays.
                            if (m_Stop)
                            {
                                sw.Close();
                                fs.Close();
                                m_IsTest = false;
                                Log.Error("已停止");
                                return;
                            }
                            
                            DData teamData = GetTeamData(lv, guardPermArr, chargerPermArr, TeamType.Normal);
                            // Returns where the next ordering should resume, or (0, 0) when every
                            // chapter was cleared.
                            KeyValuePair<int, int> res = await TestNormalStart(teamData, guardPermArr, chargerPermArr, sw, lv,
                                battleChapter, battleLevel);
                            
                            // Counts orderings actually played, so it can finish below m_MaxIndex
                            // when the break below skips orderings.
                            m_Index++;

                            // (0, 0) never occurs as a real position, since chapter and level
                            // start at 1. It is reserved for the all-cleared result.
                            if (res.Key == 0 && res.Value == 0)
                            {
                                break;
                            }

                            // For example, if one ordering loses three times at chapter 2 level 4,
                            // the next ordering starts at chapter 2 level 4.
                            battleChapter = res.Key;
                            battleLevel = res.Value;
                        }
                    }

                    sw.Close();
                    fs.Close();
                }
            }

            m_IsTest = false;
            Log.Error("已结束");
        }

        /// <summary>
        /// Same battle loop as NormalStart but starts at the given chapter and level and reports
        /// where it stopped. It returns the start position on stop, (0, 0) on clearing, or the
        /// failing position after three losses.
        /// </summary>
        private async ETTask<KeyValuePair<int, int>> TestNormalStart(DData teamData, int[] guardPermArr,
            int[] chargerPermArr, StreamWriter sw, int lv, int battleChapter, int battleLevel)
        {
            int loseCount = 0;
            string guardStr = string.Empty;
            for (int i = 0; i < guardPermArr.Length; i++)
            {
                guardStr += $"{guardPermArr[i]} ";
            }
            
            string chargerStr = string.Empty;
            for (int i = 0; i < chargerPermArr.Length; i++)
            {
                chargerStr += $"{chargerPermArr[i]} ";
            }
            
            // Stays at the start position unless a break below replaces it.
            KeyValuePair<int, int> kvp = new(battleChapter, battleLevel);

            while (true)
            {
                if (m_Stop)
                {
                    // On stop the caller gets the start position back, then sees m_Stop at its
                    // next check and ends the run.
                    return kvp;
                }
                
                Log.Error($"开始测试 进度：{m_Index}/{m_MaxIndex} 等级：{lv} 章节：{battleChapter} 关卡{battleLevel} 英灵：{guardStr} 先锋：{chargerStr}");
                DData battleData = new DData("team", teamData);
                battleData.SetInt("type", (int)BattleServer.FightDataType.FightData_Stage);
                
                long seed = IdGenerater.GenerateId();
                battleData.SetLong("seed", seed);
                battleData.SetData("fill", new DData
                {
                    { "cpt", battleChapter },
                    { "lv", battleLevel }
                });
                DData enemyTeam = new DData
                {
                    { "team", new DData
                    {
                        {"TeamType", 998}
                    }}
                };
                battleData.SetData("eteam", enemyTeam);
                DData result = await BattleServerComponent.Instance.DoCheck(battleData);

                bool isWin = result.QueryBoolean("iswin");
                List<DamageInfo> damageInfos = result.QueryData("stat").QueryList<DamageInfo>("self");

                sw.WriteLine(GetCsv(battleChapter.ToString(), battleLevel.ToString(), isWin, guardStr, chargerStr, seed, damageInfos));
                
                Log.Error($"是否胜利{isWin}");
                
                if (isWin)
                {
                    loseCount = 0;
                    battleLevel++;

                    int levelNum = SingleComponent<LevelHelper>.Instance.GetLevelNum(battleChapter);
                    if (battleLevel > levelNum && battleChapter < SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                    {
                        battleChapter++;
                        battleLevel = 1;
                    }
                }
                else
                {
                    loseCount++;
                }
                
                if (battleChapter >= SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                {
                    // Signals the caller that no later ordering needs to play this charger set.
                    kvp = new KeyValuePair<int, int>(0, 0);
                    Log.Error($"通关跳出");
                    break;
                }

                if (loseCount >= 3)
                {
                    // Losses do not advance the position, so this is the level that was lost three
                    // times.
                    kvp = new KeyValuePair<int, int>(battleChapter, battleLevel);
                    Log.Error($"失败跳出{loseCount}");
                    break;
                }
            }

            return kvp;
        }

        /// <summary>
        /// Sorts every unit config row into fixed-slot maps or free pools for guards and chargers.
        /// A row can supply both a guard and a charger. The free pools are then turned into sets
        /// that fill the remaining 6 guard and 2 charger slots. It does no asynchronous work and
        /// completes at once.
        /// </summary>
        private async ETTask CreateList()
        {
            // All four collections are cleared so a second run does not keep ids from the first.
            m_Guard.Clear();
            m_Charger.Clear();
            m_GuardSlot.Clear();
            m_ChargerSlot.Clear();
            IEnumerable<IConfig> allConfig = HeroBattleTestUnitConfigCategory.Instance.GetAll();
            foreach (HeroBattleTestUnitConfig config in allConfig)
            {
                // A GuardId of 0 or less means the row has no guard.
                if (config.GuardId > 0)
                {
                    if (config.GuardSlot > 0)
                    {
                        m_GuardSlot[config.GuardSlot] = config.GuardId;
                    }
                    else
                    {
                        m_Guard.Add(config.GuardId);
                    }
                }
                
                if (config.ChargerId > 0)
                {
                    if (config.ChargerSlot > 0)
                    {
                        m_ChargerSlot[config.ChargerSlot] = config.ChargerId;
                    }
                    else
                    {
                        m_Charger.Add(config.ChargerId);
                    }
                }
            }
            
            m_GuardComb.Clear();
            m_ChargerPerm.Clear();
            // With every guard slot fixed, one placeholder set lets the loops run exactly once.
            // GetGuardArr never reads it, since every slot is filled from m_GuardSlot.
            if (m_GuardSlot.Count >= 6)
            {
                m_GuardComb.Add(new int[1]);
            }
            else
            {
                // GetCombination's result replaces the list cleared above.
                m_GuardComb = PermutationHelper.GetCombination(m_Guard.ToArray(), 6 - m_GuardSlot.Count);
            }
            
            // The same placeholder approach applies to the two charger slots.
            if (m_ChargerSlot.Count >= 2)
            {
                m_ChargerPerm.Add(new int[1]);
            }
            else
            {
                m_ChargerPerm = PermutationHelper.GetCombination(m_Charger.ToArray(), 2 - m_ChargerSlot.Count);
            }
            
            // Awaits an already-completed task only to satisfy the ETTask signature.
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// Builds the six guard ids for slots 1 to 6: fixed slots take their id from m_GuardSlot,
        /// and the others take the next id from arr in order. For example, fixed {2:7, 5:9} with
        /// arr [1,3,4,6] gives [1,7,3,4,9,6]. arr needs at least as many ids as there are free
        /// slots.
        /// </summary>
        private int[] GetGuardArr(int[] arr)
        {
            List<int> list = new();
            int index = 0;
            for (int i = 0; i < 6; i++)
            {
                if (m_GuardSlot.TryGetValue(i + 1, out int id))
                {
                    list.Add(id);
                }
                else
                {
                    list.Add(arr[index]);
                    index++;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds the two charger ids the same way. For example, fixed {1:11} with arr [22] gives
        /// [11,22].
        /// </summary>
        private int[] GetChargerArr(int[] arr)
        {
            List<int> list = new();
            int index = 0;
            for (int i = 0; i < 2; i++)
            {
                if (m_ChargerSlot.TryGetValue(i + 1, out int id))
                {
                    list.Add(id);
                }
                else
                {
                    list.Add(arr[index]);
                    index++;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds one full team from HeroBattleTestLevelConfig row lvId: a castle, three robot part
        /// slots, then one entry per guard and charger. Each unit's array index picks its robot
        /// slot. The result is wrapped under "team".
        /// </summary>
        private DData GetTeamData(int lvId, int[] guardArr, int[] chargerArr, TeamType teamType)
        {
            DData teamData = new ();
            HeroBattleTestLevelConfig levelConfig = HeroBattleTestLevelConfigCategory.Instance.Get(lvId);
            int castleLv = levelConfig.CastleLv;
            int guardLv = levelConfig.GuardLv;
            int chargerLv = levelConfig.ChargerLv;
            int guardQuality = levelConfig.GuardQuality;
            int chargerQuality = levelConfig.ChargerQuality;
            List<DData> myteam = new();

            // A scoped random source seeded with the current game time, disposed when the block
            // ends.
            using (RandomX.Get(DateMgr.Game.Now))
            {
                // 城堡
                myteam.Add(new DData { { "Slot", TeamData.CastleSlot }, { "UnitId", 90001 }, { "Level", castleLv } });
                // The first RobotShape entry is always used, whatever the level.
                teamData.Add("Shape", CommonConfig.RobotShape[0]);

                // 三部件
                myteam.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Panel, CommonConfig.RobotArmy[0],
                    castleLv, levelConfig.ArmyQuality));
                myteam.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Armor,
                    CommonConfig.RobotArmor[0], castleLv, levelConfig.ArmorQuality));
                myteam.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Flower,
                    CommonConfig.RobotTurret[0], castleLv, levelConfig.TurretQuality));

                for (int i = 0; i < guardArr.Length; i++)
                {
                    // GetQualityByLv takes the level by ref, so a copy is passed; the adjusted
                    // level is what gets stored.
                    int tempGLv = guardLv;
                    int gQuality =
                        UnitQualityConfigCategory.Instance.GetQualityByLv(guardArr[i], ref tempGLv);
                    int maxQuality = UnitQualityConfigCategory.Instance.GetMaxQuality(guardArr[i]);
                    // The configured quality replaces the level-derived one only if it is higher
                    // than that value and lower than the unit's maximum. Otherwise the derived
                    // quality stays.
                    if (guardQuality.IsQualityGreater(gQuality) && guardQuality.IsQualitySmaller(maxQuality))
                        gQuality = guardQuality;
                    myteam.Add(new DData
                    {
                        { "Slot", GlobalConstant.GuardRoboteSlot[i] }, { "UnitId", guardArr[i] },
                        { "Level", tempGLv }, { "Quality", gQuality }, { "HolyItemLv", levelConfig.HolyItemLv },
                        { "Awaken", levelConfig.AwakenLv }
                    });
                }

                // Chargers use the same level and quality rules, with the charger values from the
                // level config.
                for (int i = 0; i < chargerArr.Length; i++)
                {
                    int tempCLv = chargerLv;
                    int cQuality =
                        UnitQualityConfigCategory.Instance.GetQualityByLv(chargerArr[i], ref tempCLv);
                    int maxQuality = UnitQualityConfigCategory.Instance.GetMaxQuality(chargerArr[i]);
                    if (chargerQuality.IsQualityGreater(cQuality) && chargerQuality.IsQualitySmaller(maxQuality))
                        cQuality = chargerQuality;
                    myteam.Add(new DData
                    {
                        { "Slot", GlobalConstant.ChargerRoboteSlot[i] }, { "UnitId", chargerArr[i] },
                        { "Level", tempCLv }, { "Quality", cQuality }, { "HolyItemLv", levelConfig.HolyItemLv },
                        { "Awaken", levelConfig.AwakenLv }
                    });
                }
            }

            // TeamType and slots are added after the random block; only the slot building runs
            // inside it.
            teamData.Add("TeamType", teamType);
            teamData.Add("SlotInfos", myteam);
            
            return new DData("team", teamData);
        }

        /// <summary>
        /// Builds the header: seven fixed columns, then four per guard id in config order, then
        /// four per charger id. Each list stops at the first config row whose id is 0. GetCsv must
        /// walk the rows the same way for the columns to line up.
        /// </summary>
        private string GetCsvHead()
        {
            string str = "Id,Chapter,BLevel,IsWin,Guard,Charger,Seed,";

            IEnumerable<IConfig> allConfig = HeroBattleTestUnitConfigCategory.Instance.GetAll();
            foreach (HeroBattleTestUnitConfig config in allConfig)
            {
                int id = config.GuardId;
                if (id == 0)
                {
                    // This is break, not continue, so guard ids on rows after the first zero-guard
                    // row get no columns.
                    break;
                }
                
                str += $"{id}Damage,{id}Suffer,{id}Cure,{id}Die,";
            }
            
            // The second pass re-enumerates the same config collection for the charger columns.
            foreach (HeroBattleTestUnitConfig config in allConfig)
            {
                int id = config.ChargerId;
                if (id == 0)
                {
                    break;
                }
                
                str += $"{id}Damage,{id}Suffer,{id}Cure,{id}Die,";
            }

            return str;
        }
        
        /// <summary>
        /// Builds one row in GetCsvHead's column order, starting with m_Index. The id strings hold
        /// spaces, not commas, so each fills one cell.
        /// </summary>
        private string GetCsv(string chapter, string battleLevel, bool isWin, string guardStr, string chargerStr,
            long seed, List<DamageInfo> infos)
        {
            string str = $"{m_Index},{chapter},{battleLevel},{isWin},{guardStr},{chargerStr},{seed},";
            
            IEnumerable<IConfig> allConfig = HeroBattleTestUnitConfigCategory.Instance.GetAll();
            foreach (HeroBattleTestUnitConfig config in allConfig)
            {
                int id = config.GuardId;
                if (id == 0)
                {
                    break;
                }

                bool add = false;
                // Takes the first stats entry whose UnitId matches; later duplicates are ignored.
                foreach (DamageInfo info in infos)
                {
                    if (id == info.UnitId)
                    {
                        int isDie = info.IsDie ? 1 : 0;
                        str += $"{info.Damage},{info.Suffer},{info.Cure},{isDie},";
                        add = true;
                        break;
                    }
                }

                // A unit missing from the stats gets four empty cells, so the later columns stay
                // aligned.
                if (!add)
                {
                    str += ",,,,";
                }
            }
            
            // Chargers use the same stop rule and matching as guards, so the row keeps the
            // header's charger columns.
            foreach (HeroBattleTestUnitConfig config in allConfig)
            {
                int id = config.ChargerId;
                if (id == 0)
                {
                    break;
                }
                
                bool add = false;
                foreach (DamageInfo info in infos)
                {
                    if (id == info.UnitId)
                    {
                        int isDie = info.IsDie ? 1 : 0;
                        str += $"{info.Damage},{info.Suffer},{info.Cure},{isDie},";
                        add = true;
                        break;
                    }
                }

                if (!add)
                {
                    str += ",,,,";
                }
            }

            return str;
        }
    }
}
