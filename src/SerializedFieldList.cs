/*
 * Serializable subclasses that fix the element type of NPBehave's generic lists, so string, int,
 * float and SharedFix3 lists can be declared as node fields.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [System.Serializable]
    public class StringList : NPBehave.SerializedFieldList<string>
    {
    }

    [System.Serializable]
    public class IntList : NPBehave.SerializedFieldList<int>
    {
    }

    [System.Serializable]
    public class FloatList : NPBehave.SerializedFieldList<float>
    {
    }

    [System.Serializable]
    public class VectorArray : NPBehave.SerializeReferenceList<SharedFix3>
    {
    }
}
