/*
 * A pooled attribute write request. Dispose resets every field to its default before calling
 * base.Dispose, so a reused instance starts blank.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 一条待写入的属性：来源组、键（与子键）、数值
    /// </summary>
    public class AttribCfg : Pool<AttribCfg>
    {
        public int AttribType;
        public bool IsEvent;
        public int SubKey;
        public string KeyStr;
        public Fix64 Value;

        public static AttribCfg Create()
        {
            return Take();
        }

        public override void Dispose()
        {
            this.AttribType = 0;
            this.IsEvent = false;
            this.SubKey = 0;
            this.KeyStr = null;
            this.Value = Fix64.zero;
            base.Dispose();
        }
    }
}
