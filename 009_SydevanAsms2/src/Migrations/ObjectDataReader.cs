/*
 * Presents a list of objects to SqlBulkCopy as a forward-only reader. The columns are fixed once,
 * in the constructor, from the public readable, non-indexed scalar properties of one type. Each
 * Read moves a shared cursor, and every getter reads the matching property of the current item
 * through reflection. A null value is given as DBNull. Reading stops when the cursor passes the
 * last item or Close is called.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Sydevan.Asms2.Migrations
{
    /// <summary>
    /// Reads a list of objects as rows for SqlBulkCopy: one field per public scalar property of
    /// the first item's type (else the list's item type), named as the property.
    /// </summary>
    public class ObjectDataReader : IDataReader
    {
        /// <summary>
        /// Held by reference, so items added before or while reading are counted by Read.
        /// </summary>
        readonly IList items;
        readonly PropertyInfo[] fields;
        /// <summary>
        /// Starts before the first item, so the first Read moves to item 0.
        /// </summary>
        int index = -1;

        public ObjectDataReader(IList items)
        {
            this.items = items;
            // The first item's runtime type decides the columns; an empty List<Foo> falls back to
            // Foo through its IList<Foo> interface, and a non-generic empty list gives no columns.
            var type = items.Count > 0 ? items[0].GetType() : items.GetType().GetInterfaces()
                .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))
                .Select(x => x.GetGenericArguments()[0]).FirstOrDefault();
            fields = type == null ? new PropertyInfo[0] : type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0 && IsScalar(x.PropertyType))
                .ToArray();
        }

        static bool IsScalar(Type t)
        {
            // Unwraps Nullable, so an int? property counts as an int and becomes a column.
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        /// <summary>
        /// With 3 items, Read returns true for index 0, 1 and 2, then false at 3.
        /// </summary>
        public bool Read() => ++index < items.Count;
        public int FieldCount => fields.Length;
        public string GetName(int i) => fields[i].Name;
        /// <summary>
        /// A name with no column gives -1, and this[string] then passes -1 on to GetValue.
        /// </summary>
        public int GetOrdinal(string name) => Array.FindIndex(fields, x => x.Name == name);
        /// <summary>
        /// Reports the underlying type, so an int? column is declared as Int32; nulls still come
        /// through GetValue as DBNull.
        /// </summary>
        public Type GetFieldType(int i) => Nullable.GetUnderlyingType(fields[i].PropertyType) ?? fields[i].PropertyType;
        public string GetDataTypeName(int i) => GetFieldType(i).Name;
        public object GetValue(int i) => fields[i].GetValue(items[index]) ?? DBNull.Value;
        public bool IsDBNull(int i) => GetValue(i) == DBNull.Value;
        public object this[int i] => GetValue(i);
        public object this[string name] => GetValue(GetOrdinal(name));

        public int GetValues(object[] values)
        {
            // Copies only as many values as both the array and the columns allow, and returns that
            // count.
            var n = Math.Min(values.Length, fields.Length);
            for (var i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public bool GetBoolean(int i) => (bool)GetValue(i);
        public byte GetByte(int i) => (byte)GetValue(i);
        public char GetChar(int i) => (char)GetValue(i);
        public DateTime GetDateTime(int i) => (DateTime)GetValue(i);
        public decimal GetDecimal(int i) => (decimal)GetValue(i);
        public double GetDouble(int i) => (double)GetValue(i);
        public float GetFloat(int i) => (float)GetValue(i);
        public Guid GetGuid(int i) => (Guid)GetValue(i);
        public short GetInt16(int i) => (short)GetValue(i);
        public int GetInt32(int i) => (int)GetValue(i);
        public long GetInt64(int i) => (long)GetValue(i);
        public string GetString(int i) => (string)GetValue(i);

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            var data = (byte[])GetValue(i);
            // A null buffer asks only for the total length.
            if (buffer == null)
                return data.Length;
            // Example: 10 bytes, offset 4, length 8 gives min(8, 6) = 6 bytes copied.
            var n = (int)Math.Min(length, data.Length - fieldOffset);
            Array.Copy(data, fieldOffset, buffer, bufferoffset, n);
            return n;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            var data = GetString(i);
            if (buffer == null)
                return data.Length;
            var n = (int)Math.Min(length, data.Length - fieldoffset);
            data.CopyTo((int)fieldoffset, buffer, bufferoffset, n);
            return n;
        }

        public IDataReader GetData(int i) => throw new NotSupportedException();
        public DataTable GetSchemaTable() => null;
        public bool NextResult() => false;
        public int Depth => 0;
        /// <summary>
        /// Once the cursor passes the last item, or Close moves it there, the reader reports
        /// closed.
        /// </summary>
        public bool IsClosed => index >= items.Count;
        public int RecordsAffected => -1;
        public void Close() => index = items.Count;
        public void Dispose() => Close();
    }
}
