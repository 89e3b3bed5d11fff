// Part of the SQL Server stand-in (not part of the product): runs statements and procedures on SQLite.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>One result of a statement: a row set, or only a count of rows affected.</summary>
    public class Result
    {
        public List<Column> Columns;
        public List<object[]> Rows = new List<object[]>();
        public int RowsAffected;
    }

    public class Procedure
    {
        public List<(string Name, string Type, bool Output)> Parameters = new List<(string, string, bool)>();
        public List<string> Statements = new List<string>();
    }

    public class Engine
    {
        static readonly Regex ProcRx = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+(\w+)\s+(.*?)\s+AS\s+BEGIN\s+(.*)\s+END\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex AssignRx = new Regex(@"^\s*(?:SELECT|SET)\s+(@\w+)\s*=\s*(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        readonly string connectionString;
        /// <summary>Declared type of each column name in the schema, for result columns that SQLite cannot type.</summary>
        public readonly Dictionary<string, string> ColumnTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        public Engine(string dbFile, string schemaFile)
        {
            connectionString = new SqliteConnectionStringBuilder { DataSource = dbFile, DefaultTimeout = 30 }.ToString();
            bool create = !File.Exists(dbFile);
            using var conn = Open();
            string schema = Regex.Replace(File.ReadAllText(schemaFile), @"^\s*--.*$", "", RegexOptions.Multiline);
            foreach (string batch in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(batch)) continue;
                var proc = ProcRx.Match(batch);
                if (proc.Success)
                {
                    procedures[proc.Groups[1].Value] = ParseProcedure(proc);
                    continue;
                }
                bool table = Regex.IsMatch(batch, @"^\s*CREATE\s+TABLE", RegexOptions.IgnoreCase);
                if (table)
                    foreach (Match col in Regex.Matches(batch, @"^\s*\(?\s*(\w+)\s+(\w+)", RegexOptions.Multiline))
                        ColumnTypes.TryAdd(col.Groups[1].Value, col.Groups[2].Value.ToUpperInvariant());
                if (create)
                {
                    using var cmd = conn.CreateCommand();
                    cmd.CommandText = table ? TSql.TranslateCreateTable(batch) : TSql.Translate(batch);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public SqliteConnection Open()
        {
            var conn = new SqliteConnection(connectionString);
            conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "PRAGMA journal_mode=WAL;";
            cmd.ExecuteNonQuery();
            return conn;
        }

        static Procedure ParseProcedure(Match m)
        {
            var proc = new Procedure();
            foreach (string p in m.Groups[2].Value.Split(','))
            {
                var parts = p.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                proc.Parameters.Add((parts[0], parts[1], parts.Length > 2 && parts[2].ToUpperInvariant().StartsWith("OUT")));
            }
            // The body is split at every semicolon and each part runs as one statement, so SQL
            // Server's IF, WHILE and DECLARE blocks get no handling of their own.
            proc.Statements.AddRange(m.Groups[3].Value.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)));
            return proc;
        }

        public bool IsProcedure(string name) => procedures.ContainsKey(name);

        /// <summary>Runs a procedure; answers the values of its OUTPUT parameters by name.</summary>
        public Dictionary<string, object> RunProcedure(SqliteConnection conn, SqliteTransaction tx, string name, Dictionary<string, object> args)
        {
            Procedure proc = procedures[name];
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in proc.Parameters)
                vars[p.Name] = args.TryGetValue(p.Name, out object v) ? v : null;
            // Without a caller's transaction, the whole body runs in one transaction that is
            // committed at the end, whereas SQL Server in autocommit mode commits each statement
            // as it runs.
            var own = tx == null ? conn.BeginTransaction() : null;
            foreach (string statement in proc.Statements)
            {
                var assign = AssignRx.Match(statement);
                if (assign.Success)
                {
                    var rows = Execute(conn, tx ?? own, "SELECT " + assign.Groups[2].Value, vars)[0].Rows;
                    // An assignment whose query returns no row sets the variable to null, whereas
                    // SQL Server's SELECT @v = ... leaves the variable's value unchanged in that
                    // case.
                    vars[assign.Groups[1].Value] = rows.Count > 0 ? rows[0][0] : null;
                }
                else
                    Execute(conn, tx ?? own, statement, vars);
            }
            own?.Commit();
            return proc.Parameters.Where(p => p.Output).ToDictionary(p => p.Name, p => vars[p.Name], StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Runs T-SQL text; answers its row sets, or one count of rows affected when it has none.</summary>
        public List<Result> Execute(SqliteConnection conn, SqliteTransaction tx, string sql, Dictionary<string, object> parameters)
        {
            using var cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = TSql.Translate(sql);
            foreach (var p in parameters)
                cmd.Parameters.AddWithValue(p.Key.StartsWith("@") ? p.Key : "@" + p.Key, ToSqlite(p.Value));
            var results = new List<Result>();
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var result = new Result();
                    var declared = new string[reader.FieldCount];
                    bool first = true;
                    while (reader.Read())
                    {
                        if (first) { ReadDeclared(reader, declared); first = false; }
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                    if (first) ReadDeclared(reader, declared);
                    result.Columns = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => Column.For(reader.GetName(i), declared[i], ColumnTypes, result.Rows.Select(r => r[i]))).ToList();
                    result.RowsAffected = result.Rows.Count;
                    results.Add(result);
                } while (reader.NextResult());
                if (results.Count == 0)
                    results.Add(new Result { RowsAffected = Math.Max(reader.RecordsAffected, 0) });
            }
            return results;
        }

        static void ReadDeclared(SqliteDataReader reader, string[] declared)
        {
            for (int i = 0; i < declared.Length; i++)
            {
                try { declared[i] = reader.GetDataTypeName(i); }
                catch (InvalidOperationException) { declared[i] = ""; }
            }
        }

        static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case bool b: return b ? 1 : 0;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case Guid g: return g.ToString("D");
                case decimal m: return (double)m;
                default: return value;
            }
        }
    }
}
