// Stand-in for SQL Server: one client connection. Reads TDS 7.4 messages (PRELOGIN, LOGIN7, SQL
// batch, transaction manager request, attention) and answers them, running the SQL on SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        private const byte SqlBatch = 0x01, TabularResult = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        private const int PacketSize = 4096;

        private static readonly Regex SpDatabases = new Regex(@"^\s*(EXEC(UTE)?\s+)?(\w+\.)?sp_databases\s*;?\s*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only a bare name is matched. A CREATE DATABASE with further options falls through to
        /// SQLite and fails, where SQL Server accepts it.
        /// </summary>
        private static readonly Regex CreateDatabase = new Regex(@"^\s*CREATE\s+DATABASE\s+\[?(?<name>[^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly StandInServer m_Server;
        private readonly Stream m_Stream;
        private SqliteConnection m_Database;
        private long m_TransactionId;

        public TdsSession(StandInServer server, Stream stream)
        {
            m_Server = server;
            m_Stream = stream;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case PreLogin:
                            Send(PreLoginResponse());
                            break;
                        case Login7:
                            if (!Login(message))
                            {
                                return;
                            }
                            break;
                        case SqlBatch:
                            Send(RunBatch(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message))));
                            break;
                        case TransactionManager:
                            Send(RunTransactionRequest(BitConverter.ToUInt16(message, HeadersLength(message))));
                            break;
                        // Each batch runs to its end before the next message is read, so an
                        // attention cancels nothing and is only acknowledged afterwards; SQL
                        // Server stops the running request.
                        case Attention:
                            var attention = new TokenWriter();
                            attention.Done(TokenWriter.DoneAttention, 0);
                            Send(attention.ToArray());
                            break;
                        // Remote procedure calls, which SqlClient uses for parameterized commands,
                        // land here and fail, while SQL Server runs them.
                        default:
                            Send(Failure(string.Format("The SQL Server stand-in does not take TDS messages of type 0x{0:X2}.", type)));
                            break;
                    }
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (ObjectDisposedException)
            {
                // The server was stopped.
            }
            finally
            {
                m_Database?.Dispose();
            }
        }

        /// <summary>
        /// Encryption is answered as not supported, so the client goes on in the clear.
        /// </summary>
        private static byte[] PreLoginResponse()
        {
            byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var response = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int option = 0; option < options.Length; option++)
            {
                response.Write(new[] { (byte)option, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[option].Length }, 0, 5);
                offset += options[option].Length;
            }
            response.WriteByte(0xFF);
            foreach (var data in options)
            {
                response.Write(data, 0, data.Length);
            }
            return response.ToArray();
        }

        /// <summary>
        /// Checks the user and password, then opens the database the login names (master when it
        /// names none); false when the login failed.
        /// </summary>
        private bool Login(byte[] login)
        {
            string userName = LoginString(login, 40, false), password = LoginString(login, 44, true), database = LoginString(login, 68, false);
            if (database.Length == 0)
            {
                database = "master";
            }

            var tokens = new TokenWriter();
            // Only the user name and password are compared, so a Windows-authentication login,
            // which sends no user name, fails here, though SQL Server accepts it.
            if (userName != m_Server.UserName || password != m_Server.Password)
            {
                tokens.Error(18456, 14, string.Format("Login failed for user '{0}'.", userName));
            }
            else if ((m_Database = m_Server.OpenDatabase(database)) == null)
            {
                tokens.Error(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
            }
            else
            {
                tokens.EnvChange(1, database, string.Empty);
                tokens.CollationChange();
                // The packet size is always reported as 4096, whatever the login asked for, where
                // SQL Server answers with the size it agreed to.
                tokens.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
                tokens.LoginAck("SqlServerStandIn");
                tokens.Done(TokenWriter.DoneFinal, 0);
                Send(tokens.ToArray());
                return true;
            }
            tokens.Done(TokenWriter.DoneError, 0);
            Send(tokens.ToArray());
            return false;
        }

        /// <summary>
        /// A LOGIN7 string: an offset and a length in characters at the given place; the password
        /// is undone from the protocol's byte scrambling.
        /// </summary>
        private static string LoginString(byte[] login, int at, bool isPassword)
        {
            int offset = BitConverter.ToUInt16(login, at), length = BitConverter.ToUInt16(login, at + 2) * 2;
            var bytes = new byte[length];
            Array.Copy(login, offset, bytes, 0, length);
            if (isPassword)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    int value = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)((value << 4) | (value >> 4));
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// sp_databases and CREATE DATABASE are answered from the data folder; any other SQL runs
        /// on the session's SQLite database, each statement that returns columns giving a result
        /// set.
        /// </summary>
        private byte[] RunBatch(string sql)
        {
            var tokens = new TokenWriter();
            try
            {
                Match create;
                if (SpDatabases.IsMatch(sql))
                {
                    var rows = new List<object[]>();
                    foreach (var name in m_Server.DatabaseNames())
                    {
                        rows.Add(new object[] { name, new FileInfo(Path.Combine(m_Server.DataFolder, name + ".db")).Length / 1024, DBNull.Value });
                    }
                    tokens.ResultSet(new[] { "DATABASE_NAME", "DATABASE_SIZE", "REMARKS" }, rows);
                    tokens.Done(TokenWriter.DoneFinal, 0);
                }
                else if ((create = CreateDatabase.Match(sql)).Success)
                {
                    m_Server.CreateDatabase(create.Groups["name"].Value);
                    tokens.Done(TokenWriter.DoneFinal, 0);
                }
                else
                {
                    // The batch text goes to SQLite unchanged, so T-SQL that SQLite does not know,
                    // such as TOP or USE, fails where SQL Server would run it.
                    using (var command = m_Database.CreateCommand())
                    {
                        command.CommandText = sql;
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                {
                                    var names = new string[reader.FieldCount];
                                    for (int column = 0; column < names.Length; column++)
                                    {
                                        names[column] = reader.GetName(column);
                                    }
                                    var rows = new List<object[]>();
                                    while (reader.Read())
                                    {
                                        var row = new object[names.Length];
                                        reader.GetValues(row);
                                        rows.Add(row);
                                    }
                                    tokens.ResultSet(names, rows);
                                }
                            }
                            while (reader.NextResult());
                            // One DONE token closes the whole batch with the reader's row count,
                            // where SQL Server sends one for each statement.
                            tokens.Done(reader.RecordsAffected >= 0 ? TokenWriter.DoneCount : TokenWriter.DoneFinal, Math.Max(reader.RecordsAffected, 0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return Failure(ex.Message, tokens);
            }
            return tokens.ToArray();
        }

        /// <summary>
        /// Begin (5), commit (7) and rollback (8) of a transaction on the session's database.
        /// </summary>
        private byte[] RunTransactionRequest(ushort requestType)
        {
            var tokens = new TokenWriter();
            var descriptor = BitConverter.GetBytes(m_TransactionId);
            try
            {
                switch (requestType)
                {
                    case 5:
                        Execute("BEGIN");
                        descriptor = BitConverter.GetBytes(++m_TransactionId);
                        tokens.EnvChange(8, descriptor, new byte[0]);
                        break;
                    case 7:
                        Execute("COMMIT");
                        tokens.EnvChange(9, new byte[0], descriptor);
                        break;
                    case 8:
                        // SQLite may already have rolled back after a failed statement.
                        if (!IsAutoCommit())
                        {
                            Execute("ROLLBACK");
                        }
                        tokens.EnvChange(10, new byte[0], descriptor);
                        break;
                    default:
                        return Failure(string.Format("The SQL Server stand-in does not take transaction requests of type {0}.", requestType));
                }
            }
            catch (SqliteException ex)
            {
                return Failure(ex.Message);
            }
            tokens.Done(TokenWriter.DoneFinal, 0);
            return tokens.ToArray();
        }

        private bool IsAutoCommit()
        {
            return SQLitePCL.raw.sqlite3_get_autocommit(m_Database.Handle) != 0;
        }

        private void Execute(string sql)
        {
            using (var command = m_Database.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private static byte[] Failure(string message, TokenWriter tokens = null)
        {
            tokens = tokens ?? new TokenWriter();
            // Every failure is reported under the single number 50000 with class 16, unlike SQL
            // Server, which gives each error its own number.
            tokens.Error(50000, 16, message);
            tokens.Done(TokenWriter.DoneError, 0);
            return tokens.ToArray();
        }

        /// <summary>
        /// The length of the ALL_HEADERS block that starts a batch or a transaction request.
        /// </summary>
        private static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        /// <summary>
        /// The packets of one message joined, with the type of its first; null when the client has
        /// gone.
        /// </summary>
        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadExactly(header))
                {
                    return null;
                }
                type = message.Length == 0 ? header[0] : type;
                var payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(payload))
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0, count;
            while (read < buffer.Length && (count = m_Stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += count;
            }
            return read == buffer.Length;
        }

        private void Send(byte[] data)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                var packet = new byte[length + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                m_Stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < data.Length);
            m_Stream.Flush();
        }
    }
}
