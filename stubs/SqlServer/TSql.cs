// Part of the SQL Server stand-in (not part of the product): turns the T-SQL this project sends into SQLite SQL.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSql
    {
        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
        const string NewId = "lower(hex(randomblob(4))||'-'||hex(randomblob(2))||'-4'||substr(hex(randomblob(2)),2)||'-'||substr('89ab',1+abs(random())%4,1)||substr(hex(randomblob(2)),2)||'-'||hex(randomblob(6)))";

        static readonly Regex TokenRx = new Regex(@"N?'(?:[^']|'')*'|\[[^\]]*\]|[A-Za-z_@#][\w@#$]*|\d+(?:\.\d+)?|\s+|--[^\n]*|.", RegexOptions.Singleline);
        static readonly Regex StuffXmlRx = new Regex(@"^\s*\(\s*select\s+('(?:[^']|'')*')\s*\+\s*(.+?)\s+(from\s.*)\s+for\s+xml\s+path\s*\(\s*''\s*\)\s*\)\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        const string Columns = "(SELECT m.name AS TABLE_NAME,p.name AS COLUMN_NAME,p.cid+1 AS ORDINAL_POSITION FROM sqlite_master m,pragma_table_info(m.name) p WHERE m.type='table')";

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b", Columns, RegexOptions.IgnoreCase);
            var tokens = TokenRx.Matches(sql).Select(m => m.Value).ToList();
            var sb = new StringBuilder();
            bool lastWasLiteral = false;
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                if (IsLiteral(t))
                {
                    sb.Append(t[0] == 'N' ? t.Substring(1) : t);
                    lastWasLiteral = true;
                    continue;
                }
                if (string.IsNullOrWhiteSpace(t)) { sb.Append(t); continue; }
                if (t == "+")
                {
                    int next = NextSignificant(tokens, i + 1);
                    // A + becomes || only when a literal stands beside it. Two string columns stay
                    // joined by +, which SQLite adds as numbers while SQL Server concatenates
                    // them.
                    sb.Append(lastWasLiteral || (next < tokens.Count && IsLiteral(tokens[next])) ? "||" : "+");
                    lastWasLiteral = false;
                    continue;
                }
                lastWasLiteral = false;
                // SQL Server ends a number where a keyword starts (">0AND"); SQLite needs a space there.
                if (char.IsLetter(t[0]) && i > 0 && char.IsDigit(tokens[i - 1][0])) sb.Append(' ');
                int open = NextSignificant(tokens, i + 1);
                if (char.IsLetter(t[0]) && open < tokens.Count && tokens[open] == "(")
                {
                    int close = MatchingParen(tokens, open);
                    string call = Function(t.ToUpperInvariant(), SplitArgs(tokens, open + 1, close));
                    if (call != null)
                    {
                        sb.Append(call);
                        i = close;
                        continue;
                    }
                }
                sb.Append(t);
            }
            return sb.ToString();
        }

        /// <summary>A CREATE TABLE in SQL Server's dialect, made fit for SQLite.</summary>
        public static string TranslateCreateTable(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bUNIQUEIDENTIFIER\b", "UNIQUEIDENTIFIER COLLATE NOCASE", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bDEFAULT\s+((?:GETDATE|NEWID)\s*\(\s*\))", m => "DEFAULT (" + Translate(m.Groups[1].Value) + ")", RegexOptions.IgnoreCase);
            return sql;
        }

        static string Function(string name, List<string> args)
        {
            switch (name)
            {
                case "GETDATE": return Now;
                case "NEWID": return NewId;
                case "SCOPE_IDENTITY": return "last_insert_rowid()";
                case "ISNULL": return "IFNULL(" + Join(args) + ")";
                // A third start-position argument of CHARINDEX is dropped here.
                case "CHARINDEX": return "INSTR(" + Translate(args[1]) + "," + Translate(args[0]) + ")";
                case "RIGHT": return "SUBSTR(" + Translate(args[0]) + ",-(" + Translate(args[1]) + "))";
                case "CONVERT":
                    string type = args[0].Trim().ToUpperInvariant();
                    string value = Translate(args[1]);
                    if (type == "BIT") return "(" + value + ")";
                    var text = Regex.Match(type, @"^N?(?:VAR)?CHAR\s*\(\s*(\d+)\s*\)$");
                    if (text.Success && args.Count > 2 && args[2].Trim() == "126")
                        return "SUBSTR(REPLACE(" + value + ",' ','T'),1," + text.Groups[1].Value + ")";
                    // Style codes other than 126 are ignored here, while SQL Server formats the
                    // value by the given style.
                    return "CAST(" + value + " AS " + args[0].Trim() + ")";
                case "STUFF":
                    var xml = StuffXmlRx.Match(args[0]);
                    // Only STUFF over a FOR XML PATH('') subquery is translated, and any other
                    // STUFF reaches SQLite as written.
                    if (!xml.Success) return null;
                    // group_concat joins the values as they are, without the XML escaping of & and
                    // < that FOR XML PATH gives in SQL Server.
                    return "(SELECT group_concat(" + Translate(xml.Groups[2].Value) + "," + xml.Groups[1].Value + ") " + Translate(xml.Groups[3].Value) + ")";
                default:
                    return null;
            }
        }

        static string Join(List<string> args) => string.Join(",", args.Select(Translate));

        static bool IsLiteral(string t) => t.Length > 1 && (t[0] == '\'' || (t[0] == 'N' && t[1] == '\''));

        static int NextSignificant(List<string> tokens, int i)
        {
            while (i < tokens.Count && string.IsNullOrWhiteSpace(tokens[i])) i++;
            return i;
        }

        static int MatchingParen(List<string> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i] == "(") depth++;
                else if (tokens[i] == ")" && --depth == 0) return i;
            }
            throw new InvalidOperationException("Incorrect syntax: unbalanced parentheses.");
        }

        static List<string> SplitArgs(List<string> tokens, int from, int to)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                string t = tokens[i];
                if (t == "(") depth++;
                else if (t == ")") depth--;
                if (t == "," && depth == 0)
                {
                    args.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(t);
            }
            if (current.Length > 0 || args.Count > 0) args.Add(current.ToString());
            return args;
        }
    }
}
