// Stand-in for DevExpress XPO persistent object base classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Xpo
{
    // Base of persistent objects: property storage, change notification to the session, delayed properties and
    // association collections.
    public abstract class PersistentBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, object> delayedValues = new Dictionary<string, object>();
        private readonly Dictionary<string, XPBaseCollection> collections = new Dictionary<string, XPBaseCollection>();

        // An object made without a session (it cannot be saved).
        protected PersistentBase()
        {
        }

        protected PersistentBase(Session session)
        {
            Session = session;
            if (session != null && session.RegisterConstructed(this))
            {
                AfterConstruction();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public Session Session { get; internal set; }

        [Browsable(false)]
        public bool IsDeleted { get; internal set; }

        [Browsable(false)]
        public bool IsLoading { get; internal set; }

        public virtual void AfterConstruction()
        {
        }

        protected internal virtual void OnSaving()
        {
        }

        protected internal virtual void OnSaved()
        {
        }

        protected internal virtual void OnDeleting()
        {
        }

        protected internal virtual void OnLoaded()
        {
        }

        public virtual void Save() => RequireSession().Save(this);

        public virtual void Delete() => RequireSession().Delete(this);

        public virtual void Reload() => RequireSession().Reload(this);

        private Session RequireSession()
        {
            if (Session == null)
            {
                throw new InvalidOperationException("The " + GetType().Name + " object was made without a session.");
            }
            return Session;
        }

        public T GetPropertyValue<T>(string propertyName)
        {
            object value;
            return values.TryGetValue(propertyName, out value) && value is T ? (T)value : default(T);
        }

        public bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (Equals(propertyValueHolder, newValue))
            {
                return false;
            }
            T oldValue = propertyValueHolder;
            propertyValueHolder = newValue;
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        public bool SetPropertyValue(string propertyName, object newValue)
        {
            object oldValue;
            values.TryGetValue(propertyName, out oldValue);
            values[propertyName] = newValue;
            return ChangedFrom(propertyName, oldValue, newValue);
        }

        // Reads a [Delayed] property, its column being read on first use.
        public T GetDelayedPropertyValue<T>(string propertyName)
        {
            object value;
            if (!delayedValues.TryGetValue(propertyName, out value))
            {
                value = Session == null || IsLoading ? null : Session.LoadDelayedValue(this, propertyName);
                delayedValues[propertyName] = value;
            }
            return value is T ? (T)value : default(T);
        }

        public bool SetDelayedPropertyValue<T>(string propertyName, T newValue)
        {
            object oldValue;
            delayedValues.TryGetValue(propertyName, out oldValue);
            delayedValues[propertyName] = newValue;
            return ChangedFrom(propertyName, oldValue, newValue);
        }

        private bool ChangedFrom(string propertyName, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue))
            {
                return false;
            }
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        internal bool IsDelayedLoaded(string propertyName) => delayedValues.ContainsKey(propertyName);

        internal void ClearDelayedValues() => delayedValues.Clear();

        // The collection of an [Association] property: the objects of type T whose reference (the other end of
        // the association) is this object.
        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            XPBaseCollection collection;
            if (!collections.TryGetValue(propertyName, out collection))
            {
                collection = new XPCollection<T>(Session, this, propertyName);
                collections[propertyName] = collection;
            }
            return (XPCollection<T>)collection;
        }

        internal IEnumerable<XPBaseCollection> Collections => collections.Values;

        // Tells the session (a unit of work saves changed objects on commit and keeps loaded association
        // collections in step) and raises PropertyChanged.
        protected virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (IsLoading)
            {
                return;
            }
            if (Session != null)
            {
                Session.OnObjectChanged(this, propertyName, oldValue, newValue);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class XPBaseObject : PersistentBase
    {
        /// <summary>
        /// In this stub an object made with this constructor has no session, and Save, Delete and
        /// Reload throw. In XPO the parameterless constructor puts the object in the default
        /// session.
        /// </summary>
        public XPBaseObject()
        {
        }

        public XPBaseObject(Session session)
            : base(session)
        {
        }
    }

    public class XPCustomObject : XPBaseObject
    {
        public XPCustomObject()
        {
        }

        public XPCustomObject(Session session)
            : base(session)
        {
        }
    }
}
