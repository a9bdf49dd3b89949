// SQL Server stand-in (not SQL Server): TDS packet framing and the tokens the stand-in writes
// (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE, LOGINACK), in the form TDS 7.2-7.4 clients read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    static class PacketType
    {
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E,
            Login7 = 0x10, PreLogin = 0x12;
    }

    /// <summary>Reads whole TDS messages (one or more packets) from a stream.</summary>
    sealed class PacketReader
    {
        readonly Stream _stream;
        public PacketReader(Stream stream) { _stream = stream; }

        public bool Read(out byte type, out byte status, out byte[] payload)
        {
            var body = new MemoryStream();
            type = 0; status = 0; payload = null;
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExactly(header, 8)) return false;
                if (first) { type = header[0]; status = header[1]; first = false; }
                int length = (header[2] << 8) | header[3];
                var data = new byte[length - 8];
                if (!ReadExactly(data, data.Length)) return false;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            payload = body.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = _stream.Read(buffer, done, count - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }
    }

    /// <summary>Little-endian reader over a message payload.</summary>
    sealed class PayloadReader
    {
        readonly byte[] _b;
        public int Pos;
        public PayloadReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }
        public bool AtEnd => Pos >= _b.Length;
        public byte U8() => _b[Pos++];
        public ushort U16() { var v = BitConverter.ToUInt16(_b, Pos); Pos += 2; return v; }
        public uint U32() { var v = BitConverter.ToUInt32(_b, Pos); Pos += 4; return v; }
        public ulong U64() { var v = BitConverter.ToUInt64(_b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(_b, Pos, r, 0, n); Pos += n; return r; }
        public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(_b, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => Ucs2(U8());
        public void Skip(int n) { Pos += n; }
        public void SkipAllHeaders() { uint total = U32(); Pos += (int)total - 4; }
    }

    /// <summary>Builds a reply message out of tokens and sends it as packets.</summary>
    sealed class TokenWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General CI_AS, LCID 1033
        readonly MemoryStream _ms = new MemoryStream();

        public void U8(int v) => _ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void U32(uint v) => _ms.Write(BitConverter.GetBytes(v), 0, 4);
        public void U64(ulong v) => _ms.Write(BitConverter.GetBytes(v), 0, 8);
        public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public long Length => _ms.Length;
        public void Append(TokenWriter other) => other._ms.WriteTo(_ms);

        public void EnvChange(byte kind, string newValue, string oldValue)
        {
            var n = Encoding.Unicode.GetBytes(newValue);
            var o = Encoding.Unicode.GetBytes(oldValue);
            U8(0xE3); U16(3 + n.Length + o.Length); U8(kind);
            U8(newValue.Length); Bytes(n); U8(oldValue.Length); Bytes(o);
        }

        public void EnvChangeBytes(byte kind, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(kind);
            U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
        }

        public void Done(byte token, int status, int curCmd, long count)
        {
            U8(token); U16(status); U16(curCmd); U64((ulong)count);
        }

        public void Error(int number, byte cls, string message, string server, int line = 1)
        {
            var body = new TokenWriter();
            body.U32((uint)number); body.U8(1); body.U8(cls); body.UsVarChar(message);
            body.BVarChar(server); body.BVarChar(""); body.U32((uint)line);
            U8(0xAA); U16((int)body.Length); Bytes(body._ms.ToArray());
        }

        public void LoginAck(byte[] tdsVersion)
        {
            var body = new TokenWriter();
            body.U8(1); body.Bytes(tdsVersion); body.BVarChar("Microsoft SQL Server");
            body.Bytes(new byte[] { 11, 0, 0x08, 0x34 });
            U8(0xAD); U16((int)body.Length); Bytes(body._ms.ToArray());
        }

        public void ColMetaData(IList<Column> columns)
        {
            U8(0x81); U16(columns.Count);
            foreach (var c in columns)
            {
                // Every column is sent as nullable with unknown updatability (flags 0x09),
                // whatever the real column allows; SQL Server reports each column's actual
                // nullability.
                U32(0); U16(0x09);
                U8((byte)c.Type);
                switch (c.Type)
                {
                    case WireType.IntN: case WireType.FltN: case WireType.Guid: case WireType.DateTimeN: case WireType.BitN:
                        U8(c.Size); break;
                    case WireType.DecimalN:
                        // Decimal columns always claim precision 38 in 17 bytes with the column's
                        // scale, not the precision SQL Server would report for the column.
                        U8(17); U8(38); U8(c.Scale); break;
                    case WireType.NVarChar:
                        // Non-max NVARCHAR and VARBINARY columns always advertise 8000 bytes, not
                        // the declared length SQL Server would send.
                        U16(c.Plp ? 0xFFFF : 8000); Bytes(Collation); break;
                    case WireType.VarBinary:
                        U16(c.Plp ? 0xFFFF : 8000); break;
                }
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Column> columns, object[] values)
        {
            U8(0xD1);
            for (int i = 0; i < columns.Count; i++) Value(columns[i], values[i]);
        }

        void Value(Column c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case WireType.IntN:
                    if (isNull) { U8(0); break; }
                    long l = Convert.ToInt64(v);
                    U8(c.Size);
                    for (int i = 0; i < c.Size; i++) U8((int)(l >> (8 * i)));
                    break;
                case WireType.BitN:
                    if (isNull) { U8(0); break; }
                    U8(1); U8(Convert.ToInt64(v) != 0 ? 1 : 0);
                    break;
                case WireType.FltN:
                    if (isNull) { U8(0); break; }
                    U8(c.Size);
                    if (c.Size == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(v)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
                    break;
                case WireType.Guid:
                    if (isNull) { U8(0); break; }
                    U8(16); Bytes(ValueConvert.ToGuid(v).ToByteArray());
                    break;
                case WireType.DateTimeN:
                    if (isNull) { U8(0); break; }
                    var dt = ValueConvert.ToDateTime(v);
                    var baseDate = new DateTime(1900, 1, 1);
                    int days = (int)(dt.Date - baseDate).TotalDays;
                    uint ticks = (uint)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3);
                    U8(8); U32((uint)days); U32(ticks);
                    break;
                case WireType.DecimalN:
                    if (isNull) { U8(0); break; }
                    decimal d = Math.Round(Convert.ToDecimal(v), c.Scale);
                    U8(17); U8(d < 0 ? 0 : 1);
                    var scaled = new System.Numerics.BigInteger(Math.Abs(d) * Pow10(c.Scale));
                    var mag = new byte[16];
                    var raw = scaled.ToByteArray();
                    Array.Copy(raw, mag, Math.Min(16, raw.Length));
                    Bytes(mag);
                    break;
                case WireType.NVarChar:
                case WireType.VarBinary:
                    byte[] data = isNull ? null : c.Type == WireType.NVarChar
                        ? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))
                        : (byte[])v;
                    if (!c.Plp)
                    {
                        if (data == null) U16(0xFFFF); else { U16(data.Length); Bytes(data); }
                    }
                    else if (data == null) U64(ulong.MaxValue);
                    else
                    {
                        U64((ulong)data.Length);
                        if (data.Length > 0) { U32((uint)data.Length); Bytes(data); }
                        U32(0);
                    }
                    break;
            }
        }

        static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

        public void Send(Stream stream, int packetSize, int spid)
        {
            var data = _ms.ToArray();
            int max = packetSize - 8, offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = PacketType.Reply; packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8); packet[5] = (byte)spid;
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
            stream.Flush();
            _ms.SetLength(0);
        }
    }

    enum WireType : byte { IntN = 0x26, BitN = 0x68, FltN = 0x6D, Guid = 0x24, DateTimeN = 0x6F, DecimalN = 0x6A, NVarChar = 0xE7, VarBinary = 0xA5 }

    sealed class Column
    {
        public string Name;
        public WireType Type;
        public int Size;
        public byte Scale;
        public bool Plp;
    }
}
