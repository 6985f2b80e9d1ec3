// Stand-in for the outside Database_Manager library that the licence server was built against:
// a pooled MySQL/MariaDB connection and a query reactor, handing on to MySqlConnector.
using System;
using System.Data;
using MySqlConnector;

namespace Database_Manager.Database
{
    public class DatabaseManager
    {
        private readonly MySqlConnectionStringBuilder settings = new MySqlConnectionStringBuilder();

        public DatabaseManager(uint maxPoolSize, int minPoolSize)
        {
            settings.MaximumPoolSize = maxPoolSize;
            settings.MinimumPoolSize = (uint)minPoolSize;
        }

        public void setServerDetails(string host, uint port, string username, string password, string database)
        {
            settings.Server = host;
            settings.Port = port;
            settings.UserID = username;
            settings.Password = password;
            settings.Database = database;
        }

        /// <summary>
        /// Opens one connection, so that wrong details stop the start.
        /// </summary>
        public void init()
        {
            using (MySqlConnection connection = new MySqlConnection(settings.ConnectionString))
                connection.Open();
        }

        public QueryReactor getQueryreactor()
        {
            return new QueryReactor(settings.ConnectionString);
        }
    }

    /// <summary>
    /// One query on one pooled connection; parameters are named without the '@'.
    /// </summary>
    public class QueryReactor : IDisposable
    {
        private readonly MySqlConnection connection;
        private readonly MySqlCommand command;

        public QueryReactor(string connectionString)
        {
            connection = new MySqlConnection(connectionString);
            connection.Open();
            command = connection.CreateCommand();
        }

        public void setQuery(string query)
        {
            command.CommandText = query;
            command.Parameters.Clear();
        }

        public void addParameter(string name, object value)
        {
            command.Parameters.AddWithValue("@" + name, value);
        }

        /// <summary>
        /// The first row of the result, or null when there is none.
        /// </summary>
        public DataRow getRow()
        {
            DataTable table = new DataTable();
            using (MySqlDataReader reader = command.ExecuteReader())
                table.Load(reader);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public void Dispose()
        {
            command.Dispose();
            connection.Dispose();
        }
    }
}
