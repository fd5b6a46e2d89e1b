// Stand-in for Oracle's client (System.Data.OracleClient) and server: the members that
// Transmission.SDK calls, handed on to MariaDB in sql_mode ORACLE through MySqlConnector.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.OracleClient
{
    /// <summary>
    /// This stub's OracleType has only these four members. The real
    /// System.Data.OracleClient.OracleType also has Char, Clob, Int32, NVarChar, Timestamp and many
    /// others.
    /// </summary>
    public enum OracleType
    {
        VarChar,
        Number,
        DateTime,
        Blob
    }

    /// <summary>
    /// MySqlConnector takes the parameter's type from its Value, so oracleType is not kept.
    /// </summary>
    public sealed class OracleParameter
    {
        public OracleParameter(string name, OracleType oracleType)
        {
            ParameterName = name;
        }

        public string ParameterName { get; private set; }

        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        private readonly List<OracleParameter> parameters = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter parameter)
        {
            parameters.Add(parameter);
            return parameter;
        }

        public void Clear()
        {
            parameters.Clear();
        }

        public IEnumerator<OracleParameter> GetEnumerator()
        {
            return parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand()
        {
            Parameters = new OracleParameterCollection();
        }

        public OracleCommand(string commandText, OracleConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OracleConnection Connection { get; set; }

        public OracleTransaction Transaction { get; set; }

        public string CommandText { get; set; }

        public OracleParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (MySqlCommand command = ToMySqlCommand())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (MySqlException e)
                {
                    throw new OracleException(e);
                }
            }
        }

        public object ExecuteScalar()
        {
            using (MySqlCommand command = ToMySqlCommand())
            {
                try
                {
                    object value = command.ExecuteScalar();
                    return value != null && OracleConnection.IsInteger(value.GetType()) ? Convert.ToDecimal(value) : value;
                }
                catch (MySqlException e)
                {
                    throw new OracleException(e);
                }
            }
        }

        /// <summary>
        /// Dispose does nothing here. The real OracleCommand is a Component, and its Dispose
        /// releases the command and raises Disposed.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Oracle's :NAME placeholders become MySqlConnector's @NAME.
        /// </summary>
        private MySqlCommand ToMySqlCommand()
        {
            string commandText = CommandText;
            MySqlCommand command = new MySqlCommand();
            foreach (OracleParameter parameter in Parameters)
            {
                string name = parameter.ParameterName.TrimStart(':');
                commandText = Regex.Replace(commandText, ":" + Regex.Escape(name) + @"\b", "@" + name);
                command.Parameters.AddWithValue("@" + name, parameter.Value ?? DBNull.Value);
            }
            command.CommandText = commandText;
            command.Connection = Connection.Inner;
            command.Transaction = Transaction == null ? null : Transaction.Inner;
            return command;
        }
    }
}
