/*
 * Pooled record of one unit's stats, equipment and four emblem slots. Instances come from the pool
 * through Create, Restore or Clone and are filled from a DData, a UnitEns or another UnitDataCfg.
 * Dispose clears every field through Clear before handing the instance back to the pool. Clear
 * keeps the Emblems object, so later refreshes reuse it instead of allocating a new one.
 */
using ETModel;

namespace ETHotfix
{
    public class UnitDataCfg : Pool<UnitDataCfg>
    {
        public long IID;
        public int UnitId;

        public int Level;
        public int LevelStep;

        public int Advance;
        public int Quality;
        public int UnitAi;

        public int ResonanceLevel;
        public int ResonanceLevelStep;
        public int ResonanceLimitLevel;
        
        public bool Lock;
        public int Type;
        
        public int Awaken;
        
        
        public DData Equips;

        public DData Emblems;

        public static UnitDataCfg Create()
        {
            return Take();
        }
        public static UnitDataCfg Create(int unitId, int level = 1,int levelStep = 0)
        {
            UnitDataCfg data = Take();
            data.UnitId = unitId;
            data.Level = level;
            data.LevelStep = levelStep;
            return data;
        }
        public static UnitDataCfg Restore(DData data)
        {
            UnitDataCfg unitData = Take();
            unitData.Refresh(data);
            return unitData;
        }
        public void Refresh(DData data)
        {
            // Missing keys fall back to 0 or false; the resonance values come from keys named
            // ResonateLv, ResonateLvStep and ResonateLimitLv, not from the field names.
            IID = data.QueryLong("IID", 0);
            UnitId = data.QueryInt("UnitId", 0);
            Level = data.QueryInt("Level", 0);
            LevelStep = data.QueryInt("LevelStep", 0);
            Advance = data.QueryInt("Advance", 0);
            Quality = data.QueryInt("Quality", 0);
            ResonanceLevel = data.QueryInt("ResonateLv", 0);
            ResonanceLevelStep = data.QueryInt("ResonateLvStep", 0);
            ResonanceLimitLevel = data.QueryInt("ResonateLimitLv", 0);
            
            UnitAi = data.QueryInt("UnitAi", 0);
            Lock = data.QueryBoolean("Lock", false);
            Type = data.QueryInt("Type", 0);
            Equips = data.QueryData("eqs");
            Awaken = data.QueryInt("Awaken", 0);
            if (Emblems == null)
            {
                Emblems = new DData();
            }

            // Emblem slots are read from keys es1 to es4, with 0 when a key is missing.
            for (int i = 0; i < 4; i++)
            {
                string key = $"es{i+1}";
                Emblems.Add(key, data.QueryLong(key, 0));
            }
        }
        public void Refresh(UnitEns unit)
        {
            // Only the fields set here change; UnitAi and the three resonance values keep whatever
            // this instance held before.
            IID = unit.IID;
            UnitId = unit.UnitId;
            Advance = unit.Advance;
            Quality = unit.Quality;
            Level = unit.Level;
            LevelStep = unit.LevelStep;
            Lock = unit.Lock;
            Type = unit.Type;
            Equips = unit.Equips;
            Awaken = unit.Awaken;
            
            if (Emblems == null)
            {
                Emblems = new DData();
            }
            for (int i = 0; i < 4; i++)
            {
                // GetEmblem takes a slot index from 0 while the keys run es1 to es4.
                Emblems.Add($"es{i+1}", unit.GetEmblem(i));
            }
        }

        public void Copy(UnitDataCfg data)
        {
            IID = data.IID;
            UnitId = data.UnitId;
            Level = data.Level;
            LevelStep = data.LevelStep;
            Advance = data.Advance;
            Quality = data.Quality;
            ResonanceLevel = data.ResonanceLevel;
            ResonanceLevelStep = data.ResonanceLevelStep;
            ResonanceLimitLevel = data.ResonanceLimitLevel;
            UnitAi = data.UnitAi;
            Lock = data.Lock;
            Type = data.Type;
            
            //注意 这里不需要克隆副本
            Equips = data.Equips;
            Awaken = data.Awaken;
            // Equips stays shared with the source, so changes made through either instance show in
            // both. Emblems instead gets a new DData object built from the source's, so a later
            // Clear on one instance does not empty the other's object.
            Emblems = new DData(data.Emblems);
        }

        public UnitDataCfg Clone()
        {
            // Returns a separate pooled instance whose Equips is the same object as this one's.
            UnitDataCfg data = Take();
            data.Copy(this);
            return data;
        }

        public void Clear()
        {
            IID = 0;
            UnitId = 0;
            Level = 0; 
            LevelStep = 0;
            Advance = 0;
            Quality = 0;
            UnitAi = 0; 
            ResonanceLevel = 0;
            ResonanceLevelStep = 0;
            ResonanceLimitLevel = 0;
            Lock = false;
            Type = 0;
            Equips = null;
            Awaken = 0;
            // Emblems is emptied rather than dropped, so Refresh reuses the object.
            Emblems?.Clear();
        }

        public override void Dispose()
        {
            Clear();
            base.Dispose();
        }

    }
}
