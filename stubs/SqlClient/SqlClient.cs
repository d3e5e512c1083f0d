// Stand-in for System.Data.SqlClient against SQL Server LocalDB, which Mono can't reach ("LocalDB
// is not supported on this platform"). Compiled into the component's assembly off Windows, where
// these types win over System.Data's: Fill runs the given SELECT on the SQLite file that the
// connection string's AttachDbFilename names, else its Initial Catalog. Only the members the
// component calls are here; System.Data's SqlConnectionStringBuilder builds the string.
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        internal SqliteConnection OpenSqlite()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            string file = builder.AttachDBFilename.Length > 0 ? builder.AttachDBFilename : builder.InitialCatalog;
            SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
            connection.Open();
            return connection;
        }
    }

    public class SqlDataAdapter
    {
        private readonly string selectCommandText;
        private readonly SqlConnection selectConnection;

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            this.selectConnection = selectConnection;
        }

        public SqlCommand InsertCommand { get; set; }

        public SqlCommand UpdateCommand { get; set; }

        public SqlCommand DeleteCommand { get; set; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            using (SqliteConnection connection = selectConnection.OpenSqlite())
            {
                return new SqliteDataAdapter(selectCommandText, connection).Fill(dataSet, srcTable);
            }
        }
    }

    public class SqlCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
            Parameters = new SqlParameterCollection();
        }

        public string CommandText { get; private set; }

        public SqlConnection Connection { get; private set; }

        public SqlParameterCollection Parameters { get; private set; }
    }

    public class SqlParameterCollection : Collections.Generic.List<SqlParameter>
    {
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType)
        {
            SqlParameter parameter = new SqlParameter { ParameterName = parameterName, SqlDbType = sqlDbType };
            Add(parameter);
            return parameter;
        }
    }

    public class SqlParameter
    {
        public string ParameterName { get; set; }

        public SqlDbType SqlDbType { get; set; }

        public string SourceColumn { get; set; }

        public DataRowVersion SourceVersion { get; set; }
    }
}
