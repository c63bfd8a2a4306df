// Stand-in for the QuabeRa data services: connections to SQLite data files and their upkeep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using QuabeRa.Core.Helpers.Builders;
using QuabeRa.Core.Interfaces;
using QuabeRa.Data.Interfaces;
using QuabeRa.Data.Providers;

namespace QuabeRa.Data
{
    /// <summary>
    /// A connection to one SQLite data file (created when missing), with its data layer.
    /// </summary>
    public class Connection : IConnection
    {
        private IDbConnection connection;
        private IDataLayer dataLayer;

        public Connection(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A data file path is needed.", "path");
            }
            Path = path;
        }

        public Connection(ISoftwareConfiguration config)
            : this(config.DatabasePath)
        {
        }

        public string Path { get; private set; }

        public IDataLayer DataLayer
        {
            get
            {
                if (dataLayer == null)
                {
                    dataLayer = new SimpleDataLayer(new SQLiteConnectionProvider(GetConnection()));
                }
                return dataLayer;
            }
        }

        public IDbConnection GetConnection()
        {
            if (connection == null)
            {
                connection = SQLiteConnectionProvider.CreateConnection(Path);
            }
            return connection;
        }

        public IDbSession GetSession()
        {
            return new DbSession(GetUnitOfWork());
        }

        public Session GetUnitOfWork()
        {
            return new UnitOfWork(DataLayer);
        }

