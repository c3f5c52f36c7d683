// Stand-in for SQL Server and its client System.Data.SqlClient, which can't run on these
// machines. It holds only the members that MELDADEX.Reports.Core calls and hands their SQL and
// parameters, as they are, to SQLite through Microsoft.Data.Sqlite. Connection strings are
// SQLite's ("Data Source=FILE"). Against a real SQL Server the System.Data.SqlClient package takes
// its place.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class SqlParameterCollection
    {
        private readonly SqliteParameterCollection _parameters;

        internal SqlParameterCollection(SqliteParameterCollection parameters)
        {
            _parameters = parameters;
        }

        public void AddWithValue(string parameterName, object value)
        {
            _parameters.AddWithValue(parameterName, value);
        }
    }

    public class SqlCommand : IDisposable
    {
        private readonly SqliteCommand _command;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            _command = new SqliteCommand(cmdText, connection.Connection);
            Parameters = new SqlParameterCollection(_command.Parameters);
        }

        public SqlParameterCollection Parameters { get; }

        /// <summary>
        /// The first column of the first row, or null when there is no row.
        /// </summary>
        public object ExecuteScalar()
        {
            using (SqlDataReader reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(_command.ExecuteReader());
        }

        public void Dispose()
        {
            _command.Dispose();
        }
    }

    public class SqlDataReader : IDisposable
    {
        private readonly SqliteDataReader _reader;

        internal SqlDataReader(SqliteDataReader reader)
        {
            _reader = reader;
        }

        public object this[string name]
        {
            get { return GetValue(_reader.GetOrdinal(name)); }
        }

        internal int FieldCount
        {
            get { return _reader.FieldCount; }
        }

        internal string GetName(int ordinal)
        {
            return _reader.GetName(ordinal);
        }

        /// <summary>
        /// SQL Server's int is 32 bits while SQLite hands every integer back as 64 bits, so a
        /// column declared INT comes back as Int32.
        /// </summary>
        internal object GetValue(int ordinal)
        {
            object value = _reader.GetValue(ordinal);
            if (value is long && string.Equals(_reader.GetDataTypeName(ordinal), "INT", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToInt32(value);
            }
            return value;
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    public class SqlDataAdapter
    {
        private readonly SqlCommand _selectCommand;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        /// <summary>
        /// Adds a table to the data set holding every row of the select command.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            DataTable table = dataSet.Tables.Add();
            using (SqlDataReader reader = _selectCommand.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), typeof(object));
                }
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }
                    table.Rows.Add(row);
                }
            }
            return table.Rows.Count;
        }
    }
}
