// Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
// This file: TDS packets, the TLS-in-PRELOGIN wrapper, and the token writer (MS-TDS 7.4).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads and writes whole TDS messages split into packets.</summary>
class TdsIO
{
    public Stream S;
    public int PacketSize = 4096;
    byte _packetId;

    public TdsIO(Stream s) { S = s; }

    byte[] ReadExact(int n)
    {
        var b = new byte[n];
        int o = 0;
        while (o < n)
        {
            int r = S.Read(b, o, n - o);
            if (r <= 0) return null;
            o += r;
        }
        return b;
    }

    /// <summary>Returns (type, status of first packet, payload) or null at end of stream.</summary>
    public (byte Type, byte Status, byte[] Data)? ReadMessage()
    {
        var ms = new MemoryStream();
        byte type = 0, first = 0, st;
        bool isFirst = true;
        do
        {
            var h = ReadExact(8);
            if (h == null) return null;
            type = h[0]; st = h[1];
            if (isFirst) { first = st; isFirst = false; }
            int len = (h[2] << 8) | h[3];
            if (len > 8)
            {
                var d = ReadExact(len - 8);
                if (d == null) return null;
                ms.Write(d);
            }
        } while ((st & 1) == 0);
        return (type, first, ms.ToArray());
    }

    public void WriteMessage(byte type, byte[] data)
    {
        int max = PacketSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            // The SPID bytes (4 and 5) and the window byte are always zero in this stub, whereas
            // SQL Server puts the session's process id in the SPID field. The packet id counts up
            // across every packet on the connection and wraps at 255.
            var h = new byte[8] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++_packetId, 0 };
            S.Write(h);
            S.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        S.Flush();
    }
}

/// <summary>During the TLS handshake the TLS records travel inside PRELOGIN (0x12) packets; afterwards raw.</summary>
class PreloginTlsStream : Stream
{
    readonly Stream _inner;
    public bool Handshake = true;
    byte[] _buf = Array.Empty<byte>();
    int _pos;

    public PreloginTlsStream(Stream inner) { _inner = inner; }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!Handshake) return _inner.Read(buffer, offset, count);
        if (_pos >= _buf.Length)
        {
            var h = new byte[8];
            if (!Fill(h)) return 0;
            int len = ((h[2] << 8) | h[3]) - 8;
            _buf = new byte[len]; _pos = 0;
            if (!Fill(_buf)) return 0;
        }
        int n = Math.Min(count, _buf.Length - _pos);
        Array.Copy(_buf, _pos, buffer, offset, n);
        _pos += n;
        return n;
    }

    bool Fill(byte[] b)
    {
        int o = 0;
        while (o < b.Length) { int r = _inner.Read(b, o, b.Length - o); if (r <= 0) return false; o += r; }
        return true;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (!Handshake) { _inner.Write(buffer, offset, count); return; }
        var h = new byte[8] { 0x12, 1, (byte)((count + 8) >> 8), (byte)(count + 8), 0, 0, 0, 0 };
        _inner.Write(h);
        _inner.Write(buffer, offset, count);
        _inner.Flush();
    }

    public override void Flush() => _inner.Flush();
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long o, SeekOrigin s) => throw new NotSupportedException();
    public override void SetLength(long v) => throw new NotSupportedException();
}

/// <summary>Column kinds the stand-in sends back.</summary>
enum ColKind { Bit, Int1, Int2, Int4, Int8, Float4, Float8, Decimal, NVarChar, VarBinary, Guid, Date, Time, DateTime2, DateTimeOffset, DateTime, SmallDateTime }

class TdsColumn
{
    public string Name;
    public ColKind Kind;
    public int Length = -1;      // chars for NVarChar (-1 = max), bytes for VarBinary (-1 = max)
    public byte Precision = 38, Scale;
}

/// <summary>Writes response tokens into one buffer.</summary>
class TokenWriter
{
    public readonly MemoryStream Ms = new MemoryStream();
    readonly BinaryWriter _w;
    long _lastDoneStatusPos = -1;
    /// <summary>
    /// Every NVarChar column gets this one fixed collation, whereas SQL Server sends the collation
    /// of the column or database the value comes from.
    /// </summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General, CI_AS, LCID 1033

    public TokenWriter() { _w = new BinaryWriter(Ms, Encoding.Unicode); }

    public void Byte(byte b) => _w.Write(b);
    public void UShort(int v) => _w.Write((ushort)v);
    public void Int(int v) => _w.Write(v);
    public void Long(long v) => _w.Write(v);
    public void Bytes(byte[] b) => _w.Write(b);

