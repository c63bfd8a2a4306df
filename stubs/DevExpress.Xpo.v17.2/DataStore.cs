// Stand-in for DevExpress XPO data stores and data layers (one SQLite connection).
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace DevExpress.Xpo.DB
{
    public enum SortingDirection { Ascending, Descending }

    public interface IDataStore
    {
        IDbConnection Connection { get; }
    }

    // A data store over an SQLite connection.
    public class SQLiteConnectionProvider : IDataStore, IDisposable
    {
        public SQLiteConnectionProvider(IDbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            Connection = connection;
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        public IDbConnection Connection { get; private set; }

        // Opens the SQLite file, creating it (and its folder) when missing; backslashes in the path are taken
        // as folder separators.
        public static IDbConnection CreateConnection(string filePath)
        {
            // This method takes a file path and builds the connection string itself, whereas the
            // XPO provider's CreateConnection takes a full connection string.
            string path = Path.DirectorySeparatorChar == '/' ? filePath.Replace('\\', '/') : filePath;
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3;");
            connection.Open();
            return connection;
        }

        public void Dispose() => Connection.Dispose();
    }

    public class SelectStatementResultRow
    {
        public SelectStatementResultRow(object[] values)
        {
            Values = values;
        }

        public object[] Values { get; private set; }
    }

    public class SelectStatementResult
    {
        public SelectStatementResult(params SelectStatementResultRow[] rows)
        {
            Rows = rows;
        }

        public SelectStatementResultRow[] Rows { get; private set; }
    }

    public class SelectedData
    {
        public SelectedData(params SelectStatementResult[] resultSet)
        {
            ResultSet = resultSet;
        }

        public SelectStatementResult[] ResultSet { get; private set; }
    }
}

namespace DevExpress.Xpo
{
    using DevExpress.Xpo.DB;

    public interface IDataLayer
    {
        IDataStore DataStore { get; }

        IDbConnection Connection { get; }
    }

    public class SimpleDataLayer : IDataLayer, IDisposable
    {
        public SimpleDataLayer(IDataStore dataStore)
        {
            if (dataStore == null)
            {
                throw new ArgumentNullException("dataStore");
            }
            DataStore = dataStore;
        }

        public IDataStore DataStore { get; private set; }

        public IDbConnection Connection => DataStore.Connection;

        public void Dispose()
        {
            IDisposable store = DataStore as IDisposable;
            if (store != null)
            {
                store.Dispose();
            }
        }
    }
}
