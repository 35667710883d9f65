/*
 * Hands the recipient rows of a DataTable to callers as a data reader. REResultSet creates one
 * forward-only reader over the table and passes the row-reading calls on to it, while column
 * counts, names, types and ordinals come straight from the table's columns. REResultSetMetaData
 * reads the same table's columns but numbers them from 1.
 */
using System;
using System.Data;
using BusinessObjects.Publisher.DynamicRecipients;

namespace BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider
{
	/// <summary>
	/// The recipients read from a report engine data provider: a reader over its rows, one column per object.
	/// </summary>
	public class REResultSet : IUREDataReader
	{
		private DataTable table;
		private IDataReader reader;

		public REResultSet(DataTable table)
		{
			this.table = table;
			// The one reader made here is shared by every call, so Read moves the cursor for all
			// of them; it starts before the first row, so Read must be called before any getter or
			// indexer.
			reader = table.CreateDataReader();
		}

		/// <summary>The names of the columns.</summary>
		public REResultSetMetaData GetMetaData()
		{
			return new REResultSetMetaData(table);
		}

		public int Depth { get { return reader.Depth; } }
		public bool IsClosed { get { return reader.IsClosed; } }
		public int RecordsAffected { get { return reader.RecordsAffected; } }
		/// <summary>
		/// Answered from the table's columns, so the count does not depend on whether the reader
		/// has rows or is closed.
		/// </summary>
		public int FieldCount { get { return table.Columns.Count; } }
		public object this[int i] { get { return reader[i]; } }
		public object this[string name] { get { return reader[name]; } }

		/// <summary>
		/// Close and Dispose touch only the reader, so the table and GetMetaData can still be used
		/// afterwards.
		/// </summary>
		public void Close() { reader.Close(); }
		public void Dispose() { reader.Dispose(); }
		/// <summary>
		/// A new reader is made here, so the schema does not depend on the position or state of the
		/// shared reader.
		/// </summary>
		public DataTable GetSchemaTable() { return table.CreateDataReader().GetSchemaTable(); }
		public bool NextResult() { return reader.NextResult(); }
		public bool Read() { return reader.Read(); }

		public bool GetBoolean(int i) { return reader.GetBoolean(i); }
		public byte GetByte(int i) { return reader.GetByte(i); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(i, fieldOffset, buffer, bufferOffset, length); }
		public char GetChar(int i) { return reader.GetChar(i); }
		public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(i, fieldOffset, buffer, bufferOffset, length); }
		public IDataReader GetData(int i) { return reader.GetData(i); }
		public string GetDataTypeName(int i) { return reader.GetDataTypeName(i); }
		public DateTime GetDateTime(int i) { return reader.GetDateTime(i); }
		public decimal GetDecimal(int i) { return reader.GetDecimal(i); }
		public double GetDouble(int i) { return reader.GetDouble(i); }
		public Type GetFieldType(int i) { return table.Columns[i].DataType; }
		public float GetFloat(int i) { return reader.GetFloat(i); }
		public Guid GetGuid(int i) { return reader.GetGuid(i); }
		public short GetInt16(int i) { return reader.GetInt16(i); }
		public int GetInt32(int i) { return reader.GetInt32(i); }
		public long GetInt64(int i) { return reader.GetInt64(i); }
		public string GetName(int i) { return table.Columns[i].ColumnName; }
		/// <summary>
		/// The name lookup yields null when no column has that name, so a missing name gives -1
		/// instead of an exception.
		/// </summary>
		public int GetOrdinal(string name) { return table.Columns[name] == null ? -1 : table.Columns[name].Ordinal; }
		public string GetString(int i) { return reader.GetString(i); }
		public object GetValue(int i) { return reader.GetValue(i); }
		public int GetValues(object[] values) { return reader.GetValues(values); }
		public bool IsDBNull(int i) { return reader.IsDBNull(i); }
	}

	/// <summary>
	/// The columns of the recipients, numbered from 1.
	/// </summary>
	public class REResultSetMetaData
	{
		private DataTable table;

		public REResultSetMetaData(DataTable table)
		{
			this.table = table;
		}

		public int GetColumnCount()
		{
			return table.Columns.Count;
		}

		/// <summary>The name of a column, from 1.</summary>
		public string GetColumnName(int column)
		{
			// Column 1 maps to Columns[0]; 0 or a number above GetColumnCount throws.
			return table.Columns[column - 1].ColumnName;
		}
	}
}
