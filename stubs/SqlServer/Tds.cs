// Stand-in for Microsoft SQL Server (no registry serves it): the parts of the TDS wire protocol
// (MS-TDS) that SqlClient uses: packets, pre-login without encryption, login, the tokens of a
// response, and the values of RPC parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads whole TDS messages from the client and writes responses split into packets.</summary>
    class TdsStream
    {
        /// <summary>
        /// Responses are always cut into packets of at most this size, whatever size the client
        /// asked for at login, where SQL Server uses the negotiated packet size.
        /// </summary>
        const int PacketSize = 4096;
        readonly NetworkStream stream;

        public TdsStream(NetworkStream stream)
        {
            this.stream = stream;
        }

        /// <summary>Reads packets until the end-of-message flag; null when the client has gone.</summary>
        public byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadExactly(header, 8))
                    return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadExactly(body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        public void WriteMessage(byte type, byte[] data)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + chunk >= data.Length;
                int length = chunk + 8;
                byte[] packet = new byte[length];
                packet[0] = type;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(length >> 8);
                packet[3] = (byte)length;
                // Bytes 4 and 5 stay zero here, where SQL Server puts the session's SPID.
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, chunk);
                stream.Write(packet, 0, length);
                offset += chunk;
            }
            while (offset < data.Length);
            stream.Flush();
        }
    }

    /// <summary>Little-endian reader over one message.</summary>
    class TdsReader
    {
        readonly byte[] data;
        public int Position;

        public TdsReader(byte[] data, int position = 0)
        {
            this.data = data;
            Position = position;
        }

        public bool AtEnd { get { return Position >= data.Length; } }
        public byte Byte() { return data[Position++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
        public ulong ULong() { ulong v = BitConverter.ToUInt64(data, Position); Position += 8; return v; }
        public byte[] Bytes(int count) { byte[] v = new byte[count]; Buffer.BlockCopy(data, Position, v, 0, count); Position += count; return v; }
        public string Unicode(int chars) { string v = Encoding.Unicode.GetString(data, Position, chars * 2); Position += chars * 2; return v; }
        public string BVarChar() { return Unicode(Byte()); }

        /// <summary>Reads a partially length-prefixed value: total length, then chunks up to a zero chunk.</summary>
        public byte[] Plp()
        {
            ulong total = ULong();
            if (total == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            for (int chunk = Int(); chunk > 0; chunk = Int())
                value.Write(Bytes(chunk), 0, chunk);
            return value.ToArray();
        }

        /// <summary>Reads one RPC parameter's TYPE_INFO and value as a .NET value (DBNull for NULL).</summary>
        public object Value()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        byte[] b = Bytes(length);
                        switch (length)
                        {
                            case 1: return (int)b[0];
                            case 2: return (int)BitConverter.ToInt16(b, 0);
                            case 4: return BitConverter.ToInt32(b, 0);
                            default: return BitConverter.ToInt64(b, 0);
                        }
                    }
                case 0x68: // BITN
                    Byte();
                    return Byte() == 0 ? DBNull.Value : (object)(Byte() != 0);
                case 0x6D: // FLTN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        return length == 4 ? (double)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    }
                case 0x6E: // MONEYN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        if (length == 4) return Int() / 10000m;
                        long high = (uint)Int(), low = (uint)Int();
                        return ((high << 32) | low) / 10000m;
                    }
                case 0x6F: // DATETIMN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        if (length == 4)
                            return new DateTime(1900, 1, 1).AddDays(UShort()).AddMinutes(UShort());
                        int days = Int();
                        uint ticks = (uint)Int();
                        return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        Byte();
                        Byte();
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        bool positive = Byte() == 1;
                        byte[] magnitude = Bytes(length - 1);
                        System.Numerics.BigInteger unscaled = new System.Numerics.BigInteger(magnitude, isUnsigned: true);
                        decimal value = (decimal)unscaled / (decimal)System.Numerics.BigInteger.Pow(10, scale);
                        return positive ? value : -value;
                    }
                case 0x24: // GUID
                    Byte();
                    return Byte() == 0 ? DBNull.Value : (object)new Guid(Bytes(16));
                case 0x28: // DATEN
                    {
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        byte[] b = Bytes(3);
                        return new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
                    }
                case 0x2A: // DATETIME2N
                    {
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0) return DBNull.Value;
                        byte[] b = Bytes(length);
                        ulong time = 0;
                        for (int i = length - 4; i >= 0; i--)
                            time = (time << 8) | b[i];
                        int days = b[length - 3] | (b[length - 2] << 8) | (b[length - 1] << 16);
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks((long)(time * (ulong)Math.Pow(10, 7 - scale)));
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                    {
                        ushort max = UShort();
                        bool text = type != 0xA5 && type != 0xAD;
                        // The five collation bytes are skipped unread, so varchar values are
                        // decoded as Latin-1 below whatever collation the client sent, where SQL
                        // Server uses that collation's code page.
                        if (text)
                            Bytes(5);
                        byte[] value;
                        if (max == 0xFFFF)
                            value = Plp();
                        else
                        {
                            ushort length = UShort();
                            value = length == 0xFFFF ? null : Bytes(length);
                        }
                        if (value == null) return DBNull.Value;
                        if (!text) return value;
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(value) : Encoding.Latin1.GetString(value);
                    }
                // Parameters of types that SQL Server accepts but this stub does not, such as
                // time, datetimeoffset, xml or table-valued parameters, end in this exception
                // instead of a value.
                default:
                    throw new NotSupportedException(string.Format("The stand-in does not read parameters of TDS type 0x{0:X2}", type));
            }
        }
    }

    /// <summary>Builds the tokens of one response message.</summary>
    class TdsWriter
    {
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter writer;

        public TdsWriter()
        {
            writer = new BinaryWriter(buffer, Encoding.Unicode);
        }

        public byte[] ToArray() { return buffer.ToArray(); }
        public void Byte(byte v) { writer.Write(v); }
        public void UShort(ushort v) { writer.Write(v); }
        public void Int(int v) { writer.Write(v); }
        public void Long(long v) { writer.Write(v); }
        public void Bytes(byte[] v) { writer.Write(v); }
        public void Unicode(string v) { writer.Write(Encoding.Unicode.GetBytes(v)); }
        public void BVarChar(string v) { Byte((byte)v.Length); Unicode(v); }
        public void UsVarChar(string v) { UShort((ushort)v.Length); Unicode(v); }

        /// <summary>A token whose body starts with its own USHORT length.</summary>
        public void Token(byte token, Action<TdsWriter> body)
        {
            TdsWriter inner = new TdsWriter();
            body(inner);
            byte[] bytes = inner.ToArray();
            Byte(token);
            UShort((ushort)bytes.Length);
            Bytes(bytes);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });
        }

        /// <summary>SqlClient counts the rows of a DONE as records affected unless its command is a SELECT.</summary>
        public void Done(byte token, ushort status, long rowCount, bool select = false)
        {
            Byte(token);
            UShort(status);
            // SQL Server puts each statement's own command code in this field; the stub sends 0xC1
            // for a SELECT and 0 for every other statement.
            UShort((ushort)(select ? 0xC1 : 0));
            Long(rowCount);
        }

        public void Error(int number, string message, string procedure)
        {
            // State, severity, server name and line number are fixed values here, where SQL Server
            // reports the real ones for each error.
            Token(0xAA, t =>
            {
                t.Int(number);
                t.Byte(1);
                t.Byte(16);
                t.UsVarChar(message);
                t.BVarChar("OSPREY-SQL");
                t.BVarChar(procedure ?? "");
                t.Int(1);
            });
        }

        public void Plp(byte[] value)
        {
            if (value == null)
            {
                Long(-1);
                return;
            }
            Long(value.Length);
            if (value.Length > 0)
            {
                Int(value.Length);
                Bytes(value);
            }
            Int(0);
        }
    }
}