        public IObjectSpace GetObjectSpace()
        {
            return new XPObjectSpaceProvider(new AutoCreateConnectionDataProvider(GetConnection())).CreateObjectSpace();
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
                dataLayer = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// The IDbSession wrapper over an XPO unit of work.
    /// </summary>
    public class DbSession : IDbSession
    {
        private readonly HashSet<Type> handedOut = new HashSet<Type>();

        public DbSession(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            Session = session;
        }

        public Session Session { get; private set; }

        /// <summary>
        /// The objects of the type marked deleted and not yet purged, as IDatabaseObject.
        /// </summary>
        public ICollection GetDeletedRecords(Type type)
        {
            List<object> records = Session.GetDeletedObjects(type).Cast<object>().ToList();
            handedOut.Add(type);
            handedOut.UnionWith(records.Select(r => r.GetType()));
            return records.Select(o => o as IDatabaseObject ?? new DatabaseRecord(Session, o)).ToList();
        }

        public object GetObjectByKey(Type type, object key)
        {
            return Session.GetObjectByKey(type, key);
        }

        /// <summary>
        /// Removes for good the deleted rows of the classes whose deleted records were asked for
        /// (the other classes keep theirs until they are asked for too).
        /// </summary>
        public void PurgeDeleted()
        {
            foreach (Type type in handedOut)
            {
                if (Convert.ToInt32(Session.ExecuteQuery("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", type.Name).ResultSet[0].Rows[0].Values[0]) > 0)
                {
                    Session.ExecuteNonQuery("DELETE FROM [" + type.Name + "] WHERE [GCRecord] IS NOT NULL");
                }
            }
            handedOut.Clear();
        }

        public void Dispose()
        {
            Session.Dispose();
        }

        /// <summary>
        /// A persistent object of a class that is no IDatabaseObject itself.
        /// </summary>
        private class DatabaseRecord : IDatabaseObject
        {
            private readonly Session session;
            private readonly object record;

            public DatabaseRecord(Session session, object record)
            {
                this.session = session;
                this.record = record;
            }

            public object GetKey()
            {
                return session.GetKeyValue(record);
            }

            public void DeleteObject()
            {
                session.Delete(record);
            }

            public void SaveChanges(bool commit)
            {
                session.Save(record);
                if (commit)
                {
                    session.CommitTransaction();
                }
            }
        }
    }

    /// <summary>
    /// The data file the program works on: its connection and default unit of work.
    /// </summary>
    public class DefaultConnectionManager : IDisposable
    {
        private static readonly DefaultConnectionManager instance = new DefaultConnectionManager();

        public static DefaultConnectionManager Instance
        {
            get { return instance; }
        }

        public IConnection Connection { get; private set; }

        public Session DefaultSession { get; private set; }

        /// <summary>
        /// Makes the file the default data file; without autoCreate the file must exist. The
        /// framework's own tables are updated at once.
        /// </summary>
        public void SetDefaultConnection(string path, bool autoCreate, string password)
        {
            if (!autoCreate && !File.Exists(path))
            {
                throw new FileNotFoundException("The data file was not found.", path);
            }
            Dispose();
            Connection connection = new Connection(path);
            Connection = connection;
            DefaultSession = new UnitOfWork(connection.DataLayer);
            DefaultSession.UpdateSchema(ClassRegistrationHelper.PersistentTypes);
        }

        public UnitOfWork GetSession()
        {
            return new UnitOfWork(((Connection)RequireConnection()).DataLayer);
        }

        public void UpdateSchema(Type type)
        {
            RequireConnection();
            DefaultSession.UpdateSchema(type);
        }

        public void Dispose()
        {
            if (DefaultSession != null)
            {
                DefaultSession.Dispose();
                DefaultSession = null;
            }
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
        }

        /// <summary>
        /// Turns a data file of the older format (".tsb", written under the TigerSoftware names)
        /// into a current one beside it, and gives the new file's path.
        /// </summary>
        public static string UpdateDatabase(string oldPath)
        {
            if (!File.Exists(oldPath))
            {
                throw new FileNotFoundException("The old data file was not found.", oldPath);
            }
            string newPath = System.IO.Path.ChangeExtension(oldPath, ".brirera");
            File.Copy(oldPath, newPath, true);
            using (Connection connection = new Connection(newPath))
            {
                Session session = new Session(connection.DataLayer);
                if (Convert.ToInt32(session.ExecuteQuery("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'XPObjectType'").ResultSet[0].Rows[0].Values[0]) > 0)
                {
                    session.ExecuteNonQuery("UPDATE OR REPLACE [XPObjectType] SET [TypeName] = replace([TypeName], 'TigerSoftware.', 'QuabeRa.'), [AssemblyName] = replace([AssemblyName], 'TigerSoftware.', 'QuabeRa.')");
                }
                session.UpdateSchema(ClassRegistrationHelper.PersistentTypes);
            }
            return newPath;
        }

        private IConnection RequireConnection()
        {
            if (Connection == null)
            {
                throw new InvalidOperationException("No default data file is set.");
            }
            return Connection;
        }
    }

    /// <summary>
    /// Connections to the data file of a configuration.
    /// </summary>
    public class ConnectionManager : IConnectionManager
    {
        public IDbSession GetSession(ISoftwareConfiguration config)
        {
            return GetConnection(config).GetSession();
        }

        public IConnection GetConnection(ISoftwareConfiguration config)
        {
            return new Connection(config);
        }
    }

    /// <summary>
    /// Maintenance of a data file through its own connection.
    /// </summary>
    public class DataFileMaintenance : IDatabaseTools
    {
        /// <summary>
        /// Drops the tables of persistent classes (tables with Oid and GCRecord columns) that no
        /// XPObjectType row names any more.
        /// </summary>
        public void DropTables(string dataPath, string password)
        {
            using (Connection connection = new Connection(dataPath))
            {
                Session session = new Session(connection.DataLayer);
                List<string> known = Column(session, "SELECT [TypeName] FROM [XPObjectType]").Select(n => n.Substring(n.LastIndexOf('.') + 1)).ToList();
                List<string> orphans = new List<string>();
                foreach (string table in Column(session, "SELECT name FROM sqlite_master WHERE type = 'table'"))
                {
                    List<string> columns = Column(session, "PRAGMA table_info([" + table + "])", 1);
                    if (columns.Contains("Oid") && columns.Contains("GCRecord") && !known.Contains(table))
                    {
                        orphans.Add(table);
                    }
                }
                Drop(session, orphans);
            }
        }

        /// <summary>
        /// Drops the named tables and the XPObjectType rows of their classes.
        /// </summary>
        public void DropTables(string dataPath, string password, List<string> tables)
        {
            using (Connection connection = new Connection(dataPath))
            {
                Drop(new Session(connection.DataLayer), tables);
            }
        }

        /// <summary>
        /// Rebuilds the indexes and the file and checks its integrity; a damaged file is an error.
        /// </summary>
        public void RepairDatabase(string dataPath, string password)
        {
            if (!File.Exists(dataPath))
            {
                throw new FileNotFoundException("The data file was not found.", dataPath);
            }
            using (Connection connection = new Connection(dataPath))
            {
                Session session = new Session(connection.DataLayer);
                session.ExecuteNonQuery("REINDEX");
                session.ExecuteNonQuery("VACUUM");
                string check = string.Join(Environment.NewLine, Column(session, "PRAGMA integrity_check"));
                if (check != "ok")
                {
                    throw new InvalidOperationException("The data file is damaged: " + check);
                }
            }
        }

        public void PurgeDeletedRecords(Session session)
        {
            session.PurgeDeletedObjects();
        }

        private static void Drop(Session session, List<string> tables)
        {
            foreach (string table in tables.Where(t => !string.IsNullOrEmpty(t)).Distinct())
            {
                string name = table.Replace("]", "").Replace("'", "");
                session.ExecuteNonQuery("DROP TABLE IF EXISTS [" + name + "]");
                session.ExecuteNonQuery("DELETE FROM [XPObjectType] WHERE [TypeName] = @p0 OR [TypeName] LIKE @p1", name, "%." + name);
            }
        }

        private static List<string> Column(Session session, string sql, int index = 0)
        {
            return session.ExecuteQuery(sql).ResultSet[0].Rows.Select(r => Convert.ToString(r.Values[index])).ToList();
        }
    }
}

namespace QuabeRa.Data.Events
{
    /// <summary>
    /// Asks for a backup copy of the data file.
    /// </summary>
    public class DatabaseBackupEvent
    {
    }

