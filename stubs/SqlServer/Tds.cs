// A stand-in for SQL Server (none can be had here) that hands the work to MariaDB: TDS types, values and tokens.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

// A TDS TYPE_INFO: type byte, max length, precision/scale (or the columns of a table-valued parameter).
sealed class TdsType
{
    public byte Id; public int MaxLen; public byte Prec, Scale; public bool Fixed;
    public string TvpName; public List<TdsType> Cols = new(); public List<string> ColNames = new(); public List<bool> ColDefault = new();
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // Latin1_General CI_AS

    public bool IsChar => Id is 0xE7 or 0xEF or 0xA7 or 0xAF;
    public bool IsBin => Id is 0xA5 or 0xAD;
    public bool Plp => (IsChar || IsBin) && MaxLen == 0xFFFF;
    public bool Unicode => Id is 0xE7 or 0xEF or 0x63;
    public Encoding Enc => Unicode ? Encoding.Unicode : Encoding.Latin1;

    public static TdsType Int(int len) => new() { Id = 0x26, MaxLen = len };
    public static TdsType Bit() => new() { Id = 0x68, MaxLen = 1 };
    public static TdsType Dec(int p, int s) => new() { Id = 0x6A, MaxLen = 17, Prec = (byte)p, Scale = (byte)s };
    public static TdsType Float() => new() { Id = 0x6D, MaxLen = 8 };
    public static TdsType DateTime() => new() { Id = 0x6F, MaxLen = 8 };
    // NVARCHAR(chars); NVARCHAR(MAX), sent as PLP, when chars is 0 or over 4000.
    public static TdsType NVarChar(long chars) => new() { Id = 0xE7, MaxLen = chars <= 0 || chars > 4000 ? 0xFFFF : (int)Math.Max(2, chars * 2) };
    public static TdsType VarBinary(long len) => new() { Id = 0xA5, MaxLen = len <= 0 || len > 8000 ? 0xFFFF : (int)len };
}

// Builds one server message (type 4) and sends it in packets of the negotiated size.
sealed class TdsOut(Stream s, int packetSize, int spid)
{
    byte packetId = 1;
    readonly MemoryStream buf = new();
    public const int More = 1, Error = 2, Count = 0x10, Attn = 0x20;

