// Stand-in for Microsoft SQL Server (no registry serves it): listens on 127.0.0.1 at a port that is
// a setting and runs what SqlClient sends on PostgreSQL through Npgsql: SQL batches and
// sp_executesql as SQL text with @name parameters, every other RPC as the PostgreSQL function of
// that name (see osprey.sql for SQL Server's system procedures and the demo database).
//
// Usage: SqlServerStandIn [port] [Npgsql connection string without a database]
// Defaults: 14330 and Host=127.0.0.1;Port=54329;Username=postgres. The login's database (Initial
// Catalog) names the PostgreSQL database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            string postgres = args.Length > 1 ? args[1] : "Host=127.0.0.1;Port=54329;Username=postgres";
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, postgres).Run()) { IsBackground = true }.Start();
            }
        }
    }

    class Session
    {
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly Regex Identifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        readonly TcpClient client;
        readonly string postgres;
        NpgsqlConnection connection;
        string database = "osprey";

        public Session(TcpClient client, string postgres)
        {
            this.client = client;
            this.postgres = postgres;
        }

        public void Run()
        {
            try
            {
                TdsStream tds = new TdsStream(client.GetStream());
                while (true)
                {
                    byte[] message = tds.ReadMessage(out byte type);
                    if (message == null)
                        break;
                    TdsWriter response = new TdsWriter();
                    switch (type)
                    {
                        case 0x12: PreLogin(response); break;
                        case 0x10: Login(message, response); break;
                        case 0x01: Batch(message, response); break;
                        case 0x03: Rpc(message, response); break;
                        // Attention is only acknowledged, because each message is answered before
                        // the next one is read and no batch is left running to cancel as SQL
                        // Server would.
                        case 0x06: response.Done(0xFD, DoneAttention, 0); break;
                        default: response.Done(0xFD, 0, 0); break;
                    }
                    tds.WriteMessage(0x04, response.ToArray());
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("session ended: " + e.Message);
            }
            finally
            {
                connection?.Dispose();
                client.Close();
            }
        }

        /// <summary>Version 11.0 and no encryption: the client then logs in in clear text.</summary>
        static void PreLogin(TdsWriter response)
        {
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                response.Byte((byte)i);
                response.Byte((byte)(offset >> 8));
                response.Byte((byte)offset);
                response.Byte(0);
                response.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            response.Byte(0xFF);
            foreach (byte[] option in options)
                response.Bytes(option);
        }

        void Login(byte[] message, TdsWriter response)
        {
            // Only the TDS version and the database name are read from the login record, and the
            // user name and password are not checked, whereas SQL Server authenticates the login.
            TdsReader reader = new TdsReader(message, 4);
            byte[] tdsVersion = reader.Bytes(4);
            reader.Position = 68;
            int databaseOffset = reader.UShort();
            int databaseLength = reader.UShort();
            if (databaseLength > 0)
                database = new TdsReader(message, databaseOffset).Unicode(databaseLength);
            try
            {
                connection = new NpgsqlConnection(postgres + ";Database=" + database.ToLowerInvariant());
                connection.Open();
            }
            catch (Exception e)
            {
                response.Error(4060, "Cannot open database \"" + database + "\" requested by the login. " + e.Message, null);
                response.Done(0xFD, DoneError, 0);
                return;
            }
            response.EnvChange(1, database, "master");
            response.Token(0xE3, t => { t.Byte(7); t.Byte(5); t.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); t.Byte(0); });
            response.EnvChange(4, "4096", "4096");
            response.Token(0xAD, t =>
            {
                t.Byte(1);
                t.Bytes(tdsVersion.Reverse().ToArray());
                t.BVarChar("Microsoft SQL Server");
                t.Bytes(new byte[] { 11, 0, 0, 0 });
            });
            response.Done(0xFD, 0, 0);
        }

        static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        void Batch(byte[] message, TdsWriter response)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Execute(sql, new List<KeyValuePair<string, object>>(), response, 0xFD, null);
        }

        void Rpc(byte[] message, TdsWriter response)
        {
            TdsReader reader = new TdsReader(message, SkipAllHeaders(message));
            ushort nameLength = reader.UShort();
            // A procedure ID other than 10 becomes the name "unknown" and is run as a function of
            // that name, whereas SQL Server runs the system procedure for that ID.
            string procedure = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : "unknown") : reader.Unicode(nameLength);
            reader.UShort();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!reader.AtEnd)
            {
                byte first = reader.Byte();
                // Parsing stops at the first batch separator, so only the first RPC of a message
                // runs, while SQL Server runs every RPC in the message.
                if (first == 0x80 || first == 0xFF)
                    break;
                reader.Position--;
                string name = reader.BVarChar();
                reader.Byte();
                parameters.Add(new KeyValuePair<string, object>(name, reader.Value()));
            }

            procedure = procedure.Split('.').Last().Trim('[', ']');
            if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = parameters.Count > 0 ? parameters[0].Value as string : "";
                Execute(sql, parameters.Skip(2).ToList(), response, 0xFF, procedure);
            }
            else if (!Identifier.IsMatch(procedure))
                Fail(response, 2812, "Could not find stored procedure '" + procedure + "'.", procedure, 0xFF);
            else
            {
                // Named parameters go by name; unnamed ones in order.
                string arguments = string.Join(", ", parameters.Select((p, i) =>
                    p.Key.Length == 0 ? "@p" + i : Identifier.IsMatch(p.Key.TrimStart('@')) ? p.Key.TrimStart('@') + " => @" + p.Key.TrimStart('@') : throw new ArgumentException(p.Key)));
                List<KeyValuePair<string, object>> named = parameters.Select((p, i) => new KeyValuePair<string, object>(p.Key.Length == 0 ? "@p" + i : p.Key, p.Value)).ToList();
                Execute("SELECT * FROM " + procedure + "(" + arguments + ")", named, response, 0xFF, procedure);
            }
            // The return status is always 0 and output parameters get no values back, whereas SQL
            // Server sends the procedure's return value and its output parameters.
            response.Byte(0x79);
            response.Int(0);
            response.Done(0xFE, 0, 0);
        }

        void Fail(TdsWriter response, int number, string message, string procedure, byte doneToken)
        {
            response.Error(number, message, procedure);
            response.Done(doneToken, DoneError, 0);
        }

        /// <summary>Runs the SQL and writes each result set; statements without rows give their row count.</summary>
        void Execute(string sql, List<KeyValuePair<string, object>> parameters, TdsWriter response, byte doneToken, string procedure)
        {
            try
            {
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                        command.Parameters.AddWithValue(parameter.Key.TrimStart('@'), parameter.Value);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        long? rows = null;
                        do
                        {
                            if (reader.FieldCount == 0 || (reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void"))
                                continue;
                            if (rows.HasValue)
                                response.Done(doneToken, DoneCount | DoneMore, rows.Value, true);
                            rows = ResultSet.Write(reader, response);
                        }
                        while (reader.NextResult());
                        response.Done(doneToken, DoneCount, rows ?? Math.Max(0, reader.RecordsAffected), rows.HasValue);
                    }
                }
            }
            catch (PostgresException e)
            {
                // Undefined tables and undefined functions both map to 2812, and every other
                // PostgreSQL error maps to 50000, while SQL Server uses 208 for a missing table
                // and gives each error its own number.
                int number = e.SqlState == "42883" || e.SqlState == "42P01" ? 2812 : 50000;
                Fail(response, number, e.MessageText, procedure, doneToken);
            }
            catch (Exception e) when (e is NpgsqlException || e is ArgumentException || e is InvalidOperationException)
            {
                Fail(response, 50000, e.Message, procedure, doneToken);
            }
        }
    }
}
