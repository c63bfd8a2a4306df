// Stand-in for DevExpress.Persistent.Base (action categories and attributes for business classes).
using System;

namespace DevExpress.Persistent.Base
{
    // Categories under which an action is placed in a window's action containers.
    public enum PredefinedCategory
    {
        Unspecified,
        ObjectsCreation,
        Edit,
        View
    }

    // Marks a class (or member) that the clone action does not copy.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class NonCloneableAttribute : Attribute
    {
    }
}
