/*
 * Serializable list of FeatureData entries for behaviour-tree node fields; it adds no members.
 */
using System;

namespace ETHotfix
{
    [Serializable]
    public class FeatureDataList : NPBehave.SerializedFieldList<FeatureData>
    {
    }
}
