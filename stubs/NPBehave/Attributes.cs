// Stand-in for the NPBehave behaviour-tree library fork: the node editor's attributes and popup lists.
// They only describe node fields to the editor; the server reads none of them.
using System;
using System.Collections.Generic;

namespace NPBehave
{
    public class NodeMenuLabelAttribute : Attribute
    {
        public NodeMenuLabelAttribute(string path) { }
    }

    public class CustomLabelAttribute : Attribute
    {
        public CustomLabelAttribute(string label) { }
    }

    public class PopupAttribute : Attribute
    {
        public PopupAttribute(string[] values, string[] labels) { }

        public PopupAttribute(int[] values, string[] labels) { }

        public PopupAttribute(string member, bool tips = false) { }
    }

    public enum BoolTest
    {
        ShowIfTrue,
        ShowIfFalse,
    }

    public class ConditionalAttribute : Attribute
    {
        public ConditionalAttribute(string member, BoolTest test = BoolTest.ShowIfTrue) { }
    }

    public class ChangeTriggerAttribute : Attribute
    {
        public ChangeTriggerAttribute(string method) { }
    }

    public class SerializeFieldListAttribute : Attribute
    {
        public string EmptyLabel;
        public string CustomLabel;
    }

    public class SharedValueReferenceAttribute : Attribute
    {
        public SharedValueReferenceAttribute(string name) { }
    }

    public class SerializeReferenceAttribute : Attribute
    {
    }

    /// <summary>
    /// 编辑器下拉框的值与显示名
    /// </summary>
    public class PopupValues<T>
    {
        public readonly List<T> Values = new List<T>();
        public readonly List<string> Labels = new List<string>();

        public PopupValues<T> Add(T value, string label)
        {
            this.Values.Add(value);
            this.Labels.Add(label);
            return this;
        }
    }
}
