// Stand-in for DevExpress XPO collections (a type's objects, or an association's children).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    // Reads its objects from the session on first use. An association collection holds the children whose
    // reference points at the owner (saved or pending); Add and Remove set that reference.
    public abstract class XPBaseCollection : IList
    {
        private List<object> items;

        protected XPBaseCollection(Session session, Type objectType, CriteriaOperator criteria, bool loadingEnabled)
        {
            Session = session;
            ObjectType = objectType;
            Criteria = criteria;
            LoadingEnabled = loadingEnabled;
        }

        internal XPBaseCollection(Session session, Type objectType, PersistentBase owner, string propertyName)
            : this(session, objectType, null, true)
        {
            Owner = owner;
            AssociationAttribute association = (AssociationAttribute)Attribute.GetCustomAttribute(owner.GetType().GetProperty(propertyName), typeof(AssociationAttribute));
            string name = association == null ? null : association.Name;
            IEnumerable<PersistentMember> references = PersistentClass.GetRequired(objectType).Members.Where(m => m.IsReference && m.MemberType.IsInstanceOfType(owner));
            Reference = references.FirstOrDefault(m => name != null && Attribute.GetCustomAttributes(m.Property, typeof(AssociationAttribute)).Any(a => ((AssociationAttribute)a).Name == name))
                ?? references.FirstOrDefault();
            if (Reference == null)
            {
                throw new InvalidOperationException(objectType.Name + " has no reference to " + owner.GetType().Name + " for " + propertyName + ".");
            }
        }

        public Session Session { get; private set; }

        public Type ObjectType { get; private set; }

        public CriteriaOperator Criteria { get; set; }

        public bool LoadingEnabled { get; set; }

        internal PersistentBase Owner { get; private set; }

        internal PersistentMember Reference { get; private set; }

        internal bool IsLoaded => items != null;

        private List<object> Items
        {
            get
            {
                if (items == null && Owner != null)
                {
                    items = Session.IsNewObject(Owner) ? new List<object>() : Session.GetObjects(ObjectType, new BinaryOperator(new OperandProperty(Reference.Name), new OperandValue(Owner), BinaryOperatorType.Equal)).Cast<object>().ToList();
                    items.AddRange(Session.PendingObjects.Where(o => ObjectType.IsInstanceOfType(o) && Reference.GetValue(o) == Owner && !items.Contains(o)));
                }
                if (items == null)
                {
                    items = LoadingEnabled && Session != null ? Session.GetObjects(ObjectType, Criteria).Cast<object>().ToList() : new List<object>();
                }
                return items;
            }
        }

        public void Reload() => items = null;

        public int Count => Items.Count;

        public object this[int index]
        {
            get { return Items[index]; }
            set { throw new NotSupportedException(); }
        }

        public int Add(object newObject)
        {
            if (Owner != null && Reference.GetValue(newObject) != Owner)
            {
                Reference.SetValue(newObject, Owner);
            }
            AddLoaded(newObject);
            return Items.IndexOf(newObject);
        }

        public void Remove(object theObject)
        {
            if (Owner != null && Reference.GetValue(theObject) == Owner)
            {
                Reference.SetValue(theObject, null);
            }
            Items.Remove(theObject);
        }

        internal void AddLoaded(object obj)
        {
            if (!Items.Contains(obj))
            {
                Items.Add(obj);
            }
        }

        internal void RemoveLoaded(object obj) => Items.Remove(obj);

        public bool Contains(object value) => Items.Contains(value);

        public int IndexOf(object value) => Items.IndexOf(value);

        public void Clear() => Items.ToList().ForEach(Remove);

        public void Insert(int index, object value) => Add(value);

        public void RemoveAt(int index) => Remove(Items[index]);

        public bool IsReadOnly => false;

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class XPCollection : XPBaseCollection
    {
        public XPCollection(Session session, Type objectType, CriteriaOperator criteria = null)
            : base(session, objectType, criteria, true)
        {
        }
    }

    public class XPCollection<T> : XPBaseCollection, ICollection<T>
    {
        public XPCollection(Session session, bool loadingEnabled = true)
            : base(session, typeof(T), null, loadingEnabled)
        {
        }

        public XPCollection(Session session, CriteriaOperator criteria)
            : base(session, typeof(T), criteria, true)
        {
        }

        internal XPCollection(Session session, PersistentBase owner, string propertyName)
            : base(session, typeof(T), owner, propertyName)
        {
        }

        public new T this[int index] => (T)base[index];

        public void Add(T newObject) => base.Add(newObject);

        public bool Remove(T theObject)
        {
            bool found = Contains(theObject);
            base.Remove(theObject);
            return found;
        }

        public bool Contains(T item) => base.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => base.CopyTo(array, arrayIndex);

        public new IEnumerator<T> GetEnumerator()
        {
            IEnumerator items = base.GetEnumerator();
            while (items.MoveNext())
            {
                yield return (T)items.Current;
            }
        }
    }
}