    public long Mark => buf.Length;
    public void Rewind(long mark) => buf.SetLength(mark);
    public void U8(int v) => buf.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)((v >> 16) & 0xFFFF)); }
    public void U64(ulong v) { U32((long)(v & 0xFFFFFFFF)); U32((long)(v >> 32)); }
    public void Bytes(byte[] b) => buf.Write(b, 0, b.Length);
    public void BVarChar(string v) { v ??= ""; if (v.Length > 255) v = v[..255]; U8(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
    public static byte[] BStr(string v) => [(byte)v.Length, .. Encoding.Unicode.GetBytes(v)];
    public static byte[] BBytes(byte[] v) => [(byte)v.Length, .. v];

    // Sends full packets while more than one packet's worth is buffered (the rest waits for End).
    public void MaybeFlush()
    {
        int body = packetSize - 8; long off = 0, len = buf.Length;
        if (len <= body) return;
        var data = buf.GetBuffer();
        for (; len - off > body; off += body) Packet(data, (int)off, body, false);
        var rest = data[(int)off..(int)len];
        buf.SetLength(0); buf.Write(rest);
    }

    public void End() { MaybeFlush(); Packet(buf.GetBuffer(), 0, (int)buf.Length, true); buf.SetLength(0); s.Flush(); }

    void Packet(byte[] data, int off, int len, bool eom)
    {
        s.Write([4, (byte)(eom ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), (byte)(spid >> 8), (byte)spid, packetId++, 0]);
        s.Write(data, off, len);
    }

    // ---- tokens ----
    public void Done(int token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); U64((ulong)Math.Max(0, rows)); MaybeFlush(); }

    public void Err(int number, string msg, int cls = 16)
    {
        if (msg.Length > 4000) msg = msg[..4000];
        U8(0xAA); U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + 16 * 2 + 1 + 4);
        U32(number); U8(1); U8(cls); U16(msg.Length); Bytes(Encoding.Unicode.GetBytes(msg)); BVarChar("SqlServerStandIn"); U8(0); U32(1);
    }

    public void EnvChange(int type, byte[] newV, byte[] oldV) { U8(0xE3); U16(1 + newV.Length + oldV.Length); U8(type); Bytes(newV); Bytes(oldV); }

    public void ColMetadata(IList<string> names, IList<TdsType> types)
    {
        U8(0x81); U16(names.Count);
        for (int i = 0; i < names.Count; i++) { U32(0); U16(0x0009); TypeInfo(types[i]); BVarChar(names[i]); }   // nullable, updatable unknown
        MaybeFlush();
    }

    public void Row(IList<TdsType> types, object[] values)
    {
        U8(0xD1);
        for (int i = 0; i < types.Count; i++) Value(types[i], values[i]);
        MaybeFlush();
    }

    public void TypeInfo(TdsType t)
    {
        U8(t.Id);
        if (t.Id is 0x6A or 0x6C) { U8(17); U8(t.Prec); U8(t.Scale); }
        else if (t.IsChar) { U16(t.MaxLen); Bytes(TdsType.Collation); }
        else if (t.IsBin) U16(t.MaxLen);
        else U8(t.MaxLen);                                   // INTN, BITN, FLTN, DATETIMN
    }

    // Writes one value of a nullable type (null = SQL NULL), converting from whatever MariaDB gave.
    public void Value(TdsType t, object v)
    {
        if (v is DBNull) v = null;
        if (v == null && !t.IsChar && !t.IsBin) { U8(0); return; }
        switch (t.Id)
        {
            case 0x26:
                long n = Convert.ToInt64(v is bool bb ? (bb ? 1 : 0) : v);
                U8(t.MaxLen); for (int i = 0; i < t.MaxLen; i++) U8((int)(n >> (8 * i)));
                break;
            case 0x68: U8(1); U8(ToBool(v) ? 1 : 0); break;
            case 0x6A: case 0x6C:
                decimal d = Math.Round(Convert.ToDecimal(v), Math.Min((int)t.Scale, 28), MidpointRounding.AwayFromZero);
                int[] bits = decimal.GetBits(d);
                var m = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                var mb = (m * BigInteger.Pow(10, t.Scale - ((bits[3] >> 16) & 0xFF))).ToByteArray(isUnsigned: true);
                U8(17); U8(d < 0 ? 0 : 1);
                for (int i = 0; i < 16; i++) U8(i < mb.Length ? mb[i] : 0);
                break;
            case 0x6D: U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case 0x6F:
                var dt = ToDate(v);
                // Dates before 1753 are sent as 1 January 1753 rather than refused, although SQL
                // Server's DATETIME cannot hold them.
                if (dt.Year < 1753) dt = new DateTime(1753, 1, 1);
                int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
                long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 25920000) { ticks -= 25920000; days++; }
                U8(8); U32(days); U32(ticks);
                break;
            default:
                if (!t.IsChar && !t.IsBin) throw new NotSupportedException($"type 0x{t.Id:X2} cannot be sent");
                byte[] b = v == null ? null : t.IsBin ? (v as byte[] ?? Encoding.UTF8.GetBytes(ToText(v))) : t.Enc.GetBytes(ToText(v));
                if (t.Plp)
                {
                    if (b == null) { U64(ulong.MaxValue); break; }
                    U64((ulong)b.Length);
                    if (b.Length > 0) { U32(b.Length); Bytes(b); }
                    U32(0);
                }
                else if (b == null) U16(0xFFFF);
                else { int len = Math.Min(b.Length, t.MaxLen) & (t.Unicode ? ~1 : ~0); U16(len); buf.Write(b, 0, len); }
                break;
        }
    }

    public static bool ToBool(object v) => v switch
    {
        bool b => b,
        string s => s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase),
        _ => Convert.ToDecimal(v) != 0,
    };
    public static DateTime ToDate(object v) => v switch
    {
        DateTime d => d,
        DateTimeOffset o => o.DateTime,
        TimeSpan ts => new DateTime(1900, 1, 1) + ts,
        _ => System.DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture),
    };
    public static string ToText(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF"),
        bool b => b ? "1" : "0",
        byte[] a => Encoding.UTF8.GetString(a),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };
}

