// Stand-in for Microsoft SQL Server (no registry serves it): writes a PostgreSQL result set as TDS
// COLMETADATA and ROW tokens, each column in the SQL Server type that holds its values.
using System;
using System.Collections.Generic;
using System.Numerics;
using Npgsql;

namespace SqlServerStandIn
{
    static class ResultSet
    {
        enum Kind { Text, Binary, Bit, Int1, Int2, Int4, Int8, Real, Float, Decimal, DateTime, Guid }

        static Kind KindOf(Type type)
        {
            if (type == typeof(bool)) return Kind.Bit;
            if (type == typeof(byte)) return Kind.Int1;
            if (type == typeof(short)) return Kind.Int2;
            if (type == typeof(int)) return Kind.Int4;
            if (type == typeof(long) || type == typeof(uint)) return Kind.Int8;
            if (type == typeof(float)) return Kind.Real;
            if (type == typeof(double)) return Kind.Float;
            if (type == typeof(decimal)) return Kind.Decimal;
            if (type == typeof(DateTime)) return Kind.DateTime;
            if (type == typeof(Guid)) return Kind.Guid;
            if (type == typeof(byte[])) return Kind.Binary;
            return Kind.Text;
        }

        /// <summary>Writes the columns and rows and returns the row count.</summary>
        public static long Write(NpgsqlDataReader reader, TdsWriter response)
        {
            int count = reader.FieldCount;
            Kind[] kinds = new Kind[count];
            for (int i = 0; i < count; i++)
                kinds[i] = KindOf(reader.GetFieldType(i));
            List<object[]> rows = new List<object[]>();
            byte[] scales = new byte[count];
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : kinds[i] == Kind.Text ? Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture) : reader.GetValue(i);
                    if (row[i] is decimal d)
                        scales[i] = Math.Max(scales[i], (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF));
                }
                rows.Add(row);
            }

            response.Byte(0x81);
            response.UShort((ushort)count);
            for (int i = 0; i < count; i++)
            {
                response.Int(0);
                response.UShort(0x0001 | 0x0008);
                // Unlike SQL Server, which describes each column by its declared type, this stub
                // picks the type from the .NET type the reader reports. Every string, and any type
                // not listed in KindOf, goes out as nvarchar(max) in PLP chunks holding the
                // value's invariant-culture text. Every decimal goes out as precision 38, with the
                // largest scale found among that column's rows.
                switch (kinds[i])
                {
                    case Kind.Text: response.Byte(0xE7); response.UShort(0xFFFF); response.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                    case Kind.Binary: response.Byte(0xA5); response.UShort(0xFFFF); break;
                    case Kind.Bit: response.Byte(0x68); response.Byte(1); break;
                    case Kind.Int1: response.Byte(0x26); response.Byte(1); break;
                    case Kind.Int2: response.Byte(0x26); response.Byte(2); break;
                    case Kind.Int4: response.Byte(0x26); response.Byte(4); break;
                    case Kind.Int8: response.Byte(0x26); response.Byte(8); break;
                    case Kind.Real: response.Byte(0x6D); response.Byte(4); break;
                    case Kind.Float: response.Byte(0x6D); response.Byte(8); break;
                    case Kind.Decimal: response.Byte(0x6A); response.Byte(17); response.Byte(38); response.Byte(scales[i]); break;
                    case Kind.DateTime: response.Byte(0x6F); response.Byte(8); break;
                    case Kind.Guid: response.Byte(0x24); response.Byte(16); break;
                }
                response.BVarChar(reader.GetName(i));
            }

            foreach (object[] row in rows)
            {
                response.Byte(0xD1);
                for (int i = 0; i < count; i++)
                    WriteValue(response, kinds[i], scales[i], row[i]);
            }
            return rows.Count;
        }

        static void WriteValue(TdsWriter response, Kind kind, byte scale, object value)
        {
            if (kind == Kind.Text)
            {
                response.Plp(value == null ? null : System.Text.Encoding.Unicode.GetBytes((string)value));
                return;
            }
            if (kind == Kind.Binary)
            {
                response.Plp((byte[])value);
                return;
            }
            if (value == null)
            {
                response.Byte(0);
                return;
            }
            switch (kind)
            {
                case Kind.Bit: response.Byte(1); response.Byte((bool)value ? (byte)1 : (byte)0); break;
                case Kind.Int1: response.Byte(1); response.Byte((byte)value); break;
                case Kind.Int2: response.Byte(2); response.UShort((ushort)(short)value); break;
                case Kind.Int4: response.Byte(4); response.Int((int)value); break;
                case Kind.Int8: response.Byte(8); response.Long(Convert.ToInt64(value)); break;
                case Kind.Real: response.Byte(4); response.Bytes(BitConverter.GetBytes((float)value)); break;
                case Kind.Float: response.Byte(8); response.Bytes(BitConverter.GetBytes((double)value)); break;
                case Kind.Guid: response.Byte(16); response.Bytes(((Guid)value).ToByteArray()); break;
                case Kind.DateTime:
                    {
                        DateTime date = (DateTime)value;
                        TimeSpan since = date - new DateTime(1900, 1, 1);
                        response.Byte(8);
                        response.Int((int)Math.Floor(since.TotalDays));
                        response.Int((int)Math.Round((date.TimeOfDay.TotalMilliseconds) * 0.3));
                        break;
                    }
                case Kind.Decimal:
                    {
                        decimal d = (decimal)value;
                        BigInteger unscaled = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scale));
                        byte[] magnitude = new byte[16];
                        byte[] bytes = unscaled.ToByteArray(isUnsigned: true);
                        Buffer.BlockCopy(bytes, 0, magnitude, 0, Math.Min(16, bytes.Length));
                        response.Byte(17);
                        response.Byte(d >= 0 ? (byte)1 : (byte)0);
                        response.Bytes(magnitude);
                        break;
                    }
            }
        }
    }
}
