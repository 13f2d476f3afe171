// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), which does not run here.
// Only the members the project calls are written (SqlCeEngine for 008's Database.cs, SqlCeConnection
// for 006's fire database import); the databases are SQLite files opened through
// Mono.Data.Sqlite (Mono's GAC, with Debian's libsqlite3-0).
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Maintenance of one database file named by a connection string ("Data Source=path").
    /// </summary>
    public class SqlCeEngine : IDisposable
    {
        private readonly string mConnectionString;

        public SqlCeEngine(string connectionString)
        {
            mConnectionString = connectionString;
        }

        /// <summary>
        /// Rewrites the database without free space: in place when the destination is empty or
        /// names the same file, else into the destination's file, which must not exist yet.
        /// </summary>
        public void Compact(string destConnectionString)
        {
            string source = sDataSource(mConnectionString);
            string dest = string.IsNullOrEmpty(destConnectionString) ? source : sDataSource(destConnectionString);

            using (var db = sOpen(source))
            using (var cmd = db.CreateCommand())
            {
                if (string.Equals(IO.Path.GetFullPath(source), IO.Path.GetFullPath(dest), StringComparison.OrdinalIgnoreCase))
                {
                    cmd.CommandText = "VACUUM";
                }
                else
                {
                    cmd.CommandText = "VACUUM INTO @dest";
                    cmd.Parameters.Add(new SqliteParameter("@dest", dest));
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SQLite files have no older format to convert; this checks that the file opens as an
        /// intact database and throws when it does not.
        /// </summary>
        public void Upgrade()
        {
            using (var db = sOpen(sDataSource(mConnectionString)))
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "PRAGMA integrity_check";
                string result = Convert.ToString(cmd.ExecuteScalar());
                if (result != "ok")
                    throw new DataException(result);
            }
        }

        public void Dispose()
        {
        }

        internal static string sDataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object path;
            if (!builder.TryGetValue("Data Source", out path))
                throw new ArgumentException("No Data Source in the connection string.");
            return Convert.ToString(path);
        }

        internal static SqliteConnection sOpen(string path)
        {
            var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, FailIfMissing = true }.ToString());
            db.Open();
            return db;
        }
    }

    /// <summary>
    /// A connection to an existing database file named by "Data Source=path"; opening a file that
    /// is missing or is no database throws.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SqliteConnection mDb = new SqliteConnection();
        private string mConnectionString;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return mConnectionString; }
            set
            {
                mDb.ConnectionString = new SqliteConnectionStringBuilder { DataSource = SqlCeEngine.sDataSource(value), FailIfMissing = true }.ToString();
                mConnectionString = value;
            }
        }

        public override string Database { get { return mDb.Database; } }
        public override string DataSource { get { return SqlCeEngine.sDataSource(mConnectionString); } }
        public override string ServerVersion { get { return mDb.ServerVersion; } }
        public override ConnectionState State { get { return mDb.State; } }

        public override void Open() { mDb.Open(); }
        public override void Close() { mDb.Close(); }
        public override void ChangeDatabase(string databaseName) { mDb.ChangeDatabase(databaseName); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return mDb.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return mDb.CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mDb.Dispose();
            base.Dispose(disposing);
        }
    }
}