// Reads a client message: TYPE_INFO and values of RPC parameters, PLP and table-valued ones included.
sealed class TdsIn(byte[] b, int pos = 0)
{
    public int Pos = pos;
    public bool Eof => Pos >= b.Length;
    public int Peek => b[Pos];
    public int U8() => b[Pos++];
    public int U16() { Pos += 2; return BitConverter.ToUInt16(b, Pos - 2); }
    public uint U32() { Pos += 4; return BitConverter.ToUInt32(b, Pos - 4); }
    public string Str(int chars) { Pos += chars * 2; return Encoding.Unicode.GetString(b, Pos - chars * 2, chars * 2); }
    public string BVarChar() => Str(U8());
    // Skips ALL_HEADERS (TDS 7.2+) at the start of a batch, RPC or transaction request.
    public void SkipAllHeaders() { uint total = BitConverter.ToUInt32(b, Pos); if (total >= 4 && total <= b.Length - Pos) Pos += (int)total; }

    public TdsType TypeInfo()
    {
        var t = new TdsType { Id = (byte)U8() };
        switch (t.Id)
        {
            case 0x1F: t.Fixed = true; break;                                           // NULL
            case 0x30 or 0x32 or 0x34 or 0x38 or 0x3B or 0x3A or 0x7A or 0x7F or 0x3E or 0x3D or 0x3C:   // fixed-length types
                t.Fixed = true; t.MaxLen = t.Id switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3B or 0x3A or 0x7A => 4, _ => 8 }; break;
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24: t.MaxLen = U8(); break;
            case 0x6A or 0x6C: t.MaxLen = U8(); t.Prec = (byte)U8(); t.Scale = (byte)U8(); break;
            case 0x28: break;                                                           // DATE
            case 0x29 or 0x2A or 0x2B: t.Scale = (byte)U8(); break;                     // TIME, DATETIME2, DATETIMEOFFSET
            case 0xE7 or 0xEF or 0xA7 or 0xAF: t.MaxLen = U16(); Pos += 5; break;
            case 0xA5 or 0xAD: t.MaxLen = U16(); break;
            case 0x23 or 0x63: t.MaxLen = (int)U32(); Pos += 5; break;                  // TEXT, NTEXT
            case 0x22 or 0x62: t.MaxLen = (int)U32(); break;                            // IMAGE, SQL_VARIANT
            // XML arrives as plain Unicode text: any schema collection it names is read past and
            // not checked, unlike SQL Server, which validates typed XML against it.
            case 0xF1: if (U8() != 0) { BVarChar(); BVarChar(); Str(U16()); } t.Id = 0xE7; t.MaxLen = 0xFFFF; break; // XML: as Unicode PLP
            case 0xF3:                                                                  // table-valued parameter
                BVarChar(); BVarChar(); t.TvpName = BVarChar();
                int n = U16();
                for (int i = 0; n != 0xFFFF && i < n; i++)
                {
                    U32(); int flags = U16(); t.Cols.Add(TypeInfo()); t.ColNames.Add(BVarChar()); t.ColDefault.Add((flags & 0x200) != 0);
                }
                for (int tok; (tok = U8()) != 0;) Pos += U16() * (tok == 0x10 ? 3 : 2);   // ORDER_UNIQUE, COLUMN_ORDERING
                break;
            default: throw new NotSupportedException($"parameter type 0x{t.Id:X2} is not supported");
        }
        return t;
    }

    // Reads one value as a .NET object (null for NULL); a TVP gives List&lt;object[]&gt;.
    public object Value(TdsType t)
    {
        if (t.Id == 0xF3)
        {
            var rows = new List<object[]>();
            while (U8() == 0x01) rows.Add(t.Cols.Select((c, i) => t.ColDefault[i] ? null : Value(c)).ToArray());
            return rows;
        }
        byte[] raw;
        if (t.Plp)
        {
            Pos += 8;
            if (BitConverter.ToUInt64(b, Pos - 8) == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = (int)U32()) != 0; Pos += n) ms.Write(b, Pos, n);
            raw = ms.ToArray();
        }
        else if (t.IsChar || t.IsBin || t.Id is 0x23 or 0x63 or 0x22 or 0x62)
        {
            long n = t.IsChar || t.IsBin ? U16() : U32();
            if (n == 0xFFFF && (t.IsChar || t.IsBin) || n == 0xFFFFFFFF) return null;
            raw = b[Pos..(Pos += (int)n)];
        }
        else
        {
            int len = t.Fixed ? t.MaxLen : U8();
            if (len == 0) return null;
            Pos += len;
            return Scalar(t, Pos - len, len);
        }
        return t.IsBin || t.Id is 0x22 or 0x62 ? raw : (t.Id == 0x23 ? Encoding.Latin1 : t.Enc).GetString(raw);
    }

    object Scalar(TdsType t, int at, int len)
    {
        switch (t.Id)
        {
            case 0x30 or 0x34 or 0x38 or 0x7F or 0x26:
                return len switch { 1 => b[at], 2 => BitConverter.ToInt16(b, at), 4 => BitConverter.ToInt32(b, at), _ => BitConverter.ToInt64(b, at) };
            case 0x32 or 0x68: return b[at] != 0;
            case 0x3B or 0x3E or 0x6D: return len == 4 ? BitConverter.ToSingle(b, at) : BitConverter.ToDouble(b, at);
            case 0x3C or 0x7A or 0x6E:
                return (len == 4 ? BitConverter.ToInt32(b, at) : ((long)BitConverter.ToInt32(b, at) << 32) | BitConverter.ToUInt32(b, at + 4)) / 10000m;
            case 0x3D or 0x3A or 0x6F:
                var d1900 = new DateTime(1900, 1, 1);
                if (len == 4) return d1900.AddDays(BitConverter.ToUInt16(b, at)).AddMinutes(BitConverter.ToUInt16(b, at + 2));
                return d1900.AddDays(BitConverter.ToInt32(b, at)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, at + 4) * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x6A or 0x6C:
                var m = new BigInteger(new ReadOnlySpan<byte>(b, at + 1, len - 1), isUnsigned: true);
                decimal d = m < (BigInteger.One << 96) ? new decimal((int)(uint)(m & uint.MaxValue), (int)(uint)((m >> 32) & uint.MaxValue),
                    (int)(uint)((m >> 64) & uint.MaxValue), false, Math.Min(t.Scale, (byte)28)) : (decimal)((double)m / Math.Pow(10, t.Scale));
                return b[at] == 0 ? -d : d;
            case 0x28: return DateTime.MinValue.AddDays(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16));
            case 0x29 or 0x2A or 0x2B:
                int tl = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5; long units = 0;
                for (int i = tl - 1; i >= 0; i--) units = (units << 8) | b[at + i];
                var time = new TimeSpan(units * (long)Math.Pow(10, 7 - t.Scale));
                if (t.Id == 0x29) return time;
                var dt = DateTime.MinValue.AddDays(b[at + tl] | (b[at + tl + 1] << 8) | (b[at + tl + 2] << 16)) + time;
                return t.Id == 0x2B ? dt.AddMinutes(BitConverter.ToInt16(b, at + tl + 3)) : dt;   // offset: UTC to local time
            case 0x24: return new Guid(new ReadOnlySpan<byte>(b, at, 16)).ToString();
            default: throw new NotSupportedException($"parameter type 0x{t.Id:X2} is not supported");
        }
    }
}
