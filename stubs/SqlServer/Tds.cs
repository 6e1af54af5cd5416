// Stand-in for SQL Server: TDS token writing and RPC parameter reading (layouts in shared tds-notes).
using System.Data.Common;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Turns query results into TDS response bytes and reads RPC parameters back out of request bytes.
/// TdsWriter appends little-endian values to its own buffer. Token writes a body into a fresh
/// writer first, so that its USHORT length can go ahead of it. Result emits one column-metadata
/// token and then one row token per row. TdsReader walks a byte array from a starting offset, and
/// each read moves the shared position forward.
/// </summary>
class TdsWriter
{
    static readonly DateTime BaseDate = new(1900, 1, 1);
    readonly MemoryStream buffer = new();

    public byte[] ToArray() => buffer.ToArray();
    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(byte[] b) => buffer.Write(b);
    public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
    public void Int(int v) => Bytes(BitConverter.GetBytes(v));
    public void Long(long v) => Bytes(BitConverter.GetBytes(v));
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token with a USHORT length before its body.</summary>
    public void Token(byte token, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        Byte(token);
        UShort((int)inner.buffer.Length);
        Bytes(inner.ToArray());
    }

    public void EnvChange(byte type, Action<TdsWriter> values) => Token(0xE3, w => { w.Byte(type); values(w); });

    /// <summary>COLMETADATA and one ROW per row; the column's type follows its values.</summary>
    public void Result(DbDataReader reader, List<object[]> rows)
    {
        var columns = new Column[reader.FieldCount];
        Byte(0x81);
        UShort(columns.Length);
        for (int i = 0; i < columns.Length; i++)
        {
            // Each column's wire type comes from the reader's .NET type and from the rows being
            // sent. Decimals always go out with precision 38 and the largest scale found among the
            // rows. Text uses the PLP nvarchar(max) form only when some value exceeds 4000
            // characters. SQL Server instead describes each column by its declared type.
            columns[i] = new Column(reader.GetFieldType(i), rows.Select(r => r[i]).Where(v => v != DBNull.Value).ToList());
            Int(0);
            UShort(0x0001);
            columns[i].WriteTypeInfo(this);
            BVarChar(reader.GetName(i));
        }
        foreach (var row in rows)
        {
            Byte(0xD1);
            for (int i = 0; i < columns.Length; i++) columns[i].WriteValue(this, row[i]);
        }
    }

    class Column
    {
        readonly Type type;
        readonly int scale;
        readonly bool plp;

        public Column(Type fieldType, List<object> values)
        {
            type = fieldType == typeof(float) ? typeof(double) : fieldType;
            if (type == typeof(decimal)) scale = values.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
            if (IsText) plp = values.Any(v => Text(v).Length > 4000);
        }

        bool IsText => !(type == typeof(short) || type == typeof(int) || type == typeof(long) || type == typeof(decimal)
            || type == typeof(double) || type == typeof(bool) || type == typeof(DateTime));

        static string Text(object v) => v is DateTimeOffset d ? d.ToString("yyyy-MM-dd HH:mm:ss.fffzzz") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);

        public void WriteTypeInfo(TdsWriter w)
        {
            if (type == typeof(short)) { w.Byte(0x26); w.Byte(2); }
            else if (type == typeof(int)) { w.Byte(0x26); w.Byte(4); }
            else if (type == typeof(long)) { w.Byte(0x26); w.Byte(8); }
            else if (type == typeof(decimal)) { w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte((byte)scale); }
            else if (type == typeof(double)) { w.Byte(0x6D); w.Byte(8); }
            else if (type == typeof(bool)) { w.Byte(0x68); w.Byte(1); }
            else if (type == typeof(DateTime)) { w.Byte(0x6F); w.Byte(8); }
            else { w.Byte(0xE7); w.UShort(plp ? 0xFFFF : 8000); w.Bytes([0x09, 0x04, 0xD0, 0x00, 0x34]); }
        }

