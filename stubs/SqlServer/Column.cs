// Part of the SQL Server stand-in (not part of the product): TDS types of result columns and parameters,
// and how their values are written and read.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public class Column
    {
        public const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F, GuidN = 0x24, DecimalN = 0x6A, NumericN = 0x6C,
            NVarChar = 0xE7, VarChar = 0xA7, NChar = 0xEF, Char = 0xAF, VarBinary = 0xA5, Binary = 0xAD,
            Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F, Float8 = 0x3E, DateTime = 0x3D;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly System.DateTime BaseDate = new System.DateTime(1900, 1, 1);

        public string Name = "";
        public byte Type;
        public int Length;          // bytes of fixed and N types; 0xFFFF for (MAX) text and binary
        public byte Precision, Scale;

        bool IsText => Type == NVarChar || Type == VarChar || Type == NChar || Type == Char;
        bool IsBinary => Type == VarBinary || Type == Binary;

        /// <summary>The column type from the declared type, else from the schema by name, else from the values.</summary>
        public static Column For(string name, string declared, Dictionary<string, string> schema, IEnumerable<object> values)
        {
            string type = (declared ?? "").ToUpperInvariant();
            schema.TryGetValue(name, out string known);
            // INTEGER is an IDENTITY column or a computed integer: it keeps an integer type the schema gives its name.
            if (type == "INTEGER")
                type = known == "BIT" || known == "TINYINT" || known == "SMALLINT" ? known
                    : values.Any(v => v is long l && (l < int.MinValue || l > int.MaxValue)) ? "BIGINT" : "INT";
            else if (type == "" || type == "REAL" || type == "TEXT" || type == "BLOB")
                type = known;
            var column = type == null ? FromValues(values) : FromDeclared(type, values);
            column.Name = name;
            return column;
        }

        static Column FromDeclared(string type, IEnumerable<object> values)
        {
            switch (type)
            {
                case "TINYINT": return new Column { Type = IntN, Length = 1 };
                case "SMALLINT": return new Column { Type = IntN, Length = 2 };
                case "INT": return new Column { Type = IntN, Length = 4 };
                case "BIGINT": return new Column { Type = IntN, Length = 8 };
                case "BIT": return new Column { Type = BitN, Length = 1 };
                case "FLOAT": return new Column { Type = FloatN, Length = 8 };
                // DATE, DATETIME2 and SMALLDATETIME all go out here as an 8-byte datetime, unlike
                // SQL Server, which sends date and datetime2 as their own TDS types and
                // smalldatetime in 4 bytes.
                case "DATE": case "DATETIME": case "DATETIME2": case "SMALLDATETIME": return new Column { Type = DateTimeN, Length = 8 };
                case "UNIQUEIDENTIFIER": return new Column { Type = GuidN, Length = 16 };
                // Every DECIMAL, NUMERIC and MONEY column goes out as decimal(38,4) whatever it
                // declares, unlike SQL Server, which sends the declared precision and scale and
                // sends MONEY as its money type.
                case "DECIMAL": case "NUMERIC": case "MONEY": return new Column { Type = DecimalN, Length = 17, Precision = 38, Scale = 4 };
                case "VARBINARY": case "BINARY": case "IMAGE": return new Column { Type = VarBinary, Length = 0xFFFF };
                // Any other type, CHAR, VARCHAR and NCHAR included, goes out as NVARCHAR(MAX)
                // here, while SQL Server keeps the declared text type and length.
                default: return new Column { Type = NVarChar, Length = 0xFFFF };
            }
        }

        static Column FromValues(IEnumerable<object> values)
        {
            var present = values.Where(v => v != null && v != DBNull.Value).ToList();
            if (present.Count > 0 && present.All(v => v is long))
                return FromDeclared(present.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? "INT" : "BIGINT", present);
            if (present.Count > 0 && present.All(v => v is double || v is long)) return FromDeclared("FLOAT", present);
            if (present.Count > 0 && present.All(v => v is byte[])) return FromDeclared("VARBINARY", present);
            return FromDeclared("NVARCHAR", present);
        }

        public void WriteTypeInfo(BinaryWriter w)
        {
            w.Write(Type);
            if (IsText || IsBinary)
            {
                w.Write((ushort)Length);
                // Every text column gets the same collation here, whereas SQL Server sends the
                // collation of each column.
                if (IsText) w.Write(Collation);
                return;
            }
            if (Type == Int1 || Type == Bit || Type == Int2 || Type == Int4 || Type == Int8 || Type == Float8 || Type == DateTime) return;
            w.Write((byte)Length);
            if (Type == DecimalN || Type == NumericN) { w.Write(Precision); w.Write(Scale); }
        }

        public void WriteValue(BinaryWriter w, object value)
        {
            bool isNull = value == null || value == DBNull.Value;
            if (IsText || IsBinary)
            {
                // VARCHAR and CHAR values are written as UTF-8 here, while SQL Server encodes them
                // in the code page of the collation.
                byte[] data = isNull ? null : IsBinary ? (byte[])value
                    : (Type == NVarChar || Type == NChar ? Encoding.Unicode : Encoding.UTF8).GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                if (Length == 0xFFFF)
                {
                    if (data == null) { w.Write(ulong.MaxValue); return; }
                    w.Write((ulong)data.Length);
                    if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                    w.Write(0);
                }
                else if (data == null) w.Write((ushort)0xFFFF);
                else { w.Write((ushort)data.Length); w.Write(data); }
                return;
            }
            if (isNull) { w.Write((byte)0); return; }
            byte[] bytes;
            switch (Type)
            {
                case IntN: case Int1: case Int2: case Int4: case Int8:
                    long l = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    bytes = BitConverter.GetBytes(l).Take(Type == IntN ? Length : FixedLength()).ToArray();
                    break;
                case BitN: case Bit:
                    bytes = new[] { (byte)(value is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0) : Convert.ToInt64(value) != 0 ? 1 : 0) };
                    break;
                case FloatN: case Float8:
                    bytes = BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case DateTimeN: case DateTime:
                    var d = value is System.DateTime dt ? dt : System.DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    int days = (d.Date - BaseDate).Days;
                    long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    bytes = BitConverter.GetBytes(days).Concat(BitConverter.GetBytes((uint)ticks)).ToArray();
                    break;
                case GuidN:
                    bytes = (value is Guid g ? g : value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString())).ToByteArray();
                    break;
                case DecimalN: case NumericN:
                    var unscaled = new BigInteger(Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, Scale)));
                    bytes = new[] { (byte)(unscaled.Sign < 0 ? 0 : 1) }.Concat(BigInteger.Abs(unscaled).ToByteArray().Concat(new byte[16]).Take(16)).ToArray();
                    break;
                default:
                    throw new NotSupportedException("TDS type 0x" + Type.ToString("X2"));
            }
            if (!IsFixed()) w.Write((byte)bytes.Length);
            w.Write(bytes);
        }

        bool IsFixed() => Type == Int1 || Type == Bit || Type == Int2 || Type == Int4 || Type == Int8 || Type == Float8 || Type == DateTime;

        int FixedLength() => Type == Int1 ? 1 : Type == Int2 ? 2 : Type == Int4 ? 4 : 8;

        /// <summary>Reads a TYPE_INFO of an RPC parameter.</summary>
        public static Column ReadTypeInfo(BinaryReader r)
        {
            var c = new Column { Type = r.ReadByte() };
            if (c.IsFixed()) { c.Length = c.Type == Int1 || c.Type == Bit ? 1 : c.Type == Int2 ? 2 : c.Type == Int4 ? 4 : 8; return c; }
            if (c.IsText || c.IsBinary)
            {
                c.Length = r.ReadUInt16();
                if (c.IsText) r.ReadBytes(5);
                return c;
            }
            c.Length = r.ReadByte();
            if (c.Type == DecimalN || c.Type == NumericN) { c.Precision = r.ReadByte(); c.Scale = r.ReadByte(); }
            return c;
        }

        /// <summary>Reads a parameter value of this type.</summary>
        public object ReadValue(BinaryReader r)
        {
            if (IsText || IsBinary)
            {
                byte[] data;
                if (Length == 0xFFFF)
                {
                    ulong total = r.ReadUInt64();
                    if (total == ulong.MaxValue) return null;
                    var ms = new MemoryStream();
                    for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32()) ms.Write(r.ReadBytes(chunk));
                    data = ms.ToArray();
                }
                else
                {
                    ushort len = r.ReadUInt16();
                    if (len == 0xFFFF) return null;
                    data = r.ReadBytes(len);
                }
                if (IsBinary) return data;
                // VARCHAR and CHAR parameter text is decoded as UTF-8 here, not by the code page
                // of the collation it carries, which is skipped unread.
                return (Type == NVarChar || Type == NChar ? Encoding.Unicode : Encoding.UTF8).GetString(data);
            }
            int n = IsFixed() ? Length : r.ReadByte();
            if (n == 0) return null;
            byte[] b = r.ReadBytes(n);
            switch (Type)
            {
                case IntN: case Int1: case Int2: case Int4: case Int8:
                    return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
                case BitN: case Bit: return b[0] != 0;
                case FloatN: case Float8: return n == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
                case DateTimeN: case DateTime:
                    if (n == 4) return BaseDate.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return BaseDate.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                case GuidN: return new Guid(b);
                case DecimalN: case NumericN:
                    var unscaled = new BigInteger(b.Skip(1).Concat(new byte[] { 0 }).ToArray());
                    return (decimal)unscaled / (decimal)Math.Pow(10, Scale) * (b[0] == 1 ? 1 : -1);
                default:
                    throw new NotSupportedException("TDS type 0x" + Type.ToString("X2"));
            }
        }
    }
}
