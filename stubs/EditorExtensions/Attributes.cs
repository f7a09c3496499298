// Stand-in for the editor inspector attributes (EditorExtensions.Attributes): attributes only; the
// editor behaviour they drive does not exist here.
using System;
using UnityEngine;

namespace EditorExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutStartAttribute : PropertyAttribute
    {
        public FoldOutStartAttribute(string name, int size = 0)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class FoldOutEndAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AutoCalcAttribute : PropertyAttribute
    {
        public AutoCalcAttribute(bool flag)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RootOnlyAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RootChildAttribute : PropertyAttribute
    {
        public RootChildAttribute(bool flag)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ChildOnlyAttribute : PropertyAttribute
    {
        public ChildOnlyAttribute(bool flag = true)
        {
        }
    }
}
