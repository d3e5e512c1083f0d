// Stand-in for the maker's data layer (BelneLia.ATUDataManager.DataManager): one instance that
// loads the demand and profile tables from the SQLite file that the DEMAND_DATA environment
// variable names, and writes the demand tables back to it.
using System;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;

namespace BelneLia.ATUDataManager
{
    public class DataManager
    {
        private static DataManager theDataManager;
        private readonly string connectionString;

        private DataManager()
        {
            string path = Environment.GetEnvironmentVariable("DEMAND_DATA");
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("DEMAND_DATA names no demand database file.");
            }
            connectionString = "Data Source=" + path + ";FailIfMissing=True";
            Demand_Data = new DemandData();
            Profile_Data = new ProfileData();
            using (SqliteConnection connection = Open())
            {
                foreach (DataTable table in Demand_Data.Tables.Cast<DataTable>().Concat(Profile_Data.Tables.Cast<DataTable>()))
                {
                    new SqliteDataAdapter("SELECT * FROM " + table.TableName, connection).Fill(table);
                }
            }
        }

        public static DataManager GetDataManager()
        {
            if (theDataManager == null)
            {
                theDataManager = new DataManager();
            }
            return theDataManager;
        }

        public DemandData Demand_Data { get; private set; }

        public ProfileData Profile_Data { get; private set; }

        /// <summary>
        /// Writes every added, changed and deleted row of Demand_Data to the file, matching rows by
        /// their original key, then accepts the changes. Deletes go first, so a key that was
        /// deleted and added again is free when its new row is written.
        /// </summary>
        public void SaveDemandData()
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (DataRowState state in new[] { DataRowState.Deleted, DataRowState.Modified, DataRowState.Added })
                {
                    foreach (DataTable table in Demand_Data.Tables)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            if (row.RowState == state)
                            {
                                Write(connection, table, row, state);
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            Demand_Data.AcceptChanges();
        }

        private static void Write(SqliteConnection connection, DataTable table, DataRow row, DataRowState state)
        {
            DataColumn[] columns = table.Columns.Cast<DataColumn>().ToArray();
            string key = table.PrimaryKey[0].ColumnName;
            string sql;
            if (state == DataRowState.Added)
            {
                sql = "INSERT INTO " + table.TableName + " (" + string.Join(", ", columns.Select(c => c.ColumnName))
                    + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c.ColumnName)) + ")";
            }
            else if (state == DataRowState.Modified)
            {
                sql = "UPDATE " + table.TableName + " SET " + string.Join(", ", columns.Select(c => c.ColumnName + " = @" + c.ColumnName))
                    + " WHERE " + key + " = @original_key";
            }
            else
            {
                sql = "DELETE FROM " + table.TableName + " WHERE " + key + " = @original_key";
            }
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                if (state != DataRowState.Deleted)
                {
                    foreach (DataColumn column in columns)
                    {
                        command.Parameters.AddWithValue("@" + column.ColumnName, row[column]);
                    }
                }
                if (state != DataRowState.Added)
                {
                    command.Parameters.AddWithValue("@original_key", row[key, DataRowVersion.Original]);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The internal unit of a units ID, or "" where the units table has none.
        /// </summary>
        public string GetInternalUnit(int unitsId)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand("SELECT InternalUnit FROM tblUnits WHERE UnitsId = @unitsId", connection))
            {
                command.Parameters.AddWithValue("@unitsId", unitsId);
                object unit = command.ExecuteScalar();
                return unit == null || unit == DBNull.Value ? "" : (string)unit;
            }
        }

        private SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
