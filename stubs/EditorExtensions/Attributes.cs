// Stand-in for the editor inspector attributes (EditorExtensions.Attributes): attributes only; the
// editor behaviour they drive does not exist here.
using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutStartAttribute : PropertyAttribute
    {
        public readonly string Name;
        public readonly int Size;

        public FoldOutStartAttribute(string name, int size = 0)
        {
            Name = name;
            Size = size;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutEndAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AutoCalcAttribute : PropertyAttribute
    {
        public readonly bool Flag;

        public AutoCalcAttribute(bool flag)
        {
            Flag = flag;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RootOnlyAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RootChildAttribute : PropertyAttribute
    {
        public readonly bool Flag;

        public RootChildAttribute(bool flag)
        {
            Flag = flag;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ChildOnlyAttribute : PropertyAttribute
    {
        public readonly bool Flag;

        public ChildOnlyAttribute(bool flag = true)
        {
            Flag = flag;
        }
    }
}
