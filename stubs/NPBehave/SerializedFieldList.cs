// Stand-in for the NPBehave behaviour-tree library fork: serializable lists of node fields.
using System;
using System.Collections.Generic;

namespace NPBehave
{
    [Serializable]
    public class SerializedFieldList<T> : List<T>
    {
        public List<T> List => this;
    }

    [Serializable]
    public class SerializeReferenceList<T> : List<T>
    {
        public List<T> List => this;
    }
}
