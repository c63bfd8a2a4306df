// Stand-in for the QuabeRa data providers: data stores over SQLite files and the main object space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using QuabeRa.Data.Interfaces;

namespace QuabeRa.Data.Providers
{
    /// <summary>
    /// The data store of a configuration's data file, created (with its folder) when missing.
    /// </summary>
    public class AutoCreateConnectionProvider : IXpoDataStoreProvider
    {
        private readonly ISoftwareConfiguration configuration;

        public AutoCreateConnectionProvider(ISoftwareConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            this.configuration = configuration;
        }

        public IDataStore CreateWorkingStore()
        {
            return new SQLiteConnectionProvider(SQLiteConnectionProvider.CreateConnection(configuration.DatabasePath));
        }
    }

    /// <summary>
    /// The data store over an open connection (the program's data file).
    /// </summary>
    public class AutoCreateConnectionDataProvider : IXpoDataStoreProvider
    {
        private readonly IDbConnection connection;

        public AutoCreateConnectionDataProvider(IDbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            this.connection = connection;
        }

        public IDataStore CreateWorkingStore()
        {
            return new SQLiteConnectionProvider(connection);
        }
    }

    /// <summary>
    /// A non-persistent object space that hands the persistent objects (XPO classes) to its data
    /// object space: they are created, read, deleted and committed there.
    /// </summary>
    public class MainObjectSpace : NonPersistentObjectSpace, IDataObjectSpace
    {
        private readonly IDataObjectSpace data;

        public MainObjectSpace(ITypesInfo typesInfo, IEntityStore entityStore, IDataObjectSpace dataObjectSpace)
            : base(typesInfo, entityStore)
        {
            if (dataObjectSpace == null)
            {
                throw new ArgumentNullException("dataObjectSpace");
            }
            data = dataObjectSpace;
        }

        public IDataObjectSpace DataObjectSpace
        {
            get { return data; }
        }

        public Session Session
        {
            get { return data.Session; }
        }

        public override bool IsModified
        {
            get { return base.IsModified || data.IsModified; }
        }

        public Session GetSession(Type objectType)
        {
            return data.GetSession(objectType);
        }

        private static bool IsPersistent(Type type)
        {
            return type != null && typeof(PersistentBase).IsAssignableFrom(type);
        }

        private static bool IsPersistent(object obj)
        {
            return obj is PersistentBase;
        }

        public override object CreateObject(Type type) => IsPersistent(type) ? data.CreateObject(type) : base.CreateObject(type);
        public override object FindObject(Type objectType, CriteriaOperator criteria, bool inTransaction) => IsPersistent(objectType) ? data.FindObject(objectType, criteria, inTransaction) : base.FindObject(objectType, criteria, inTransaction);
        public override object GetObject(object obj) => IsPersistent(obj) ? data.GetObject(obj) : base.GetObject(obj);
        public override object GetObjectByKey(Type type, object key) => IsPersistent(type) ? data.GetObjectByKey(type, key) : base.GetObjectByKey(type, key);
        public override object GetKeyValue(object obj) => IsPersistent(obj) ? data.GetKeyValue(obj) : base.GetKeyValue(obj);
        public override string GetKeyValueAsString(object obj) => IsPersistent(obj) ? data.GetKeyValueAsString(obj) : base.GetKeyValueAsString(obj);
        public override object GetObjectKey(Type objectType, string objectKeyString) => IsPersistent(objectType) ? data.GetObjectKey(objectType, objectKeyString) : base.GetObjectKey(objectType, objectKeyString);
        public override IList CreateCollection(Type objectType, CriteriaOperator criteria, IList<SortProperty> sorting) => IsPersistent(objectType) ? data.CreateCollection(objectType, criteria, sorting) : base.CreateCollection(objectType, criteria, sorting);
        public override bool IsNewObject(object obj) => IsPersistent(obj) ? data.IsNewObject(obj) : base.IsNewObject(obj);
        public override bool IsDeletedObject(object obj) => IsPersistent(obj) ? data.IsDeletedObject(obj) : base.IsDeletedObject(obj);
        public override bool IsObjectToSave(object obj) => IsPersistent(obj) ? data.IsObjectToSave(obj) : base.IsObjectToSave(obj);
        public override bool IsObjectToDelete(object obj) => IsPersistent(obj) ? data.IsObjectToDelete(obj) : base.IsObjectToDelete(obj);
        public override bool Contains(object obj) => IsPersistent(obj) ? data.Contains(obj) : base.Contains(obj);

        public override void SetModified(object obj)
        {
            if (IsPersistent(obj))
            {
                data.SetModified(obj);
            }
            else
            {
                base.SetModified(obj);
            }
        }

        public override void Delete(object obj)
        {
            if (IsPersistent(obj))
            {
                data.Delete(obj);
            }
            else
            {
                base.Delete(obj);
            }
        }

        protected override void CommitChangesCore()
        {
            base.CommitChangesCore();
            data.CommitChanges();
        }

        public override void Rollback()
        {
            data.Rollback();
            base.Rollback();
        }

        public override void Refresh()
        {
            data.Refresh();
            base.Refresh();
        }

        public override void Dispose()
        {
            data.Dispose();
            base.Dispose();
        }
    }
}
