/*
 * Stores records as a two-level DData. The outer key is the type as a string, the inner key is the
 * subType as a string, and the value is an int. Get returns 0 when either level is missing, which
 * is why Set deletes zero values instead of storing them.
 */
namespace ETModel
{
    /// <summary>
    /// 记录表：按 (类型, 子类型) 存整数；只有类型的记录即子类型 0。值为 0 的记录不保存
    /// </summary>
    public class RecordInfo : DEntity
    {
        public int Get(int type, int subType = 0)
        {
            return this.m_Data.QueryData(type.ToString())?.QueryInt(subType.ToString()) ?? 0;
        }

        public void Set(int type, int subType, int value)
        {
            string key = type.ToString();
            DData records = this.m_Data.QueryData(key);
            if (value == 0)
            {
                // Removing the last subType also drops the empty type group. For example,
                // Set(1545, 7, 0) when 7 is the only entry removes the key "1545".
                if (records != null && records.Remove(subType.ToString()) && records.Count == 0)
                {
                    this.m_Data.Remove(key);
                }
            }
            else
            {
                if (records == null)
                {
                    this.m_Data.SetData(key, records = new DData());
                }
                records.SetInt(subType.ToString(), value);
            }
            // Marks the entity dirty even when nothing changed, such as when zeroing a record that
            // did not exist.
            this.SetDirty();
        }

        /// <summary>
        /// 导出某类型中子类型 min..max 的非 0 记录：{subType: value}
        /// </summary>
        public DData Dump(int type, int max, int min)
        {
            DData result = new DData();
            // The parameters come in (max, min) order. Each subType from min to max inclusive is
            // looked up on its own, so a reversed range returns an empty DData.
            for (int subType = min; subType <= max; subType++)
            {
                int value = this.Get(type, subType);
                if (value != 0)
                {
                    result.SetInt(subType.ToString(), value);
                }
            }
            return result;
        }

        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
