/*
 * Stores numbered int values in a map under one key of an entity's data, and treats 0 as absent.
 * Zero values are removed rather than stored, and both a missing map and a missing number read as
 * 0. Every write marks the entity dirty. The scan helpers walk the numbers 1..max through Check.
 */
namespace ETModel
{
    /// <summary>
    /// 主题数据里按编号记的一组值（领奖标记、分档进度等），存在主题数据的 Key 键下
    /// </summary>
    public class ThemeFlag
    {
        public string Key { get; }

        public ThemeFlag(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// An existing DData instance is reused as is. Otherwise QueryData converts the stored
        /// value, and the result, or a new map when create is true, is written back under Key so
        /// later calls find the DData directly. When create is false and nothing is stored, it
        /// returns null without writing.
        /// </summary>
        private DData GetMap(DEntity entity, bool create)
        {
            DData data = entity.GetReadOnlyData();
            if (data.Query(this.Key) is DData map)
            {
                return map;
            }
            map = data.QueryData(this.Key);
            if (map == null && !create)
            {
                return null;
            }
            map ??= new DData();
            data[this.Key] = map;
            return map;
        }

        public int Get(DEntity entity, int no)
        {
            return this.GetMap(entity, false)?.QueryInt(no.ToString()) ?? 0;
        }

        public bool Check(DEntity entity, int no) => this.Get(entity, no) != 0;

        public void Set(DEntity entity, int no, int value)
        {
            DData map = this.GetMap(entity, true);
            // Removing zeros keeps the map sparse, and a cleared number then reads the same as one
            // never set.
            if (value == 0)
            {
                map.Remove(no.ToString());
            }
            else
            {
                map[no.ToString()] = value;
            }
            entity.SetDirty();
        }

        public void Set(DEntity entity, int no, bool value) => this.Set(entity, no, value ? 1 : 0);

        public int Add(DEntity entity, int no, int value)
        {
            // Example: stored 3, Add(entity, no, -3) gives 0, which Set removes from the map.
            int result = this.Get(entity, no) + value;
            this.Set(entity, no, result);
            return result;
        }

        /// <summary>
        /// 1..max 中第一个未记的编号，全记了为 max + 1
        /// </summary>
        public int FirstFalse(DEntity entity, int max)
        {
            // Example: max 3 with numbers 1 and 2 set returns 3; with none set it returns 1.
            int no = 1;
            while (no <= max && this.Check(entity, no))
            {
                no++;
            }
            return no;
        }

        /// <summary>
        /// 1..max 中已记的个数
        /// </summary>
        public int TotalTrue(DEntity entity, int max)
        {
            int count = 0;
            for (int no = 1; no <= max; no++)
            {
                if (this.Check(entity, no))
                {
                    count++;
                }
            }
            return count;
        }

        public void Clear(DEntity entity)
        {
            // Drops the whole map, so every number reads 0 afterwards.
            entity.GetReadOnlyData().Remove(this.Key);
            entity.SetDirty();
        }
    }
}
