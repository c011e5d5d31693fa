// Stand-in for Microsoft SQL Server: an ADO.NET provider that runs the project's T-SQL on SQLite (Mono.Data.Sqlite),
// used because SQL Server can't be had here. The reader hands back SQL Server's CLR types by the declared column type.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInDataReader : DbDataReader
    {
        readonly SqliteCommand _cmd;
        readonly SqliteDataReader _r;
        Type[] _types;

        internal SqlServerStandInDataReader(SqliteCommand cmd, SqliteDataReader r) { _cmd = cmd; _r = r; }

        Type ColumnType(int i)
        {
            if (_types == null) _types = new Type[_r.FieldCount];
            if (_types[i] != null) return _types[i];
            string t = (_r.GetDataTypeName(i) ?? "").ToLowerInvariant();
            Type f;
            // Any column not matched above that SQLite types as Int64 is reported as Int32 here,
            // whereas SqlDataReader reports bigint as Int64.
            if (t.StartsWith("int")) f = typeof(int);
            else if (t.Contains("date")) f = typeof(DateTime);
            else if (t == "uniqueidentifier") f = typeof(Guid);
            else if (t.Contains("char") || t.Contains("text")) f = typeof(string);
            else f = _r.GetFieldType(i) == typeof(long) ? typeof(int) : _r.GetFieldType(i);
            return _types[i] = f;
        }

        public override object GetValue(int i)
        {
            if (_r.IsDBNull(i)) return DBNull.Value;
            Type t = ColumnType(i);
            if (t == typeof(DateTime)) return SqlServerStandInCommand.ParseDate(_r.GetString(i));
            object o = _r.GetValue(i);
            if (t == typeof(Guid)) return o is Guid ? o : o is byte[] ? new Guid((byte[])o) : new Guid(o.ToString());
            if (t == typeof(string)) return Convert.ToString(o, CultureInfo.InvariantCulture);
            // Such a column's value comes back as Int32 when it fits and stays a long only when it
            // is out of Int32 range.
            if (t == typeof(int) && !(o is long && ((long)o < int.MinValue || (long)o > int.MaxValue))) return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            return o;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override DataTable GetSchemaTable()
        {
            DataTable vTable = _r.GetSchemaTable();
            foreach (DataRow vRow in vTable.Rows) vRow["DataType"] = ColumnType(Convert.ToInt32(vRow["ColumnOrdinal"]));
            return vTable;
        }

        public override Type GetFieldType(int i) { return ColumnType(i); }
        public override string GetDataTypeName(int i) { return _r.GetDataTypeName(i); }
        public override string GetName(int i) { return _r.GetName(i); }
        public override int GetOrdinal(string name) { return _r.GetOrdinal(name); }
        public override bool IsDBNull(int i) { return _r.IsDBNull(i); }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return _r.FieldCount; } }
        public override int Depth { get { return _r.Depth; } }
        public override bool HasRows { get { return _r.HasRows; } }
        public override bool IsClosed { get { return _r.IsClosed; } }
        public override int RecordsAffected { get { return _r.RecordsAffected; } }
        public override bool Read() { return _r.Read(); }
        public override bool NextResult() { _types = null; return _r.NextResult(); }
        /// <summary>
        /// Closing the reader also disposes its command, which SqlDataReader.Close does not do.
        /// </summary>
        public override void Close() { _r.Close(); _cmd.Dispose(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
        public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
        public override DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
        public override Guid GetGuid(int i) { return (Guid)GetValue(i); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
        public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
        /// <summary>
        /// Any column type is converted here, and DBNull becomes an empty string, whereas
        /// SqlDataReader.GetString throws on a non-string or null column.
        /// </summary>
        public override string GetString(int i) { return Convert.ToString(GetValue(i)); }
        public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _r.GetBytes(i, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length) { return _r.GetChars(i, dataOffset, buffer, bufferOffset, length); }
    }
}
