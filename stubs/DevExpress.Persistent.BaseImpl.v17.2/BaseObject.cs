// Stand-in for DevExpress.Persistent.BaseImpl.BaseObject (persistent base with a Guid key).
using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    public enum OidInitializationMode
    {
        OnObjectInitializing,
        AfterConstruction
    }

    // Persistent base whose key Oid is a new Guid for every new object (given in AfterConstruction, or already
    // in the constructor with OnObjectInitializing).
    [NonPersistent]
    public class BaseObject : XPCustomObject
    {
        private Guid oid;

        static BaseObject()
        {
            OidInitializationMode = OidInitializationMode.AfterConstruction;
        }

        public BaseObject()
        {
        }

        public BaseObject(Session session)
            : base(session)
        {
            if (OidInitializationMode == OidInitializationMode.OnObjectInitializing && oid == Guid.Empty && session != null && !session.IsObjectsLoading)
            {
                oid = Guid.NewGuid();
            }
        }

        public static OidInitializationMode OidInitializationMode { get; set; }

        [Key(false)]
        [Browsable(false)]
        public Guid Oid
        {
            get { return oid; }
            set { SetPropertyValue("Oid", ref oid, value); }
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            if (oid == Guid.Empty)
            {
                oid = Guid.NewGuid();
            }
        }
    }
}
