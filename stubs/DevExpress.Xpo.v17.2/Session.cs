// Stand-in for DevExpress XPO sessions and units of work over SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    // Loads and saves persistent objects, one instance per row and session. Outside a transaction Save and
    // Delete write at once; inside one (always, for a unit of work) new, changed and deleted objects are
    // written by CommitTransaction. Deletion sets the row's GCRecord; queries skip such rows until
    // PurgeDeletedObjects removes them.
    public class Session : IDisposable
    {
        private static readonly Random random = new Random();
        private readonly Dictionary<string, PersistentBase> identityMap = new Dictionary<string, PersistentBase>();
        private readonly List<PersistentBase> newObjects = new List<PersistentBase>();
        private readonly List<PersistentBase> toSave = new List<PersistentBase>();
        private readonly List<PersistentBase> toDelete = new List<PersistentBase>();
        private int loadingCount;

        public Session(IDataLayer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }
            DataLayer = layer;
            // In this stub LockingOption is only stored: Write updates rows with no lock check and
            // no OptimisticLockField column. XPO's optimistic locking keeps that column and throws
            // a LockingException when the row was changed by someone else.
            LockingOption = LockingOption.Optimistic;
            InTransaction = KeepsTransaction;
        }

        public IDataLayer DataLayer { get; private set; }

        public IDbConnection Connection => DataLayer.Connection;

        public LockingOption LockingOption { get; set; }

        public bool IsObjectsLoading => loadingCount > 0;

        public bool InTransaction { get; private set; }

        protected virtual bool KeepsTransaction => false;

        internal IEnumerable<PersistentBase> PendingObjects => newObjects.Union(toSave).ToList();

        public ICollection GetObjectsToSave() => toSave.ToList();

        // Called by the PersistentBase constructor; true when the object is new (not being loaded).
        internal bool RegisterConstructed(PersistentBase obj)
        {
            if (IsObjectsLoading)
            {
                return false;
            }
            newObjects.Add(obj);
            if (InTransaction)
            {
                toSave.Add(obj);
            }
            return true;
        }

        internal void OnObjectChanged(PersistentBase obj, string propertyName, object oldValue, object newValue)
        {
            PersistentClass info = PersistentClass.Get(obj.GetType());
            PersistentMember member = info == null ? null : info.FindMember(propertyName);
            if (member != null && member.IsReference)
            {
                ForLoadedCollection(oldValue, obj, member, c => c.RemoveLoaded(obj));
                ForLoadedCollection(newValue, obj, member, c => c.AddLoaded(obj));
            }
            if (InTransaction && member != null && !obj.IsDeleted && !toSave.Contains(obj))
            {
                toSave.Add(obj);
            }
        }

        private static void ForLoadedCollection(object owner, PersistentBase child, PersistentMember reference, Action<XPBaseCollection> action)
        {
            PersistentBase parent = owner as PersistentBase;
            foreach (XPBaseCollection collection in parent == null ? new XPBaseCollection[0] : parent.Collections.ToArray())
            {
                if (collection.IsLoaded && collection.Reference.Name == reference.Name && collection.ObjectType.IsInstanceOfType(child))
                {
                    action(collection);
                }
            }
        }

        public bool IsNewObject(object theObject) => newObjects.Contains(theObject as PersistentBase);

        public bool IsObjectToSave(object theObject) => toSave.Contains(theObject as PersistentBase);

        public bool IsObjectToDelete(object theObject) => toDelete.Contains(theObject as PersistentBase);

        public bool IsObjectMarkedDeleted(object theObject) => theObject is PersistentBase && ((PersistentBase)theObject).IsDeleted;

        public object GetKeyValue(object theObject)
        {
            return theObject == null ? null : PersistentClass.GetRequired(theObject.GetType()).Key.GetValue(theObject);
        }

        public void Save(object theObject)
        {
            PersistentBase obj = theObject as PersistentBase;
            if (obj != null && !obj.IsDeleted && !toSave.Contains(obj))
            {
                toSave.Add(obj);
            }
            if (!InTransaction)
            {
                Flush();
            }
        }

        // Marks the object deleted, with the children of its [Aggregated] collections.
        public void Delete(object theObject)
        {
            PersistentBase obj = theObject as PersistentBase;
            if (obj == null || obj.IsDeleted)
            {
                return;
            }
            obj.OnDeleting();
            obj.IsDeleted = true;
            foreach (PersistentMember member in PersistentClass.GetRequired(obj.GetType()).Members.Where(m => m.IsReference))
            {
                ForLoadedCollection(member.GetValue(obj), obj, member, c => c.RemoveLoaded(obj));
            }
            foreach (PropertyInfo property in obj.GetType().GetProperties().Where(p => p.IsDefined(typeof(AggregatedAttribute), true)))
            {
                XPBaseCollection children = property.GetValue(obj, null) as XPBaseCollection;
                if (children != null)
                {
                    Delete(children);
                }
            }
            toSave.Remove(obj);
            if (!newObjects.Remove(obj))
            {
                toDelete.Add(obj);
            }
            if (!InTransaction)
            {
                Flush();
            }
        }

        public void Delete(ICollection objects)
        {
            foreach (object obj in objects.Cast<object>().ToList())
            {
                Delete(obj);
            }
        }

        public void CommitTransaction()
        {
            Flush();
            InTransaction = KeepsTransaction;
        }

        // Drops the pending changes: changed and deleted objects are read again, new ones dropped.
        public void RollbackTransaction()
        {
            List<PersistentBase> changed = toSave.Union(toDelete).Except(newObjects).ToList();
            newObjects.ForEach(o => o.IsDeleted = true);
            newObjects.Clear();
            toSave.Clear();
            toDelete.Clear();
            changed.ForEach(Reload);
            InTransaction = KeepsTransaction;
        }

        // Writes the objects to save (with the new objects they reference) and the deletions in one database
        // transaction.
        private void Flush()
        {
            HashSet<PersistentBase> prepared = new HashSet<PersistentBase>();
            for (PersistentBase next; (next = toSave.FirstOrDefault(o => !prepared.Contains(o))) != null; next.OnSaving())
            {
                prepared.Add(next);
            }
            List<PersistentBase> saving = new List<PersistentBase>();
            toSave.ToList().ForEach(o => AddWithNewReferences(o, saving));
            using (IDbTransaction transaction = Connection.BeginTransaction())
            {
                saving.ForEach(Write);
                foreach (PersistentBase obj in toDelete)
                {
                    PersistentClass info = PersistentClass.GetRequired(obj.GetType());
                    Schema.Ensure(Connection, info, false);
                    Schema.Execute(Connection, "UPDATE [" + info.Table + "] SET [GCRecord] = @p0 WHERE [" + info.Key.Name + "] = @p1", random.Next(1, int.MaxValue), info.Key.GetValue(obj));
                }
                transaction.Commit();
            }
            foreach (PersistentBase obj in saving)
            {
                newObjects.Remove(obj);
                identityMap[MapKey(PersistentClass.GetRequired(obj.GetType()), GetKeyValue(obj))] = obj;
            }
            toSave.Clear();
            toDelete.Clear();
            saving.ForEach(o => o.OnSaved());
        }

        private void AddWithNewReferences(PersistentBase obj, List<PersistentBase> saving)
        {
            if (!obj.IsDeleted && !saving.Contains(obj) && obj.Session == this)
            {
                saving.Add(obj);
                foreach (PersistentMember member in PersistentClass.GetRequired(obj.GetType()).Members.Where(m => m.IsReference))
                {
                    PersistentBase referenced = member.GetValue(obj) as PersistentBase;
                    if (IsNewObject(referenced))
                    {
                        AddWithNewReferences(referenced, saving);
                    }
                }
            }
        }

        private void Write(PersistentBase obj)
        {
            PersistentClass info = PersistentClass.GetRequired(obj.GetType());
            Schema.Ensure(Connection, info, false);
            object key = info.Key.GetValue(obj);
            // This stub fills in only an empty Guid key, whether or not the key is marked to be
            // generated, and writes an integer key as it stands, so new objects keep 0. XPO takes
            // a generated integer key from the database.
            if (key is Guid && (Guid)key == Guid.Empty)
            {
                info.Key.SetValue(obj, key = Guid.NewGuid());
            }
            bool isNew = newObjects.Contains(obj);
            List<PersistentMember> members = info.Members.Where(m => !m.IsDelayed || isNew || obj.IsDelayedLoaded(m.Name)).ToList();
            using (IDbCommand command = Connection.CreateCommand())
            {
                List<string> sets = members.Select(m => "[" + m.Name + "] = " + Schema.AddParameter(command, m.GetValue(obj))).ToList();
                string keyParameter = Schema.AddParameter(command, key);
                command.CommandText = "UPDATE [" + info.Table + "] SET " + string.Join(", ", sets) + " WHERE [" + info.Key.Name + "] = " + keyParameter;
                if (!isNew && (sets.Count == 0 || command.ExecuteNonQuery() > 0))
                {
                    return;
                }
                string columns = string.Join(", ", members.Concat(new[] { info.Key }).Select(m => "[" + m.Name + "]"));
                command.CommandText = "INSERT OR REPLACE INTO [" + info.Table + "] (" + columns + ") VALUES ("
                    + string.Join(", ", Enumerable.Range(0, command.Parameters.Count).Select(i => "@p" + i)) + ")";
                command.ExecuteNonQuery();
            }
        }

        public ICollection GetObjects(Type type, CriteriaOperator criteria)
        {
            return TablesOf(type).SelectMany(info => Query(info, criteria, false)).ToList();
        }

        public ICollection GetDeletedObjects(Type type) => TablesOf(type).SelectMany(info => Query(info, null, true)).ToList();

        public object FindObject(Type type, CriteriaOperator criteria) => GetObjects(type, criteria).Cast<object>().FirstOrDefault();

        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);

        public object GetObjectByKey(Type type, object key)
        {
            List<PersistentClass> tables = key == null ? new List<PersistentClass>() : TablesOf(type).ToList();
            foreach (PersistentClass info in tables)
            {
                PersistentBase known;
                if (identityMap.TryGetValue(MapKey(info, key), out known))
                {
                    return known.IsDeleted ? null : known;
                }
            }
            return tables.SelectMany(info => Query(info, new BinaryOperator(info.Key.Name, key), false)).FirstOrDefault();
        }

        public T GetObjectByKey<T>(object key) => (T)GetObjectByKey(typeof(T), key);

        // The tables a query on the type reads: its own (made when missing) and those of its subclasses that
        // exist.
        private IEnumerable<PersistentClass> TablesOf(Type type)
        {
            PersistentClass root = PersistentClass.GetRequired(type);
            foreach (PersistentClass info in root.ConcreteClasses.Where(c => c == root || Schema.TableExists(Connection, c.Table)))
            {
                Schema.Ensure(Connection, info, false);
                yield return info;
            }
        }

        private static string MapKey(PersistentClass info, object key)
        {
            return info.Table + "|" + Convert.ToString(DbValues.ToDb(key), System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant();
        }

        private List<PersistentBase> Query(PersistentClass info, CriteriaOperator criteria, bool deleted)
        {
            List<PersistentMember> columns = info.Columns.Where(m => !m.IsDelayed).ToList();
            List<object[]> rows;
            bool filterInMemory = false;
            using (IDbCommand command = Connection.CreateCommand())
            {
                string where;
                try
                {
                    where = SqlCriteria.Build(criteria, info, command);
                }
                catch (NotSupportedException)
                {
                    command.Parameters.Clear();
                    where = "1=1";
                    filterInMemory = true;
                }
                command.CommandText = "SELECT " + string.Join(", ", columns.Select(m => "[" + m.Name + "]")) + " FROM [" + info.Table
                    + "] WHERE [GCRecord] IS " + (deleted ? "NOT NULL" : "NULL") + " AND " + where;
                rows = Schema.Read(command);
            }
            List<PersistentBase> result = new List<PersistentBase>();
            foreach (object[] row in rows)
            {
                PersistentBase obj;
                string mapKey = MapKey(info, DbValues.FromDb(row[0], info.Key.MemberType));
                if (!identityMap.TryGetValue(mapKey, out obj))
                {
                    obj = Create(info.Type);
                    obj.IsDeleted = deleted;
                    identityMap[mapKey] = obj;
                    Fill(obj, columns, row);
                }
                if (obj.IsDeleted == deleted && (!filterInMemory || criteria.Fit(obj)))
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        private PersistentBase Create(Type type)
        {
            loadingCount++;
            try
            {
                ConstructorInfo constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(this));
                PersistentBase obj = (PersistentBase)(constructor != null ? constructor.Invoke(new object[] { this }) : Activator.CreateInstance(type, true));
                obj.Session = this;
                return obj;
            }
            finally
            {
                loadingCount--;
            }
        }

        private void Fill(PersistentBase obj, List<PersistentMember> columns, object[] row)
        {
            obj.IsLoading = true;
            try
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    try
                    {
                        Type type = columns[i].MemberType;
                        columns[i].SetValue(obj, columns[i].IsReference ? ResolveReference(type, row[i]) : DbValues.FromDb(row[i], type));
                    }
                    catch (Exception e) when (e is TargetInvocationException || e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                        // A value the property cannot take leaves it as it is.
                    }
                }
                obj.ClearDelayedValues();
            }
            finally
            {
                obj.IsLoading = false;
            }
            obj.OnLoaded();
        }

        private object ResolveReference(Type type, object dbKey)
        {
            return dbKey is DBNull ? null : GetObjectByKey(type, DbValues.FromDb(dbKey, PersistentClass.FindKeyProperty(type).PropertyType));
        }

        internal object LoadDelayedValue(PersistentBase obj, string propertyName)
        {
            PersistentClass info = PersistentClass.GetRequired(obj.GetType());
            PersistentMember member = info.FindMember(propertyName);
            if (member == null || IsNewObject(obj))
            {
                return null;
            }
            Schema.Ensure(Connection, info, false);
            object value = Schema.Scalar(Connection, "SELECT [" + member.Name + "] FROM [" + info.Table + "] WHERE [" + info.Key.Name + "] = @p0", info.Key.GetValue(obj));
            return DbValues.FromDb(value, member.MemberType);
        }

        // Reads the object's row again (values, deletion mark, delayed values, collections).
        public void Reload(object theObject)
        {
            PersistentBase obj = theObject as PersistentBase;
            if (obj == null || IsNewObject(obj))
            {
                return;
            }
            PersistentClass info = PersistentClass.GetRequired(obj.GetType());
            Schema.Ensure(Connection, info, false);
            List<PersistentMember> columns = info.Columns.Where(m => !m.IsDelayed).ToList();
            object[] row = Schema.Read(Connection, "SELECT " + string.Join(", ", columns.Select(m => "[" + m.Name + "]")) + ", [GCRecord] FROM ["
                + info.Table + "] WHERE [" + info.Key.Name + "] = @p0", info.Key.GetValue(obj)).FirstOrDefault();
            toSave.Remove(obj);
            toDelete.Remove(obj);
            if (row != null)
            {
                obj.IsDeleted = !(row[columns.Count] is DBNull);
                Fill(obj, columns, row);
            }
            foreach (XPBaseCollection collection in obj.Collections)
            {
                collection.Reload();
            }
        }

        // Makes the tables and columns of the given classes (of every persistent class in the loaded assemblies
        // when none is given) and their XPObjectType rows.
        public void UpdateSchema(params Type[] types)
        {
            Schema.Execute(Connection, "CREATE TABLE IF NOT EXISTS [XPObjectType] ([OID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT UNIQUE, [AssemblyName] TEXT)");
            foreach (PersistentClass info in (types == null || types.Length == 0 ? PersistentClass.KnownTypes.ToArray() : types).Select(PersistentClass.Get))
            {
                if (info != null && info.HasTable)
                {
                    Schema.Ensure(Connection, info, true);
                }
            }
        }

        // Removes the rows whose GCRecord is set, in every table that has that column.
        public void PurgeDeletedObjects()
        {
            foreach (object[] table in Schema.Read(Connection, "SELECT name FROM sqlite_master WHERE type = 'table'"))
            {
                if (Schema.GetColumns(Connection, (string)table[0]).Contains("GCRecord"))
                {
                    Schema.Execute(Connection, "DELETE FROM [" + table[0] + "] WHERE [GCRecord] IS NOT NULL");
                }
            }
            foreach (string key in identityMap.Where(e => e.Value.IsDeleted && !toDelete.Contains(e.Value)).Select(e => e.Key).ToList())
            {
                identityMap.Remove(key);
            }
        }

        // The values are the parameters @p0, @p1, ... of the SQL.
        public SelectedData ExecuteQuery(string sql, params object[] values)
        {
            IEnumerable<object[]> rows = Schema.Read(Connection, sql, values).Select(r => r.Select(v => v is DBNull ? null : v).ToArray());
            return new SelectedData(new SelectStatementResult(rows.Select(r => new SelectStatementResultRow(r)).ToArray()));
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            using (IDbCommand command = Schema.Command(Connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public virtual void Dispose()
        {
            identityMap.Clear();
            newObjects.Clear();
            toSave.Clear();
            toDelete.Clear();
        }
    }

    public class UnitOfWork : Session
    {
        public UnitOfWork(IDataLayer layer)
            : base(layer)
        {
        }

        protected override bool KeepsTransaction => true;

        public void CommitChanges() => CommitTransaction();
    }
}
