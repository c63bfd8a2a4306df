// Stand-in for DevExpress XPO mapping attributes and small value types.
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute()
        {
        }

        public KeyAttribute(bool autoGenerate)
        {
            AutoGenerate = autoGenerate;
        }

        public bool AutoGenerate { get; private set; }
    }

    // The property's column is read only when the property is first read.
    [AttributeUsage(AttributeTargets.Property)]
    public class DelayedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SizeAttribute : Attribute
    {
        public const int Unlimited = -1;

        public SizeAttribute(int size)
        {
            Size = size;
        }

        public int Size { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class NonPersistentAttribute : Attribute
    {
    }

    // Makes a property persistent even without a public setter.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PersistentAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute()
        {
        }

        public AssociationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    // Children of an aggregated collection (or an aggregated reference) are deleted with their owner.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AggregatedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class MemberDesignTimeVisibilityAttribute : Attribute
    {
        public MemberDesignTimeVisibilityAttribute(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; private set; }
    }

    public enum LockingOption { None, Optimistic }

    public class SortProperty
    {
        public SortProperty(string propertyName, SortingDirection direction)
            : this(new OperandProperty(propertyName), direction)
        {
        }

        public SortProperty(CriteriaOperator property, SortingDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        public CriteriaOperator Property { get; set; }

        public SortingDirection Direction { get; set; }

        public string PropertyName
        {
            get
            {
                OperandProperty operand = Property as OperandProperty;
                return operand != null ? operand.PropertyName : Convert.ToString(Property);
            }
            set { Property = new OperandProperty(value); }
        }
    }
}
