/*
 * Stores star levels keyed by config id as a string; Clear empties all of them and marks the
 * entity dirty.
 */
namespace ETModel
{
    /// <summary>
    /// 星座各星的等级：键为星座配置 id
    /// </summary>
    public class ZodiacContainer : DEntity
    {
        public int GetLevel(int id) => this.m_Data.QueryInt(id.ToString());

        public void SetLevel(int id, int level) => this.Set(id.ToString(), level);

        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
