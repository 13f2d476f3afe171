/*
 * Helpers for ADO.NET connections to SQL Server Compact: opening with an upgrade retry, building
 * commands with positional parameters, reading the last identity value, finding a free number in a
 * column, and a versioned schema migrator. ApplySchemaChanges reads the version stored in table
 * schemaVersion for the resource's SchemaName. If that read fails, it repairs or creates the table
 * first. It then runs the resource strings schema_N for each following N until one is missing.
 * Each step runs in its own transaction and records its number in schemaVersion, so an interrupted
 * run resumes after the last committed step.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using System.Resources;

using System.Reflection;

namespace Lorletor.Utils
{
	public class Database
	{
		/// <summary>
		/// Compacts the database file named by the connection string in place; passing null keeps
		/// the same connection string for the result.
		/// </summary>
		public static void Compact(string str)
		{
			using (SqlCeEngine engine = new SqlCeEngine(str))
			{
				engine.Compact(null);
			}
		}

		/// <summary>
		/// If the first Open fails, the file may be in an older SQL Compact format, so it is
		/// upgraded and opened again. If that also fails, the first error is thrown rather than the
		/// upgrade error.
		/// </summary>
		public static void OpenCompact(IDbConnection db)
		{
			try
			{
				db.Open();
			}
			catch (Exception err)
			{
				try
				{
					using (SqlCeEngine engine = new SqlCeEngine(db.ConnectionString))
					{
						engine.Upgrade();
					}
					db.Open();
				}
				catch
				{
					throw err;
				}
			}
		}

		public static IDbCommand CreateCommand(string sql, IDbConnection db, IDbTransaction tx)
		{
			IDbCommand cmd = db.CreateCommand();
			cmd.CommandText = sql;
			cmd.Transaction = tx;
			return cmd;
		}

		public static IDbCommand CreateCommand(string sql, IDbConnection db)
		{
			return CreateCommand(sql, db, null);
		}
		
		public static void AddParameter(IDbCommand cmd, string name, object value)
		{
			AddParameter(cmd, name, value, true);
		}

		/// <summary>
		/// Parameters are bound by position to the ? marks in the SQL, so calls must follow the
		/// order of those marks. A null value, or onlyif set to false, stores DBNull instead of the
		/// value.
		/// </summary>
		public static void AddParameter(IDbCommand cmd, string name, object value, bool onlyif)
		{
			IDbDataParameter param = cmd.CreateParameter();

			param.ParameterName = name;
			if (value != null && onlyif != false)
			{
				param.Value = value;
			}
			else
			{
				param.Value = DBNull.Value;
			}
			cmd.Parameters.Add(param);
		}

		/// <summary>
		/// Builds len comma-separated ? marks: Insert adds len copies of ", ?", and Remove drops
		/// the leading ", ". For 3 this gives "?, ?, ?". With len 0 the builder is empty, so Remove
		/// throws.
		/// </summary>
		public static string ParameterList(int len)
		{
			return new StringBuilder().Insert(0, ", ?", len).Remove(0, 2).ToString();
		}

		public static int GetLastUsedID(IDbConnection db)
		{
			return GetLastUsedID(db, null);
		}

		public static int GetLastUsedID(IDbTransaction tx)
		{
			return GetLastUsedID(tx.Connection, tx);
		}
		
		/// <summary>
		/// Returns the identity value last generated on this connection, so call it right after the
		/// INSERT, inside the same transaction if one is open.
		/// </summary>
		public static int GetLastUsedID(IDbConnection db, IDbTransaction tx)
		{
			return Convert.ToInt32(CreateCommand("SELECT @@IDENTITY", db, tx).ExecuteScalar());
		}

		/// <summary>
		/// Creates the version table with a single row at version -1, so the migration loop starts
		/// at schema_0. Any failure is rolled back and not reported to the caller.
		/// </summary>
		private static void createSchemaVersionTable(IDbConnection db, string defSN)
		{
			IDbTransaction tx = db.BeginTransaction();
			try
			{
				using (IDbCommand cmd = CreateCommand("CREATE TABLE schemaVersion(\r\n\t\t\t\t\t\tversion INTEGER NOT NULL,\r\n\t\t\t\t\t\tappversion NVARCHAR(200) NOT NULL,\r\n\t\t\t\t\t\tname NVARCHAR(50) NOT NULL,\r\n\t\t\t\t\t\tCONSTRAINT pk_schema PRIMARY KEY(name))", db, tx))
				{
					cmd.ExecuteNonQuery();
				}
				using (IDbCommand cmd = CreateCommand("INSERT INTO schemaVersion(version, appversion, name) VALUES(?, ?, ?)", db, tx))
				{
					AddParameter(cmd, "ver", -1);
					AddParameter(cmd, "appver", Assembly.GetExecutingAssembly().FullName);
					AddParameter(cmd, "name", defSN);
					cmd.ExecuteNonQuery();
				}
				tx.Commit();
			}
			catch
			{
				tx.Rollback();
			}
		}

		/// <summary>
		/// Upgrades a version table that has no name column: it adds the column, fills it with
		/// defSN, makes it NOT NULL and the primary key. If any step throws, for example because
		/// the table is missing or already has the column, the work is rolled back and a fresh
		/// table is attempted instead.
		/// </summary>
		private static void updateSchemaVersionTable(IDbConnection db, string defSN)
		{
			IDbTransaction tx = db.BeginTransaction();
			try
			{
				using (IDbCommand cmd = CreateCommand("ALTER TABLE schemaVersion ADD COLUMN name NVARCHAR(50)", db, tx))
				{
					cmd.ExecuteNonQuery();
				}
				using (IDbCommand cmd = CreateCommand("UPDATE schemaVersion SET name = ?", db, tx))
				{
					AddParameter(cmd, "name", defSN);
					cmd.ExecuteNonQuery();
				}
				using (IDbCommand cmd = CreateCommand("ALTER TABLE schemaVersion ALTER COLUMN name NVARCHAR(50) NOT NULL", db, tx))
				{
					cmd.ExecuteNonQuery();
				}
				using (IDbCommand cmd = CreateCommand("ALTER TABLE schemaVersion ADD CONSTRAINT pk_schema PRIMARY KEY(name)", db, tx))
				{
					cmd.ExecuteNonQuery();
				}

				tx.Commit();
			}
			catch (SystemException)
			{
				tx.Rollback();
				createSchemaVersionTable(db, defSN);
			}
		}
		
		private const string RM_SCHEMANAME = "SchemaName";
		private const string SCHEMA_VERSION_QUERY = "SELECT COALESCE(version, -1), appversion\r\n                      FROM schemaVersion\r\n                      WHERE name = ?";

		/// <summary>
		/// allowSchemaUpdates decides whether pending scripts may run. allowFutureDBs permits a
		/// stored version this resource has no script for. schemaConflictSearchStr and
		/// conflictMaxVersion clamp versions written by a matching app version.
		/// </summary>
		public static void ApplySchemaChanges(IDbConnection db, bool allowSchemaUpdates, bool allowFutureDBs, string schemaConflictSearchStr, int conflictMaxVersion, ResourceManager rm)
		{
			int currentVersion = -1;
			string appversion = null;
			// The schema name keys the row in schemaVersion, so several schemas can share one
			// database file.
			string defSN = rm.GetString(RM_SCHEMANAME, CultureInfo.InvariantCulture);
			
			if( defSN == null )
				throw new Exception("Resource 'SchemaName' is not defined.");

			try
			{
				using (IDbCommand cmd = CreateCommand(SCHEMA_VERSION_QUERY, db))
				{
					AddParameter(cmd, "name", defSN);

					using (IDataReader reader = cmd.ExecuteReader())
					{
						// If there is no row for this schema name, currentVersion stays -1 and
						// every script from schema_0 on runs.
						while (reader.Read())
						{
							currentVersion = Convert.ToInt32(reader[0]);
							appversion = Convert.ToString(reader[1]);
						}
					}
				}
			}
			catch (SystemException)
			{
				// A SystemException here means the table is missing or lacks the name column. The
				// table is repaired, checked, and the whole method is run again.
				updateSchemaVersionTable(db, defSN);
				// The table must be readable now; otherwise the error propagates instead of repeating.
				using (IDbCommand check = CreateCommand(SCHEMA_VERSION_QUERY, db))
				{
					AddParameter(check, "name", defSN);
					check.ExecuteScalar();
				}
				ApplySchemaChanges(db, allowSchemaUpdates, allowFutureDBs, schemaConflictSearchStr, conflictMaxVersion, rm);
				return;
			}
			catch
			{
			}

			// Rewinds a version written by a conflicting app build. For example, stored version
			// 12, conflictMaxVersion 10 and a matching appversion give 10, so scripts 11 and 12
			// run again.
			if (schemaConflictSearchStr != null && appversion != null && appversion.IndexOf(schemaConflictSearchStr) > -1 && currentVersion > conflictMaxVersion)
			{
				currentVersion = conflictMaxVersion;
			}

			// Having no schema_N for the stored N means the database was written by a newer schema
			// than this resource knows.
			if (!allowFutureDBs && !sDoesResourceUnderstandSchema(currentVersion, rm))
			{
				throw new Exception_SchemaIsNewer() { VersionStr = appversion };
			}

			// The pre-increment applies currentVersion+1, +2 and so on. The loop ends when
			// applySchemaChange finds no script and returns false.
			while (applySchemaChange(db, ++currentVersion, allowSchemaUpdates, appversion, rm))
			{

			}
		}

		/// <summary>
		/// Applies only script v. For v 0 the version table is first brought to the current layout,
		/// because no earlier step has done so.
		/// </summary>
		public static bool ApplySchemaChange(IDbConnection db, int v, bool allowSchemaUpdates, string appversion, ResourceManager rm)
		{
			string defSN = rm.GetString(RM_SCHEMANAME, CultureInfo.InvariantCulture);
			if (defSN == null)
				throw new Exception("Resource 'SchemaName' is not defined.");

			if (v == 0)
				updateSchemaVersionTable(db, defSN);
			return applySchemaChange(db, v, allowSchemaUpdates, appversion, rm);
		}
		
		/// <summary>
		/// Negative versions, meaning a new or empty table, are always accepted.
		/// </summary>
		private static bool sDoesResourceUnderstandSchema(int schemaVersion, ResourceManager rm)
		{
			if (schemaVersion < 0)
				return true;
			
			return rm.GetString(string.Format("schema_{0}", schemaVersion), CultureInfo.InvariantCulture) != null;
		}
		
		/// <summary>
		/// Returns false when no schema_v resource exists. Otherwise it runs the script and records
		/// v, returning true, or rolls back and rethrows.
		/// </summary>
		private static bool applySchemaChange(IDbConnection db, int v, bool allowSchemaUpdates, string appversion, ResourceManager rm)
		{

			string theResource = rm.GetString(string.Format("schema_{0}", v), CultureInfo.InvariantCulture);

			if (theResource == null)
			{
				return false;
			}

			if (!allowSchemaUpdates)
			{
				throw new Exception_MaxSchemaVersionExceeding() { VersionStr = appversion };
			}

			OperatingSystem os = System.Environment.OSVersion;

			IDbTransaction tx = db.BeginTransaction();
			try
			{
				// A script is split into commands at every ';', and each command is split into
				// lines. Only lines beginning exactly with "--" are dropped; indented ones are
				// kept. Lines are joined with spaces into one statement.
				string[] lstCommands = theResource.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string theCommand in lstCommands)
				{
					using (IDbCommand cmd = db.CreateCommand())
					{
						string[] lstLines = theCommand.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
						bool optional = false;
						for (int i = 0; i < lstLines.Length; i++)
						{
							if (lstLines[i].StartsWith("--"))
							{
								lstLines[i] = "";
							}
							else
							{
								// "[opt]" makes the whole command optional, so its errors are
								// swallowed.
								if (lstLines[i].StartsWith("[opt]"))
								{
									optional = true;
									lstLines[i] = lstLines[i].Substring(5).Trim();
								}
								// "[opt:X]" makes the command optional only when X is "*" or the
								// stored appversion starts with X, ignoring case. The prefix is
								// stripped either way.
								if (lstLines[i].StartsWith("[opt:"))
								{
									int tmp = lstLines[i].IndexOf(']');
									if (tmp >= 0)
									{
										string vercmp = lstLines[i].Substring(5, tmp - 5);
										if (vercmp.Equals("*") || (appversion != null && appversion.StartsWith(vercmp, StringComparison.InvariantCultureIgnoreCase)))
										{
											optional = true;
										}
										lstLines[i] = lstLines[i].Substring(tmp + 1).Trim();
									}
								}
								// A "[2kb]" line is dropped when the OS version is 5.0 and kept
								// without its prefix otherwise. The prefix checks run in order, so
								// "[opt]" must come before "[2kb]" on the same line.
								if (lstLines[i].StartsWith("[2kb]"))
								{
									if (os.Version.Major == 5 && os.Version.Minor == 0)
									{
										lstLines[i] = "";
									}
									else
									{
										lstLines[i] = lstLines[i].Substring(5).Trim();
									}
								}
								lstLines[i] = lstLines[i].Trim();

							}
						}
						cmd.CommandText = string.Join(" ", lstLines).Trim();
						cmd.Transaction = tx;

						if (cmd.CommandText.Length > 0)
						{
							if (optional)
							{
								try
								{
									cmd.ExecuteNonQuery();
								}
								catch
								{
								}
							}
							else
							{
								cmd.ExecuteNonQuery();
							}
						}
					}
				}
				using (IDbCommand cmd = CreateCommand("UPDATE schemaVersion SET\r\n\t\t\t\t\t\tversion = ?,\r\n\t\t\t\t\t\tappversion = ?\r\n\t\t\t\t\tWHERE name = ?", db, tx))
				{
					AddParameter(cmd, "ver", v);
					AddParameter(cmd, "appver", Assembly.GetEntryAssembly().FullName);
					string defSN = rm.GetString(RM_SCHEMANAME, CultureInfo.InvariantCulture);
					if (defSN == null)
						throw new Exception("Resource 'SchemaName' is not defined.");
					AddParameter(cmd, "name", defSN);
					// When no row has this schema name, a row is inserted, so a missing entry is
					// created by the first applied step.
					if (cmd.ExecuteNonQuery() == 0)
					{
						using (IDbCommand cmdins = CreateCommand("INSERT INTO schemaVersion(version, appversion, name) VALUES(?, ?, ?)", db, tx))
						{
							AddParameter(cmdins, "ver", v);
							AddParameter(cmdins, "appver", Assembly.GetEntryAssembly().FullName);
							AddParameter(cmdins, "name", defSN);
							cmdins.ExecuteNonQuery();
						}
					}
				}
				tx.Commit();
				return true;
			}
			catch
			{
				tx.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Accepts a plain identifier or a bracketed name without inner brackets. These names are
		/// pasted into SQL text by FindFirstFreeIn, so nothing else may pass.
		/// </summary>
		private static readonly Regex IdentifierPattern = new Regex(@"^([A-Za-z_][A-Za-z0-9_]*|\[[^\[\]]+\])$");

		private static void checkIdentifier(string name)
		{
			if (name == null || !IdentifierPattern.IsMatch(name))
				throw new ArgumentException(string.Format("Invalid SQL identifier '{0}'", name));
		}

		/// <summary>
		/// Returns the smallest number from 1 to max that is not in searchCol among the rows where
		/// whereCol equals whereVal.
		/// </summary>
		public static int FindFirstFreeIn(IDbConnection db, string table, string searchCol, string whereCol, object whereVal, int max)
		{
			checkIdentifier(table);
			checkIdentifier(searchCol);
			checkIdentifier(whereCol);

			using (IDbCommand cmd = CreateCommand(String.Format("SELECT {0} FROM {1} WHERE {2} = ? AND {0} BETWEEN 1 AND ? ORDER BY {0}", searchCol, table, whereCol), db))
			{
				AddParameter(cmd, "whereval", whereVal);
				AddParameter(cmd, "maxval", max);

				int i = 1;

				using (IDataReader reader = cmd.ExecuteReader())
				{
					// Rows come sorted, so the first value that differs from the counter marks a
					// gap. For values 1, 2 and 4, the row 4 meets i=3 and 3 is returned.
					while (reader.Read())
					{
						if (i != Convert.ToInt32(reader[searchCol])) return i;
						i++;
					}
				}
				
				// With no gap, i is one past the last value. For values 1 to 5 with max 5, i is 6
				// and the method throws. With max 0 it always throws.
				if (i <= max) return i;
			}
			
			throw new InvalidOperationException("Sequence full");
		}

		/// <summary>
		/// VersionStr carries the appversion stored in the database, for the caller's message.
		/// </summary>
		public class Exception_MaxSchemaVersionExceeding : Exception
		{
			public string VersionStr = "";
		}

		public class Exception_SchemaIsNewer : Exception
		{
			public string VersionStr = "";
		}
	}
}