        public void WriteValue(TdsWriter w, object v)
        {
            if (v == DBNull.Value)
            {
                if (!IsText) w.Byte(0);
                else if (plp) w.Long(-1);
                else w.UShort(0xFFFF);
                return;
            }
            if (type == typeof(short)) { w.Byte(2); w.Bytes(BitConverter.GetBytes((short)v)); }
            else if (type == typeof(int)) { w.Byte(4); w.Int((int)v); }
            else if (type == typeof(long)) { w.Byte(8); w.Long((long)v); }
            else if (type == typeof(decimal))
            {
                var d = (decimal)v;
                int[] bits = decimal.GetBits(d);
                var mantissa = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                mantissa *= BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
                var bytes = new byte[16];
                mantissa.TryWriteBytes(bytes, out _, isUnsigned: true);
                w.Byte(17);
                w.Byte((byte)(d < 0 ? 0 : 1));
                w.Bytes(bytes);
            }
            else if (type == typeof(double)) { w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
            else if (type == typeof(bool)) { w.Byte(1); w.Byte((byte)((bool)v ? 1 : 0)); }
            else if (type == typeof(DateTime))
            {
                var d = (DateTime)v;
                w.Byte(8);
                w.Int((d.Date - BaseDate).Days);
                w.Int((int)Math.Round((d - d.Date).Ticks / (TimeSpan.TicksPerSecond / 300.0)));
            }
            else
            {
                var bytes = Encoding.Unicode.GetBytes(Text(v));
                if (plp)
                {
                    w.Long(bytes.Length);
                    if (bytes.Length > 0) { w.Int(bytes.Length); w.Bytes(bytes); }
                    w.Int(0);
                }
                else { w.UShort(bytes.Length); w.Bytes(bytes); }
            }
        }
    }
}

class TdsReader(byte[] p, int position)
{
    static readonly DateTime BaseDate = new(1900, 1, 1);

    public bool More => position < p.Length;
    public byte Byte() => p[position++];
    public ushort UShort() { position += 2; return BitConverter.ToUInt16(p, position - 2); }
    byte[] Bytes(int n) { position += n; return p[(position - n)..position]; }

    /// <summary>One RPC parameter: B_VARCHAR name, status, TYPE_INFO and value.</summary>
    public (string, object) Parameter()
    {
        string name = Encoding.Unicode.GetString(Bytes(Byte() * 2));
        Byte();
        byte type = Byte();
        switch (type)
        {
            case 0x6C or 0x6A:
                {
                    Byte(); Byte();
                    byte scale = Byte();
                    int length = Byte();
                    if (length == 0) return (name, DBNull.Value);
                    bool positive = Byte() == 1;
                    var magnitude = new BigInteger(Bytes(length - 1), isUnsigned: true);
                    decimal value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
                    return (name, positive ? value : -value);
                }
            case 0x6F:
                {
                    Byte();
                    int length = Byte();
                    if (length == 0) return (name, DBNull.Value);
                    if (length == 4) return (name, BaseDate.AddDays(BitConverter.ToUInt16(Bytes(2))).AddMinutes(BitConverter.ToUInt16(Bytes(2))));
                    int days = BitConverter.ToInt32(Bytes(4));
                    uint ticks = BitConverter.ToUInt32(Bytes(4));
                    return (name, BaseDate.AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0))));
                }
            case 0xE7:
                {
                    bool plp = UShort() == 0xFFFF;
                    Bytes(5);
                    if (!plp)
                    {
                        int length = UShort();
                        return (name, length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(Bytes(length)));
                    }
                    if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue) return (name, DBNull.Value);
                    var text = new MemoryStream();
                    for (int chunk = BitConverter.ToInt32(Bytes(4)); chunk != 0; chunk = BitConverter.ToInt32(Bytes(4)))
                        text.Write(Bytes(chunk));
                    return (name, Encoding.Unicode.GetString(text.ToArray()));
                }
            case 0x26 or 0x68 or 0x6D:
                {
                    Byte();
                    int length = Byte();
                    if (length == 0) return (name, DBNull.Value);
                    byte[] b = Bytes(length);
                    return (name, (type, length) switch
                    {
                        (0x68, _) => b[0] != 0,
                        (0x6D, 4) => BitConverter.ToSingle(b),
                        (0x6D, _) => BitConverter.ToDouble(b),
                        (_, 1) => b[0],
                        (_, 2) => BitConverter.ToInt16(b),
                        (_, 4) => BitConverter.ToInt32(b),
                        _ => (object)BitConverter.ToInt64(b)
                    });
                }
            // Only numeric/decimal, datetime, nvarchar and the nullable int, bit and float
            // parameter types are read here; any other type throws, whereas SQL Server accepts
            // them.
            default:
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }
    }
}
