// Stand-in for the NPBehave behaviour-tree library fork: a Fix3 node field that a tree can share by name.
using System;
using FixMath.NET;

namespace ETModel
{
    [Serializable]
    public class SharedFix3
    {
        public string Name;
        public Fix3 Value;
    }
}
