// Stand-in for the Jet OLE DB provider. No Jet engine runs on this server (Mono's OleDb has no
// provider), so these are the System.Data.OleDb classes and members that the site calls, handing
// every query to SQLite through Mono.Data.Sqlite. Compiled into the site's assembly, they win over
// System.Data's own (warning CS0436). They translate the Jet forms of the site's SQL and hand back
// Jet's value types: Int32 for integer columns, DateTime for date columns.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// This class is not IDisposable, unlike System.Data's OleDbConnection, so it cannot appear in
    /// a using block.
    /// </summary>
    public class OleDbConnection
    {
        internal SqliteConnection Inner;
        public string ConnectionString { get; set; }

        public void Open()
        {
            // A second Open on an open connection returns quietly here; System.Data's
            // OleDbConnection throws InvalidOperationException in that case.
            if (Inner != null) return;
            Match m = Regex.Match(ConnectionString ?? "", @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (!m.Success || !IO.File.Exists(m.Groups[1].Value.Trim()))
                throw new OleDbException("Could not find file '" + m.Groups[1].Value + "'.");
            Inner = new SqliteConnection("Data Source=" + m.Groups[1].Value.Trim() + ";Version=3;");
            Inner.Open();
            using (SqliteCommand pragma = new SqliteCommand("PRAGMA busy_timeout=5000", Inner)) pragma.ExecuteNonQuery();
        }

        public void Close()
        {
            if (Inner == null) return;
            Inner.Dispose();
            Inner = null;
        }
    }

    public class OleDbException : Exception
    {
        public OleDbException(string message) : base(message) { }
    }

    public class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }

        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
    }

    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public new OleDbParameter Add(OleDbParameter parameter) { base.Add(parameter); return parameter; }
        public OleDbParameter AddWithValue(string name, object value) { return Add(new OleDbParameter(name, value)); }
    }

    public class OleDbCommand
    {
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbCommand() { }
        public OleDbCommand(string commandText, OleDbConnection connection) { CommandText = commandText; Connection = connection; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = ToSqlite()) return cmd.ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            using (SqliteCommand cmd = ToSqlite()) return new OleDbDataReader(cmd.ExecuteReader());
        }

        // Jet SQL to SQLite: positional ? parameters bound in order whatever their names,
        // select top N, Now / Now(), Date(), datediff('d',a,b), len(x).
        internal SqliteCommand ToSqlite()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            StringBuilder sql = new StringBuilder();
            string[] parts = Regex.Split(CommandText, "('(?:[^']|'')*')");
            int next = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1) { sql.Append(parts[i]); continue; }
                string part = parts[i];
                part = Regex.Replace(part, @"\?", m => "@p" + next++);
                part = Regex.Replace(part, @"\bNow\b(\s*\(\s*\))?", "datetime('now','localtime')", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bDate\s*\(\s*\)", "date('now','localtime')", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\blen\s*\(", "length(", RegexOptions.IgnoreCase);
                sql.Append(part);
            }
            string text = Regex.Replace(sql.ToString(), @"datediff\(\s*'d'\s*,\s*([^,]+?)\s*,\s*(.+?\))\s*\)",
                "(julianday(date($2))-julianday(date($1)))", RegexOptions.IgnoreCase);
            Match top = Regex.Match(text, @"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                text = "select " + text.Substring(top.Length) + " limit " + top.Groups[1].Value;

            SqliteCommand cmd = new SqliteCommand(text, Connection.Inner);
            for (int i = 0; i < next && i < Parameters.Count; i++)
                cmd.Parameters.Add(new SqliteParameter("@p" + i, ToDbValue(Parameters[i].Value)));
            return cmd;
        }

        // Dates are stored as ISO text so that they sort; a date typed in zh-CN form is stored so too.
        static object ToDbValue(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            string s = value as string;
            DateTime d;
            if (s != null && Regex.IsMatch(s, @"^\s*\d{4}[/-]\d{1,2}[/-]\d{1,2}( \d{1,2}:\d{1,2}(:\d{1,2})?)?\s*$")
                && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d.ToString(s.Trim().Length > 10 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd");
            return value;
        }
    }

    // Reads every row at once, so that no statement stays open on the file: a page that redirects
    // in the middle of a read never closes its connection, and an open read would lock out writers.
    public class OleDbDataReader
    {
        readonly List<string> names = new List<string>();
        readonly List<object[]> rows = new List<object[]>();
        int current = -1;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            using (reader)
            {
                for (int i = 0; i < reader.FieldCount; i++) names.Add(reader.GetName(i));
                while (reader.Read())
                {
                    object[] row = new object[names.Count];
                    for (int i = 0; i < row.Length; i++) row[i] = ToJet(reader, i);
                    rows.Add(row);
                }
            }
        }

        public int FieldCount { get { return names.Count; } }
        public bool Read() { return ++current < rows.Count; }
        public string GetName(int i) { return names[i]; }
        /// <summary>
        /// Reading a column before the first Read, or after Read returned false, throws
        /// ArgumentOutOfRangeException from the row list here, where System.Data's reader throws
        /// InvalidOperationException.
        /// </summary>
        public object this[int i] { get { return rows[current][i]; } }

        public object this[string name]
        {
            get
            {
                int i = names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new IndexOutOfRangeException(name);
                return rows[current][i];
            }
        }

        static object ToJet(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i)) return DBNull.Value;
            string type = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
            if (type.StartsWith("DATE"))
            {
                string s = reader.GetString(i);
                DateTime d;
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                    return d;
                return s;
            }
            object value = reader.GetValue(i);
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                return (int)(long)value;
            return value;
        }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection connection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, connection);
        }

        public int Fill(DataSet dataSet) { return Fill(dataSet, "Table"); }

        public int Fill(DataSet dataSet, string srcTable)
        {
            OleDbConnection conn = SelectCommand.Connection;
            bool opened = conn.Inner == null;
            if (opened) conn.Open();
            try
            {
                DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
                int rows = 0;
                OleDbDataReader reader = SelectCommand.ExecuteReader();
                for (int i = 0; i < reader.FieldCount; i++)
                    if (!table.Columns.Contains(reader.GetName(i))) table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader[i];
                    table.Rows.Add(row);
                    rows++;
                }
                return rows;
            }
            finally
            {
                if (opened) conn.Close();
            }
        }
    }
}
