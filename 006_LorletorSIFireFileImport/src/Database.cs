using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

// Under Lorletor.SI.FireFileImport so that "Panel" names this namespace in FireImport.cs alone,
// while every other part keeps its Panel classes.
namespace Lorletor.SI.FireFileImport.Panel.ConfigTransfer.UK
{
    /// <summary>
    /// Opens the site-installer fire databases that FireImport reads.
    /// </summary>
    internal static class Database
    {
        /// <summary>
        /// Opens the existing database file at path and returns the open connection; a missing
        /// file, or one that is no database, throws. With allowSchemaUpdates a file that fails to
        /// open is upgraded by the engine and opened again. Every extension (.sdf, .dbs, .mdb) goes
        /// through the SQL Server Compact engine (here the SQLite stand-in in stubs/), which has no
        /// newer formats for allowFutureDBs to refuse.
        /// </summary>
        public static IDbConnection OpenExisting(string path, bool allowSchemaUpdates, bool allowFutureDBs)
        {
            IDbConnection db = new SqlCeConnection(new DbConnectionStringBuilder { { "Data Source", path } }.ConnectionString);
            try
            {
                if (allowSchemaUpdates)
                    Lorletor.Utils.Database.OpenCompact(db);
                else
                    db.Open();
            }
            catch
            {
                db.Dispose();
                throw;
            }
            return db;
        }
    }
}