    public void BVarChar(string s) { s ??= ""; _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { s ??= ""; _w.Write((ushort)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

    public void Done(byte token, int status, int curCmd, long count)
    {
        _w.Write(token);
        _lastDoneStatusPos = Ms.Position;
        _w.Write((ushort)status);
        _w.Write((ushort)curCmd);
        _w.Write(count);
    }

    /// <summary>Clears DONE_MORE on the last DONE so the client sees the end of the response.</summary>
    public byte[] Finish()
    {
        _w.Flush();
        if (_lastDoneStatusPos >= 0 && _lastDoneStatusPos + 12 != Ms.Length) Done(0xFD, 0, 0, 0); // tokens after the last DONE
        _w.Flush();
        var a = Ms.ToArray();
        if (_lastDoneStatusPos >= 0)
        {
            int p = (int)_lastDoneStatusPos;
            a[p] = (byte)(a[p] & ~1);
        }
        return a;
    }

    public void Message(bool error, int number, byte state, byte cls, string msg, string server, int line)
    {
        var body = new TokenWriter();
        body.Int(number); body.Byte(state); body.Byte(cls); body.USVarChar(msg); body.BVarChar(server); body.BVarChar(""); body.Int(line);
        var b = body.Finish();
        _w.Write((byte)(error ? 0xAA : 0xAB));
        _w.Write((ushort)b.Length);
        _w.Write(b);
    }

    public void EnvChange(byte type, string newV, string oldV)
    {
        var body = new TokenWriter();
        body.Byte(type); body.BVarChar(newV); body.BVarChar(oldV);
        var b = body.Finish();
        _w.Write((byte)0xE3); _w.Write((ushort)b.Length); _w.Write(b);
    }

    public void EnvChangeBytes(byte type, byte[] newV, byte[] oldV)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(3 + newV.Length + oldV.Length));
        _w.Write(type);
        _w.Write((byte)newV.Length); _w.Write(newV);
        _w.Write((byte)oldV.Length); _w.Write(oldV);
    }

    public void LoginAck(string prog)
    {
        var body = new TokenWriter();
        body.Byte(1);
        // The version bytes here are fixed, whatever the database behind the stub is running,
        // whereas SQL Server reports its own TDS and build version in LOGINACK.
        body.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        body.BVarChar(prog);
        body.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        var b = body.Finish();
        _w.Write((byte)0xAD); _w.Write((ushort)b.Length); _w.Write(b);
    }

    static int DecLen(int p) => p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;

    public void TypeInfo(TdsColumn c)
    {
        switch (c.Kind)
        {
            case ColKind.Bit: Byte(0x68); Byte(1); break;
            case ColKind.Int1: Byte(0x26); Byte(1); break;
            case ColKind.Int2: Byte(0x26); Byte(2); break;
            case ColKind.Int4: Byte(0x26); Byte(4); break;
            case ColKind.Int8: Byte(0x26); Byte(8); break;
            case ColKind.Float4: Byte(0x6D); Byte(4); break;
            case ColKind.Float8: Byte(0x6D); Byte(8); break;
            case ColKind.Decimal: Byte(0x6A); Byte((byte)DecLen(c.Precision)); Byte(c.Precision); Byte(c.Scale); break;
            case ColKind.NVarChar:
                Byte(0xE7); UShort(c.Length < 0 || c.Length > 4000 ? 0xFFFF : c.Length * 2); Bytes(Collation); break;
            case ColKind.VarBinary: Byte(0xA5); UShort(c.Length < 0 || c.Length > 8000 ? 0xFFFF : c.Length); break;
            case ColKind.Guid: Byte(0x24); Byte(16); break;
            case ColKind.Date: Byte(0x28); break;
            // Time, DateTime2 and DateTimeOffset are always announced with scale 7, whereas SQL
            // Server announces the column's declared fractional-second scale. Value writes 5-byte
            // times to match.
            case ColKind.Time: Byte(0x29); Byte(7); break;
            case ColKind.DateTime2: Byte(0x2A); Byte(7); break;
            case ColKind.DateTimeOffset: Byte(0x2B); Byte(7); break;
            case ColKind.DateTime: Byte(0x6F); Byte(8); break;
            case ColKind.SmallDateTime: Byte(0x6F); Byte(4); break;
        }
    }

    public void ColMetadata(IList<TdsColumn> cols)
    {
        Byte(0x81); UShort(cols.Count);
        foreach (var c in cols)
        {
            // Every column is flagged nullable, with updatability unknown, whereas SQL Server
            // reports each column's real nullability and updatability.
            Int(0); UShort(0x0009); // nullable, updateable unknown
            TypeInfo(c);
            BVarChar(c.Name);
        }
    }

    static bool IsPlp(TdsColumn c) =>
        (c.Kind == ColKind.NVarChar && (c.Length < 0 || c.Length > 4000)) || (c.Kind == ColKind.VarBinary && (c.Length < 0 || c.Length > 8000));

    public void Value(TdsColumn c, object v)
    {
        if (v == null || v is DBNull)
        {
            if (IsPlp(c)) Long(-1);
            else if (c.Kind == ColKind.NVarChar || c.Kind == ColKind.VarBinary) UShort(0xFFFF);
            else Byte(0);
            return;
        }
        switch (c.Kind)
        {
            case ColKind.Bit: Byte(1); Byte((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
            case ColKind.Int1: Byte(1); Byte(Convert.ToByte(v)); break;
            case ColKind.Int2: Byte(2); _w.Write(Convert.ToInt16(v)); break;
            case ColKind.Int4: Byte(4); _w.Write(Convert.ToInt32(v)); break;
            case ColKind.Int8: Byte(8); _w.Write(Convert.ToInt64(v)); break;
            case ColKind.Float4: Byte(4); _w.Write(Convert.ToSingle(v)); break;
            case ColKind.Float8: Byte(8); _w.Write(Convert.ToDouble(v)); break;
            case ColKind.Decimal:
                {
                    int len = DecLen(c.Precision);
                    // System.Decimal holds about 28 to 29 significant digits, so a value beyond
                    // that throws OverflowException here, whereas SQL Server's decimal allows up
                    // to 38 digits.
                    var d = Math.Round(Convert.ToDecimal(v), c.Scale);
                    var bits = decimal.GetBits(d);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                    mag *= BigInteger.Pow(10, c.Scale - sc);
                    var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                    Byte((byte)len); Byte((byte)(d < 0 ? 0 : 1));
                    var outb = new byte[len - 1];
                    Array.Copy(mb, outb, Math.Min(mb.Length, outb.Length));
                    Bytes(outb);
                    break;
                }
            case ColKind.NVarChar:
                {
                    var b = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    if (IsPlp(c)) { Long(b.Length); if (b.Length > 0) { Int(b.Length); Bytes(b); } Int(0); }
                    else { UShort(b.Length); Bytes(b); }
                    break;
                }
            case ColKind.VarBinary:
                {
                    var b = (byte[])v;
                    if (IsPlp(c)) { Long(b.Length); if (b.Length > 0) { Int(b.Length); Bytes(b); } Int(0); }
                    else { UShort(b.Length); Bytes(b); }
                    break;
                }
            case ColKind.Guid: Byte(16); Bytes(((Guid)v).ToByteArray()); break;
            case ColKind.Date: Byte(3); Date3(ToDateTime(v)); break;
            case ColKind.Time:
                {
                    var ts = v is TimeSpan t ? t : v is TimeOnly to ? to.ToTimeSpan() : ToDateTime(v).TimeOfDay;
                    Byte(5); Time5(ts.Ticks); break;
                }
            case ColKind.DateTime2:
                {
                    var dt = ToDateTime(v);
                    Byte(8); Time5(dt.TimeOfDay.Ticks); Date3(dt); break;
                }
            case ColKind.DateTimeOffset:
                {
                    var dto = v is DateTimeOffset o ? o : new DateTimeOffset(DateTime.SpecifyKind(ToDateTime(v), DateTimeKind.Utc));
                    var u = dto.UtcDateTime;
                    Byte(10); Time5(u.TimeOfDay.Ticks); Date3(u); _w.Write((short)dto.Offset.TotalMinutes); break;
                }
            case ColKind.DateTime:
                {
                    // days since 1900-01-01, then 1/300 seconds since midnight
                    var dt = ToDateTime(v);
                    long t300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300m / TimeSpan.TicksPerSecond, MidpointRounding.AwayFromZero);
                    var day = dt.Date;
                    if (t300 >= 300L * 86400) { t300 = 0; day = day.AddDays(1); }
                    Byte(8); _w.Write((int)(day - new DateTime(1900, 1, 1)).TotalDays); _w.Write((uint)t300); break;
                }
            case ColKind.SmallDateTime:
                {
                    // days since 1900-01-01, then minutes since midnight
                    var dt = ToDateTime(v);
                    var m = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0).AddMinutes(dt.Second >= 30 ? 1 : 0);
                    Byte(4); _w.Write((ushort)(m.Date - new DateTime(1900, 1, 1)).TotalDays); _w.Write((ushort)m.TimeOfDay.TotalMinutes); break;
                }
        }
    }

    static DateTime ToDateTime(object v) => v switch
    {
        DateTime d => d,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        DateTimeOffset o => o.DateTime,
        _ => Convert.ToDateTime(v, System.Globalization.CultureInfo.InvariantCulture)
    };

    void Time5(long ticks) { var b = BitConverter.GetBytes(ticks); _w.Write(b, 0, 5); }
    void Date3(DateTime d) { int days = (int)(d.Date - DateTime.MinValue).TotalDays; var b = BitConverter.GetBytes(days); _w.Write(b, 0, 3); }
}

/// <summary>Reads TYPE_INFO and values of RPC parameters.</summary>
class TdsReader
{
    readonly byte[] _b;
    public int P;
    public TdsReader(byte[] b, int p = 0) { _b = b; P = p; }
    public bool More => P < _b.Length;
    public byte Byte() => _b[P++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(P)); P += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(_b.AsSpan(P)); P += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(_b.AsSpan(P)); P += 8; return v; }
    public byte[] Bytes(int n) { var r = _b.AsSpan(P, n).ToArray(); P += n; return r; }
    public string BVarChar() { int n = Byte(); return Encoding.Unicode.GetString(Bytes(n * 2)); }
    public string USVarChar() { int n = UShort(); return Encoding.Unicode.GetString(Bytes(n * 2)); }

