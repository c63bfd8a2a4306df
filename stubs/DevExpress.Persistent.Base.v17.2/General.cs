// Stand-in for DevExpress.Persistent.Base.General (collection criteria customization).
using System;
using DevExpress.Data.Filtering;

namespace DevExpress.Persistent.Base.General
{
    // Lets a handler narrow the objects a provider collects of a type.
    public class CustomizeCollectionCriteriaEventArgs : EventArgs
    {
        public CustomizeCollectionCriteriaEventArgs(Type type)
        {
            Type = type;
        }

        public CustomizeCollectionCriteriaEventArgs(Type type, CriteriaOperator criteria)
            : this(type)
        {
            Criteria = criteria;
        }

        public Type Type { get; private set; }

        public CriteriaOperator Criteria { get; set; }
    }
}
