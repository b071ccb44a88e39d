/*
 * Keeps a fixed-length int array under a theme data key and wraps it as a FragmentArray32 of Count
 * ints.
 */
namespace ETModel
{
    /// <summary>
    /// 主题数据里 Key 键下的 count 个 int，当作 4 位一格的小数组（FragmentArray32）读写
    /// </summary>
    public class ThemeFragments
    {
        public string Key { get; }

        public int Count { get; }

        public ThemeFragments(string key, int count)
        {
            this.Key = key;
            this.Count = count;
        }

        public FragmentArray32 Get(Theme theme)
        {
            DData data = theme.GetReadOnlyData();
            // A stored array that is missing or has the wrong length is replaced by a zeroed one.
            // The array is always written back and the theme is marked dirty, even on a plain
            // read.
            int[] array = data.Query(this.Key) as int[] ?? data.QueryIntArray(this.Key);
            if (array == null || array.Length != this.Count)
            {
                array = new int[this.Count];
            }
            data[this.Key] = array;
            theme.SetDirty();
            return new FragmentArray32(array, this.Count);
        }

        public void Copy(Theme theme, ref FragmentArray32 source)
        {
            // Going through Get means the stored array is created or resized before the copy.
            FragmentArray32 target = this.Get(theme);
            source.CopyTo(ref target);
        }
    }
}
