// Stand-in for SQL Server: writes the TDS 7.4 tokens of a server's answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TokenWriter
    {
        public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private const byte IntN = 0x26, FloatN = 0x6D, NVarChar = 0xE7, VarBinary = 0xA5;

        private readonly MemoryStream m_Tokens = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public TokenWriter()
        {
            m_Writer = new BinaryWriter(m_Tokens, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            return m_Tokens.ToArray();
        }

        public void LoginAck(string programName)
        {
            var body = new TokenWriter();
            body.m_Writer.Write((byte)1);                                 // SQL_TSQL
            body.m_Writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });   // TDS 7.4
            body.BVarChar(programName);
            // The version field of the login acknowledgement is a fixed value here, whereas SQL
            // Server reports its own build.
            body.m_Writer.Write(new byte[] { 16, 0, 0, 1 });
            Token(0xAD, body.ToArray());
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            var body = new TokenWriter();
            body.m_Writer.Write(type);
            body.BVarByte(newValue);
            body.BVarByte(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var body = new TokenWriter();
            body.m_Writer.Write(type);
            body.BVarChar(newValue);
            body.BVarChar(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void CollationChange()
        {
            EnvChange(7, Collation, new byte[0]);
        }

        public void Error(int number, byte severity, string message)
        {
            var body = new TokenWriter();
            body.m_Writer.Write(number);
            // The state here, the server name "SqlServerStandIn", the empty procedure name and the
            // line number 1 written below are all fixed, whereas SQL Server fills them from the
            // server and the failing batch.
            body.m_Writer.Write((byte)1);
            body.m_Writer.Write(severity);
            body.m_Writer.Write((ushort)message.Length);
            body.m_Writer.Write(Encoding.Unicode.GetBytes(message));
            body.BVarChar("SqlServerStandIn");
            body.BVarChar(string.Empty);
            body.m_Writer.Write(1);
            Token(0xAA, body.ToArray());
        }

        public void Done(ushort status, long rowCount)
        {
            m_Writer.Write((byte)0xFD);
            m_Writer.Write(status);
            // The current-command field is always zero here, while SQL Server sets it to the kind
            // of statement the DONE ends.
            m_Writer.Write((ushort)0);
            m_Writer.Write(rowCount);
        }

        /// <summary>
        /// Column metadata, the rows and a DONE with more to follow. Each column's type comes from
        /// its values: integers as bigint, reals as float, blobs as varbinary(max), anything else
        /// (text, a mix, or only nulls) as nvarchar(max).
        /// </summary>
        public void ResultSet(string[] columnNames, List<object[]> rows)
        {
            // Column types are inferred from the row values rather than taken from the query's
            // declared column types as SQL Server sends them, so a column with no rows or only
            // nulls comes out as nvarchar(max).
            var types = Enumerable.Range(0, columnNames.Length).Select(column => TypeOf(rows.Select(row => row[column]).Where(value => !(value is DBNull) && value != null))).ToArray();

            m_Writer.Write((byte)0x81);
            m_Writer.Write((ushort)columnNames.Length);
            for (int column = 0; column < columnNames.Length; column++)
            {
                m_Writer.Write(0);                // user type
                m_Writer.Write((ushort)0x0001);   // nullable
                m_Writer.Write(types[column]);
                if (types[column] == IntN || types[column] == FloatN)
                {
                    m_Writer.Write((byte)8);
                }
                else
                {
                    m_Writer.Write((ushort)0xFFFF);   // max
                    if (types[column] == NVarChar)
                    {
                        m_Writer.Write(Collation);
                    }
                }
                BVarChar(columnNames[column]);
            }

            foreach (var row in rows)
            {
                m_Writer.Write((byte)0xD1);
                for (int column = 0; column < columnNames.Length; column++)
                {
                    Value(types[column], row[column]);
                }
            }
            Done(DoneMore | DoneCount, rows.Count);
        }

        private static byte TypeOf(IEnumerable<object> values)
        {
            var kinds = values.Select(value => value is long ? IntN : value is double ? FloatN : value is byte[] ? VarBinary : NVarChar).Distinct().ToList();
            if (kinds.Count == 1)
            {
                return kinds[0];
            }
            return kinds.Count == 2 && kinds.Contains(IntN) && kinds.Contains(FloatN) ? FloatN : NVarChar;
        }

        private void Value(byte type, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (type)
            {
                case IntN:
                case FloatN:
                    m_Writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        if (type == IntN) m_Writer.Write(Convert.ToInt64(value)); else m_Writer.Write(Convert.ToDouble(value));
                    }
                    break;
                default:
                    if (isNull)
                    {
                        m_Writer.Write(ulong.MaxValue);
                        break;
                    }
                    var bytes = type == VarBinary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    m_Writer.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        m_Writer.Write(bytes.Length);
                        m_Writer.Write(bytes);
                    }
                    m_Writer.Write(0);   // terminator
                    break;
            }
        }

        private void Token(byte token, byte[] body)
        {
            m_Writer.Write(token);
            m_Writer.Write((ushort)body.Length);
            m_Writer.Write(body);
        }

        private void BVarChar(string value)
        {
            m_Writer.Write((byte)value.Length);
            m_Writer.Write(Encoding.Unicode.GetBytes(value));
        }

        private void BVarByte(byte[] value)
        {
            m_Writer.Write((byte)value.Length);
            m_Writer.Write(value);
        }
    }
}
