// Stand-in for Oracle's client (System.Data.OracleClient) and server: the members that
// Transmission.SDK calls, handed on to MariaDB in sql_mode ORACLE through MySqlConnector.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// Opens the MariaDB server at the HOST and PORT of an Oracle connection string, with its
    /// SERVICE_NAME as the database.
    /// </summary>
    public sealed class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = Find(connectionString, @"\(\s*HOST\s*=\s*([^)\s]+)");
            builder.Port = uint.Parse(Find(connectionString, @"\(\s*PORT\s*=\s*(\d+)"));
            builder.Database = Find(connectionString, @"\(\s*SERVICE_NAME\s*=\s*([^)\s]+)");
            builder.UserID = Find(connectionString, @"User\s+ID\s*=\s*([^;]*)");
            builder.Password = Find(connectionString, @"PassWord\s*=\s*([^;]*)");
            Inner = new MySqlConnection(builder.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            try
            {
                Inner.Open();
                using (MySqlCommand command = new MySqlCommand("SET SESSION sql_mode = 'ORACLE'", Inner))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (MySqlException e)
            {
                throw new OracleException(e);
            }
        }

        public void Close()
        {
            Inner.Close();
        }

        public DataTable GetSchema(string collectionName)
        {
            return Inner.GetSchema(collectionName);
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }

        private static string Find(string connectionString, string pattern)
        {
            Match match = Regex.Match(connectionString, pattern, RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.Trim() : "";
        }

        /// <summary>
        /// Oracle's NUMBER comes back as System.Decimal; MariaDB's integers are turned into it.
        /// </summary>
        internal static bool IsInteger(Type type)
        {
            return type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(sbyte) ||
                type == typeof(ulong) || type == typeof(uint) || type == typeof(ushort) || type == typeof(byte);
        }
    }

    public sealed class OracleTransaction : IDisposable
    {
        internal readonly MySqlTransaction Inner;

        internal OracleTransaction(MySqlTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>
    /// A database error, with the server's message.
    /// </summary>
    public sealed class OracleException : DbException
    {
        internal OracleException(MySqlException inner)
            : base(inner.Message, inner)
        {
        }
    }
}
