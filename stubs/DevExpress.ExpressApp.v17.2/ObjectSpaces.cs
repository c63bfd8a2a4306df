// Stand-in for XAF object spaces and their providers (non-persistent, and XPO over the XPO stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace DevExpress.ExpressApp
{
    public interface IObjectSpace : IDisposable
    {
        event EventHandler Committed;
        event EventHandler Reloaded;

        ITypesInfo TypesInfo { get; }
        bool IsModified { get; }
        bool IsDisposed { get; }
        object CreateObject(Type type);
        object FindObject(Type objectType, CriteriaOperator criteria);
        object FindObject(Type objectType, CriteriaOperator criteria, bool inTransaction);
        T FindObject<T>(CriteriaOperator criteria);
        object GetObject(object objectFromDifferentObjectSpace);
        object GetObjectByKey(Type type, object key);
        object GetKeyValue(object obj);
        string GetKeyValueAsString(object obj);
        object GetObjectKey(Type objectType, string objectKeyString);
        IList GetObjects(Type type, CriteriaOperator criteria);
        IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting);
        bool IsNewObject(object obj);
        bool IsDeletedObject(object obj);
        bool IsObjectToSave(object obj);
        bool IsObjectToDelete(object obj);
        bool Contains(object obj);
        void SetModified(object obj);
        void Delete(object obj);
        void CommitChanges();
        void Rollback();
        void Refresh();
    }

    public interface IObjectSpaceProvider
    {
        ITypesInfo TypesInfo { get; }
        IEntityStore EntityStore { get; }
        IObjectSpace CreateObjectSpace();
    }

    public class ObjectsGettingEventArgs : EventArgs
    {
        public ObjectsGettingEventArgs(Type objectType, CriteriaOperator criteria)
        {
            ObjectType = objectType;
            Criteria = criteria;
        }

        public Type ObjectType { get; }
        public CriteriaOperator Criteria { get; }
        public IList Objects { get; set; }
    }

    public class ObjectSpaceCreatedEventArgs : EventArgs
    {
        public ObjectSpaceCreatedEventArgs(IObjectSpace objectSpace)
        {
            ObjectSpace = objectSpace;
        }

        public IObjectSpace ObjectSpace { get; }
    }

    // Objects in memory: those it created and those ObjectsGetting handlers supply per type. Its members are virtual,
    // so an object space handing objects on to another store can derive from it.
    public class NonPersistentObjectSpace : IObjectSpace
    {
        private readonly List<object> objects = new List<object>();
        private readonly List<object> deleted = new List<object>();
        private bool modified;

        public NonPersistentObjectSpace(ITypesInfo typesInfo, IEntityStore entityStore)
        {
            TypesInfo = typesInfo;
            EntityStore = entityStore;
        }

        public event EventHandler Committed;
        public event EventHandler Reloaded;
        public event EventHandler<ObjectsGettingEventArgs> ObjectsGetting;
        public event EventHandler<CancelEventArgs> Committing;

        public ITypesInfo TypesInfo { get; }
        public IEntityStore EntityStore { get; }
        public bool IsDisposed { get; private set; }
        public virtual bool IsModified => modified;

        // The objects created or deleted here since the last commit or rollback.
        public IList ModifiedObjects => modified ? objects.Concat(deleted).Distinct().ToList() : new List<object>();

        public virtual object CreateObject(Type type)
        {
            object obj = Activator.CreateInstance(type);
            objects.Add(obj);
            modified = true;
            return obj;
        }

        public object FindObject(Type objectType, CriteriaOperator criteria) => FindObject(objectType, criteria, false);
        public virtual object FindObject(Type objectType, CriteriaOperator criteria, bool inTransaction) => GetObjects(objectType, criteria).Cast<object>().FirstOrDefault();
        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);
        public virtual object GetObject(object objectFromDifferentObjectSpace) => objectFromDifferentObjectSpace;
        public virtual object GetObjectByKey(Type type, object key) => GetObjects(type, null).Cast<object>().FirstOrDefault(o => Equals(GetKeyValue(o), key));
        public virtual object GetKeyValue(object obj) => obj == null ? null : TypesInfo.FindTypeInfo(obj.GetType()).KeyMember?.GetValue(obj) ?? obj;
        public virtual string GetKeyValueAsString(object obj) => Convert.ToString(GetKeyValue(obj));
        public virtual object GetObjectKey(Type objectType, string objectKeyString) => objectKeyString;
        public IList GetObjects(Type type, CriteriaOperator criteria) => CreateCollection(type, criteria, null);

        /// <summary>
        /// The sorting argument is ignored in this stub, so objects come back in the order the
        /// ObjectsGetting handlers and creation give them; XAF's object spaces apply the sort
        /// properties to the collection.
        /// </summary>
        public virtual IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting)
        {
            ObjectsGettingEventArgs args = new ObjectsGettingEventArgs(objectType, criteria);
            ObjectsGetting?.Invoke(this, args);
            return (args.Objects ?? new object[0]).Cast<object>().Concat(objects.Where(objectType.IsInstanceOfType)).Except(deleted).Distinct()
                .Where(o => ReferenceEquals(criteria, null) || criteria.Fit(o)).ToList();
        }

        public virtual bool IsNewObject(object obj) => objects.Contains(obj);
        public virtual bool IsDeletedObject(object obj) => deleted.Contains(obj);
        public virtual bool IsObjectToSave(object obj) => modified && obj != null && !deleted.Contains(obj);
        public virtual bool IsObjectToDelete(object obj) => deleted.Contains(obj);
        public virtual bool Contains(object obj) => objects.Contains(obj);
        public virtual void SetModified(object obj) => modified = true;

        public virtual void Delete(object obj)
        {
            deleted.Add(obj);
            modified = true;
        }

        public void CommitChanges()
        {
            CancelEventArgs args = new CancelEventArgs();
            Committing?.Invoke(this, args);
            if (!args.Cancel)
            {
                OnCommitting(args);
            }
            if (!args.Cancel)
            {
                CommitChangesCore();
                modified = false;
                Committed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCommitting(CancelEventArgs args)
        {
        }

        protected virtual void CommitChangesCore() => objects.RemoveAll(deleted.Contains);

        public virtual void Rollback()
        {
            deleted.Clear();
            modified = false;
        }

        public virtual void Refresh()
        {
            modified = false;
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dispose() => IsDisposed = true;
    }

    public class NonPersistentObjectSpaceProvider : IObjectSpaceProvider
    {
        public NonPersistentObjectSpaceProvider(ITypesInfo typesInfo, NonPersistentTypeInfoSource typeInfoSource)
        {
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            EntityStore = typeInfoSource ?? new NonPersistentTypeInfoSource(TypesInfo);
        }

        public ITypesInfo TypesInfo { get; }
        public IEntityStore EntityStore { get; }
        public virtual IObjectSpace CreateObjectSpace() => new NonPersistentObjectSpace(TypesInfo, EntityStore);
    }
}

namespace DevExpress.ExpressApp.Xpo
{
    public delegate UnitOfWork CreateUnitOfWorkHandler();

    // Gives an XPO data store (the maker's AutoCreateConnectionProvider implements it).
    public interface IXpoDataStoreProvider
    {
        IDataStore CreateWorkingStore();
    }

    // A store over a connection, or over the SQLite file a connection string names ("Data Source=path" or the path).
    public class ConnectionDataStoreProvider : IXpoDataStoreProvider
    {
        public ConnectionDataStoreProvider(string connectionString, IDbConnection connection)
        {
            ConnectionString = connectionString;
            Connection = connection;
        }

        public string ConnectionString { get; }
        public IDbConnection Connection { get; private set; }

        public IDataStore CreateWorkingStore()
        {
            string path = (ConnectionString ?? string.Empty).Split(';').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && p[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase)).Select(p => p[1].Trim()).FirstOrDefault();
            // The store is always SQLite in this stub, whatever provider the connection string
            // names; XAF's ConnectionDataStoreProvider asks XPO for the connection provider the
            // connection string names.
            return new SQLiteConnectionProvider(Connection = Connection ?? SQLiteConnectionProvider.CreateConnection(path ?? ConnectionString));
        }
    }

    public static class XpoTypesInfoHelper
    {
        public static ITypesInfo GetTypesInfo() => XafTypesInfo.Instance;

        public static void ForceInitialize() => XafTypesInfo.Instance.PersistentTypes.ToList().ForEach(t => t.Members.ToList());
    }

    // An object space over one unit of work (made by the handler when first needed, and anew after Refresh and
    // Rollback). CommitChanges calls OnCommitting, then commits the unit of work.
    public class XPObjectSpace : IObjectSpace
    {
        private readonly CreateUnitOfWorkHandler createUnitOfWork;
        private UnitOfWork session;
        private bool modified;

        public XPObjectSpace(ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, CreateUnitOfWorkHandler createUnitOfWorkDelegate)
        {
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            XpoTypeInfoSource = xpoTypeInfoSource;
            createUnitOfWork = createUnitOfWorkDelegate;
        }

        public event EventHandler Committed;
        public event EventHandler Reloaded;

        public ITypesInfo TypesInfo { get; }
        public XpoTypeInfoSource XpoTypeInfoSource { get; }
        public bool IsDisposed { get; private set; }
        public Session Session => session ?? (session = createUnitOfWork());
        public IDbConnection Connection => Session.Connection;
        public virtual bool IsModified => modified || (session != null && session.GetObjectsToSave().Count > 0);

        public virtual object CreateObject(Type type)
        {
            object obj = CreateObjectCore(type);
            modified = true;
            return obj;
        }

        protected virtual object CreateObjectCore(Type objectType) => Activator.CreateInstance(objectType, Session);
        public object FindObject(Type objectType, CriteriaOperator criteria) => FindObject(objectType, criteria, false);
        /// <summary>
        /// inTransaction is ignored in this stub, so only the unit of work's own lookup is used; in
        /// XAF, passing true also matches objects changed or created in the object space but not
        /// yet committed.
        /// </summary>
        public virtual object FindObject(Type objectType, CriteriaOperator criteria, bool inTransaction) => Session.FindObject(objectType, criteria);
        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);

        // The same object in this object space (by key); null for an object never saved.
        public virtual object GetObject(object objectFromDifferentObjectSpace)
        {
            PersistentBase persistent = objectFromDifferentObjectSpace as PersistentBase;
            if (persistent == null || persistent.Session == session)
            {
                return objectFromDifferentObjectSpace;
            }
            return persistent.Session != null && persistent.Session.IsNewObject(persistent) ? null : GetObjectByKey(persistent.GetType(), GetKeyValue(persistent));
        }

        public virtual object GetObjectByKey(Type type, object key) => key == null ? null : Session.GetObjectByKey(type, key);
        public virtual object GetKeyValue(object obj) => obj is PersistentBase ? (((PersistentBase)obj).Session ?? Session).GetKeyValue(obj) : null;
        public virtual string GetKeyValueAsString(object obj) => Convert.ToString(GetKeyValue(obj));

        public virtual object GetObjectKey(Type objectType, string objectKeyString)
        {
            Type keyType = TypesInfo.FindTypeInfo(objectType).KeyMember?.MemberType;
            return keyType == null || objectKeyString == null ? objectKeyString
                : keyType == typeof(Guid) ? new Guid(objectKeyString) : Convert.ChangeType(objectKeyString, keyType, System.Globalization.CultureInfo.InvariantCulture);
        }

        public IList GetObjects(Type type, CriteriaOperator criteria) => CreateCollection(type, criteria, null);
        /// <summary>
        /// The sorting argument is ignored in this stub, so the XPCollection is unsorted; XAF's
        /// XPObjectSpace passes the sort properties on to the collection.
        /// </summary>
        public virtual IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting) => new XPCollection(Session, objectType, criteria);
        public virtual bool IsNewObject(object obj) => Session.IsNewObject(obj);
        public virtual bool IsDeletedObject(object obj) => Session.IsObjectToDelete(obj) || Session.IsObjectMarkedDeleted(obj);
        public virtual bool IsObjectToSave(object obj) => Session.IsObjectToSave(obj);
        public virtual bool IsObjectToDelete(object obj) => Session.IsObjectToDelete(obj);
        public virtual bool Contains(object obj) => obj is PersistentBase && ((PersistentBase)obj).Session == session;

        public virtual void SetModified(object obj)
        {
            modified = true;
            if (Contains(obj))
            {
                Session.Save(obj);
            }
        }

        public virtual void Delete(object obj)
        {
            Session.Delete(obj);
            modified = true;
        }

        public void CommitChanges()
        {
            CancelEventArgs args = new CancelEventArgs();
            // Only OnCommitting runs before the commit in this stub; XAF's object spaces also
            // raise a Committing event whose handlers can cancel the commit.
            OnCommitting(args);
            if (!args.Cancel)
            {
                Session.CommitTransaction();
                modified = false;
                Committed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCommitting(CancelEventArgs args)
        {
        }

        /// <summary>
        /// In this stub, Rollback(bool) ignores askConfirmation and always drops the changes at
        /// once; in XAF, passing true lets the object space ask for confirmation before a modified
        /// object space is rolled back.
        /// </summary>
        public void Rollback() => Rollback(false);

        // Drops the changes: the unit of work is replaced, so objects are read again.
        public virtual void Rollback(bool askConfirmation) => ResetSession();

        public virtual void Refresh()
        {
            ResetSession();
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        private void ResetSession()
        {
            session?.RollbackTransaction();
            session?.Dispose();
            session = null;
            modified = false;
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
            session?.Dispose();
        }
    }

    // XPO object spaces over a data layer made (by CreateDataLayer) from the data store provider at the first
    // CreateObjectSpace(); the entity store is the XPO classes of the types info.
    public class XPObjectSpaceProvider : IObjectSpaceProvider
    {
        private readonly IXpoDataStoreProvider dataStoreProvider;

        public XPObjectSpaceProvider(string connectionString) : this(connectionString, null) { }
        public XPObjectSpaceProvider(IDbConnection connection) : this(null, connection) { }
        public XPObjectSpaceProvider(string connectionString, IDbConnection connection) : this(new ConnectionDataStoreProvider(connectionString, connection), null, null) { }
        /// <summary>
        /// In this stub, threadSafe and useSeparateDataLayers are ignored here and in the overloads
        /// below, and one SimpleDataLayer is always built; in XAF, threadSafe set to true gives a
        /// ThreadSafeDataLayer.
        /// </summary>
        public XPObjectSpaceProvider(string connectionString, IDbConnection connection, bool threadSafe) : this(connectionString, connection) { }
        public XPObjectSpaceProvider(string connectionString, IDbConnection connection, bool threadSafe, bool useSeparateDataLayers) : this(connectionString, connection) { }
        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider) : this(dataStoreProvider, null, null) { }
        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, bool threadSafe) : this(dataStoreProvider, null, null) { }
        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, bool threadSafe, bool useSeparateDataLayers) : this(dataStoreProvider, null, null) { }
        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, bool threadSafe) : this(dataStoreProvider, typesInfo, xpoTypeInfoSource) { }
        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource, bool threadSafe, bool useSeparateDataLayers) : this(dataStoreProvider, typesInfo, xpoTypeInfoSource) { }

        public XPObjectSpaceProvider(IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource xpoTypeInfoSource)
        {
            this.dataStoreProvider = dataStoreProvider;
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            XpoTypeInfoSource = xpoTypeInfoSource ?? new XpoTypeInfoSource(TypesInfo);
        }

        public ITypesInfo TypesInfo { get; }
        public XpoTypeInfoSource XpoTypeInfoSource { get; }
        public IDataLayer DataLayer { get; private set; }
        public IEntityStore EntityStore => XpoTypeInfoSource;

        public IObjectSpace CreateObjectSpace()
        {
            DataLayer = DataLayer ?? CreateDataLayer(dataStoreProvider.CreateWorkingStore());
            return CreateObjectSpaceCore();
        }

        protected virtual IObjectSpace CreateObjectSpaceCore() => new XPObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer));
        protected virtual UnitOfWork CreateUnitOfWork(IDataLayer dataLayer) => new UnitOfWork(dataLayer);
        protected virtual IDataLayer CreateDataLayer(IDataStore dataStore) => new SimpleDataLayer(dataStore);
    }
}