    /// <summary>Parameter type as read from the wire; also used to write the value back (output parameters).</summary>
    public class PType { public byte Type; public int Len; public byte Prec, Scale; public byte[] Collation; }

    public PType TypeInfo()
    {
        var t = new PType { Type = Byte() };
        switch (t.Type)
        {
            case 0x1F: break;
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Len = Byte(); break;
            case 0x6A: case 0x6C: t.Len = Byte(); t.Prec = Byte(); t.Scale = Byte(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = Byte(); break;
            case 0xA5: case 0xAD: t.Len = UShort(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = UShort(); t.Collation = Bytes(5); break;
            case 0x23: case 0x63: t.Len = Int(); t.Collation = Bytes(5); break;
            case 0x22: t.Len = Int(); break;
            case 0xF1: { int schemaPresent = Byte(); if (schemaPresent != 0) { BVarChar(); BVarChar(); USVarChar(); } t.Len = 0xFFFF; break; }
            // Types outside this list throw, for example sql_variant, UDT and table-valued
            // parameters. SQL Server accepts these as RPC parameters.
            default: throw new NotSupportedException("Parameter type 0x" + t.Type.ToString("X2") + " is not supported by the stand-in");
        }
        return t;
    }

    byte[] Plp()
    {
        long total = Long();
        if (total == -1) return null;
        var ms = new MemoryStream();
        while (true) { int n = Int(); if (n == 0) break; ms.Write(_b, P, n); P += n; }
        return ms.ToArray();
    }

    static Encoding Ansi => Encoding.Latin1;

    public object Value(PType t)
    {
        switch (t.Type)
        {
            case 0x1F: return null;
            case 0x26:
                {
                    int n = Byte();
                    return n switch { 0 => null, 1 => (object)Byte(), 2 => (short)UShort(), 4 => Int(), _ => Long() };
                }
            case 0x68: { int n = Byte(); return n == 0 ? null : Byte() != 0; }
            case 0x6D:
                {
                    int n = Byte();
                    if (n == 0) return null;
                    if (n == 4) { var v = BitConverter.ToSingle(_b, P); P += 4; return v; }
                    var d = BitConverter.ToDouble(_b, P); P += 8; return d;
                }
            case 0x6E: { int n = Byte(); return n == 0 ? null : Money(n); }
            case 0x6F: { int n = Byte(); return n == 0 ? null : DateTimeLegacy(n); }
            case 0x24: { int n = Byte(); return n == 0 ? null : new Guid(Bytes(16)); }
            case 0x6A: case 0x6C:
                {
                    int n = Byte();
                    if (n == 0) return null;
                    bool pos = Byte() == 1;
                    var mag = new BigInteger(Bytes(n - 1), isUnsigned: true, isBigEndian: false);
                    // The cast of the magnitude to decimal throws OverflowException when it
                    // exceeds System.Decimal's range, whereas SQL Server accepts decimals of up to
                    // 38 digits.
                    var d = (decimal)mag / (decimal)BigInteger.Pow(10, t.Scale);
                    d = decimal.Round(d, t.Scale);
                    return pos ? d : -d;
                }
            case 0x28: { int n = Byte(); return n == 0 ? null : DateTime.MinValue.AddDays(Int3()); }
            case 0x29: { int n = Byte(); return n == 0 ? null : TimeSpan.FromTicks(TimeTicks(n, t.Scale)); }
            case 0x2A:
                {
                    int n = Byte(); if (n == 0) return null;
                    long ticks = TimeTicks(n - 3, t.Scale);
                    return DateTime.MinValue.AddDays(Int3()).AddTicks(ticks);
                }
            case 0x2B:
                {
                    int n = Byte(); if (n == 0) return null;
                    long ticks = TimeTicks(n - 5, t.Scale);
                    var utc = DateTime.MinValue.AddDays(Int3()).AddTicks(ticks);
                    short off = (short)UShort();
                    return new DateTimeOffset(utc.AddMinutes(off), TimeSpan.FromMinutes(off));
                }
            case 0xA5: case 0xAD:
                {
                    if (t.Len == 0xFFFF) return Plp();
                    int n = UShort(); return n == 0xFFFF ? null : Bytes(n);
                }
            case 0xA7: case 0xAF:
                {
                    if (t.Len == 0xFFFF) { var b = Plp(); return b == null ? null : Ansi.GetString(b); }
                    int n = UShort(); return n == 0xFFFF ? null : Ansi.GetString(Bytes(n));
                }
            case 0xE7: case 0xEF: case 0xF1:
                {
                    if (t.Len == 0xFFFF) { var b = Plp(); return b == null ? null : Encoding.Unicode.GetString(b); }
                    int n = UShort(); return n == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(n));
                }
            case 0x23: case 0x63: case 0x22:
                {
                    int n = Int();
                    if (n == -1) return null;
                    var b = Bytes(n);
                    return t.Type == 0x22 ? b : t.Type == 0x63 ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
                }
        }
        throw new NotSupportedException("type 0x" + t.Type.ToString("X2"));
    }

    decimal Money(int n)
    {
        long v = n == 4 ? Int() : ((long)Int() << 32) | (uint)Int();
        return v / 10000m;
    }

    DateTime DateTimeLegacy(int n)
    {
        if (n == 4) { int days = UShort(); int mins = UShort(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
        int d = Int(); int t300 = Int();
        return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)t300 * 10_000_000 / 300);
    }

    int Int3() { int v = _b[P] | (_b[P + 1] << 8) | (_b[P + 2] << 16); P += 3; return v; }

    long TimeTicks(int n, int scale)
    {
        long v = 0;
        for (int i = 0; i < n; i++) v |= (long)_b[P + i] << (8 * i);
        P += n;
        for (int i = scale; i < 7; i++) v *= 10;
        return v;
    }

    /// <summary>The TYPE_INFO as a column kind, so an output parameter is written back in its declared type.</summary>
    public static TdsColumn ColumnFor(PType t, string name)
    {
        var c = new TdsColumn { Name = name };
        switch (t.Type)
        {
            case 0x68: c.Kind = ColKind.Bit; break;
            case 0x26: c.Kind = t.Len == 1 ? ColKind.Int1 : t.Len == 2 ? ColKind.Int2 : t.Len == 4 ? ColKind.Int4 : ColKind.Int8; break;
            case 0x6D: c.Kind = t.Len == 4 ? ColKind.Float4 : ColKind.Float8; break;
            case 0x6A: case 0x6C: c.Kind = ColKind.Decimal; c.Precision = t.Prec; c.Scale = t.Scale; break;
            // A money parameter is written back as decimal(19,4), and image as varbinary(max),
            // whereas SQL Server returns an output parameter in its declared type.
            case 0x6E: c.Kind = ColKind.Decimal; c.Precision = 19; c.Scale = 4; break;
            case 0x24: c.Kind = ColKind.Guid; break;
            case 0x28: c.Kind = ColKind.Date; break;
            case 0x29: c.Kind = ColKind.Time; break;
            case 0x6F: c.Kind = t.Len == 4 ? ColKind.SmallDateTime : ColKind.DateTime; break;
            case 0x2A: c.Kind = ColKind.DateTime2; break;
            case 0x2B: c.Kind = ColKind.DateTimeOffset; break;
            case 0xA5: case 0xAD: case 0x22: c.Kind = ColKind.VarBinary; c.Length = t.Len == 0xFFFF || t.Type == 0x22 ? -1 : t.Len; break;
            case 0xE7: case 0xEF: c.Kind = ColKind.NVarChar; c.Length = t.Len == 0xFFFF ? -1 : t.Len / 2; break;
            // Char, varchar and text parameters, and any other type not listed, come back as
            // NVarChar, whereas SQL Server returns them in their declared non-Unicode type.
            default: c.Kind = ColKind.NVarChar; c.Length = t.Len == 0xFFFF || t.Len > 4000 ? -1 : Math.Max(1, t.Len); break;
        }
        return c;
    }
}