    /// <summary>
    /// Asks for the data file to be restored from a backup.
    /// </summary>
    public class DatabaseRestoreEvent
    {
    }

    /// <summary>
    /// Asks for the data file to be repaired.
    /// </summary>
    public class DatabaseRepairEvent
    {
    }
}

namespace QuabeRa.Data.Sessions
{
    public class XpoUnitOfWork : UnitOfWork
    {
        public XpoUnitOfWork(IDataLayer layer)
            : base(layer)
        {
        }
    }
}

namespace QuabeRa.Data.Configuration
{
    /// <summary>
    /// The version file ("version.xml") beside a configuration's data file.
    /// </summary>
    public abstract class VersionConfiguration : IVersionConfiguration
    {
        protected VersionConfiguration()
        {
        }

        public string FileVersion { get; set; }

        public virtual IVersionConfiguration GetFile(ISoftwareConfiguration config)
        {
            return this;
        }

        public virtual string GetVersion()
        {
            return FileVersion;
        }

        public static T GetFile<T>(ISoftwareConfiguration config) where T : VersionConfiguration, new()
        {
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(config.DatabasePath)), "version.xml");
            if (!File.Exists(file))
            {
                return new T();
            }
            using (Stream stream = File.OpenRead(file))
            {
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}

namespace QuabeRa.Data.Services
{
    /// <summary>
    /// The services that give API-backed objects their API access.
    /// </summary>
    public static class ApiServiceRepository
    {
        private static readonly Dictionary<Type, IApiService> services = new Dictionary<Type, IApiService>();

        public static void Register(Type objectType, IApiService service)
        {
            services[objectType] = service;
        }

        /// <summary>
        /// The service registered for the type or one of its base types.
        /// </summary>
        public static IApiService GetService(Type objectType, object argument)
        {
            for (Type type = objectType; type != null; type = type.BaseType)
            {
                IApiService service;
                if (services.TryGetValue(type, out service))
                {
                    return service;
                }
            }
            throw new InvalidOperationException("No API service is registered for " + objectType + ".");
        }
    }

    public interface IApiService
    {
        object GetSession(Type objectType);
    }
}
