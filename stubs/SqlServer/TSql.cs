// A stand-in for SQL Server (none can be had here) that hands the work to MariaDB: T-SQL to MariaDB SQL by a
// small set of token rules (not a parser). It splits a batch into statements (';' or not) and IF/ELSE nodes
// that Session evaluates, and rewrites the T-SQL constructs the site uses (see Rw, Func, Plus, Top).
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

enum K { Word, Var, Str, QId, Num, Sym }

readonly record struct Tok(K K, string T)
{
    public bool Is(string w) => (K == K.Word || K == K.Sym) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
}

abstract class Node { }
sealed class Stmt : Node { public List<Tok> T; }
sealed class IfNode : Node { public List<Tok> Cond; public List<Node> Then = new(), Else = new(); }

static class TSql
{
    static readonly Regex TokRx = new(@"\s+|--[^\n]*|/\*.*?(?:\*/|$)|[Nn]?'(?:[^']|'')*'?|\[(?:[^\]]|\]\])*\]?|""(?:[^""]|"""")*""?|`(?:[^`]|``)*`?"
        + @"|@@?[\w$#]*|[\p{L}_#][\w$#]*|0[xX][0-9a-fA-F]*|(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?|<>|!=|<=|>=|\|\||:=|.", RegexOptions.Singleline);

    // Tokens without blanks and comments; N'..' as '..', [x] and "x" as `x`, and (tsql) backslashes doubled, T-SQL having no escapes.
    public static List<Tok> Lex(string s, bool tsql = true)
    {
        var r = new List<Tok>();
        foreach (Match m in TokRx.Matches(s))
        {
            string v = m.Value; char c = v[0];
            if (char.IsWhiteSpace(c) || v.StartsWith("--") || v.StartsWith("/*")) continue;
            if (c is 'N' or 'n' && v.Length > 1 && v[1] == '\'') { v = v[1..]; c = '\''; }
            if (c == '\'')
            {
                if (v.Length == 1 || v[^1] != '\'') v += "'";                    // unterminated
                r.Add(new(K.Str, tsql ? v.Replace("\\", "\\\\") : v));
            }
            else if (c is '[' or '"' or '`')
            {
                char close = c == '[' ? ']' : c;
                string inner = v.Length > 1 && v[^1] == close ? v[1..^1] : v[1..];
                r.Add(new(K.QId, "`" + inner.Replace($"{close}{close}", $"{close}").Replace("`", "``") + "`"));
            }
            else r.Add(new(c == '@' ? K.Var : char.IsLetter(c) || c is '_' or '#' ? K.Word : char.IsDigit(c) || c == '.' && v.Length > 1 ? K.Num : K.Sym, v));
        }
        return r;
    }

    public static string Join(IList<Tok> t)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
        {
            Tok k = t[i], p = i > 0 ? t[i - 1] : default;
            bool tight = i == 0 || k.Is(".") || p.Is(".") || k.Is(",") || k.Is(")") || p.Is("(") || k.Is(";") || (k.Is("(") && p.K is K.Word or K.QId);
            sb.Append(tight ? "" : " ").Append(k.T);
        }
        return sb.ToString();
    }

    // ---------------- splitting a batch into statements and IF nodes ----------------

    static readonly HashSet<string> StartKw = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "DECLARE", "SET", "EXEC", "EXECUTE", "PRINT", "RETURN", "BEGIN",
        "WHILE", "TRUNCATE", "CREATE", "DROP", "ALTER", "MERGE", "COMMIT", "ROLLBACK", "USE", "CALL",
    };

    public static List<Node> Parse(string sql)
    {
        var t = Lex(sql); int i = 0; var r = new List<Node>();
        while (i < t.Count) { if (t[i].Is(";") || t[i].Is("END") || t[i].Is("ELSE")) { i++; continue; } One(t, ref i, r); }
        return r;
    }

    static void One(List<Tok> t, ref int i, List<Node> into)
    {
        while (i < t.Count && t[i].Is(";")) i++;
        if (i >= t.Count) return;
        if (t[i].Is("IF"))
        {
            var n = new IfNode(); int s = ++i, depth = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")")) depth--;
                else if (depth == 0 && i > s && t[i].K == K.Word && StartKw.Contains(t[i].T)) break;
            }
            n.Cond = t.GetRange(s, i - s);
            One(t, ref i, n.Then);
            int j = i; while (j < t.Count && t[j].Is(";")) j++;
            if (j < t.Count && t[j].Is("ELSE")) { i = j + 1; One(t, ref i, n.Else); }
            into.Add(n); return;
        }
        if (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
        {
            i++;
            while (i < t.Count && !t[i].Is("END")) { if (t[i].Is(";")) i++; else One(t, ref i, into); }
            i++; return;
        }
        int st = i, d = 0, cases = 0;
        for (i++; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Is("(")) d++;
            else if (k.Is(")")) d--;
            else if (d == 0)
            {
                if (k.Is(";")) break;
                if (k.Is("CASE")) cases++;
                else if (k.Is("END")) { if (cases > 0) cases--; else break; }
                else if (k.Is("ELSE") && cases == 0) break;
                else if (cases == 0 && k.K == K.Word && StartKw.Contains(k.T) && NewStmt(t, st, i)) break;
            }
        }
        into.Add(new Stmt { T = t.GetRange(st, i - st) });
    }

    static bool Seen(List<Tok> t, int s, int e, string w) { for (int i = s; i < e; i++) if (t[i].Is(w)) return true; return false; }

    // Does keyword t[i] start a new statement (no ';' before it), or is it part of the one begun at s?
    static bool NewStmt(List<Tok> t, int s, int i)
    {
        var p = t[i - 1]; string first = t[s].T.ToUpperInvariant();
        switch (t[i].T.ToUpperInvariant())
        {
            case "SELECT":
                if (p.Is("UNION") || p.Is("ALL") || p.Is("EXCEPT") || p.Is("INTERSECT") || p.Is("AS")) return false;
                if (first == "INSERT" && !Seen(t, s, i, "VALUES") && !Seen(t, s, i, "SELECT")) return false;
                if (first is "WITH" or "CREATE" && !Seen(t, s, i, "SELECT")) return false;
                return true;
            case "SET": return !(first == "UPDATE" && !Seen(t, s, i, "SET"));
            case "UPDATE": return !(p.Is("KEY") || p.Is("FOR") || p.Is("ON"));
            case "DELETE": return !p.Is("ON");
            case "IF": return !(p.Is("TABLE") || p.Is("PROCEDURE") || p.Is("VIEW") || p.Is("FUNCTION") || p.Is("DATABASE") || p.Is("INDEX") || p.Is("TRIGGER"));
            default: return true;
        }
    }

    // ---------------- rewriting one statement ----------------

    public const int CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

    // MariaDB text for one T-SQL statement (null: nothing to run; "RETURN": stop the batch), and its TDS command kind.
    public static (string sql, int cmd) Rewrite(List<Tok> t, Func<string, string> param)
    {
        if (t.Count == 0) return (null, 0);
        t = Params(t, param);
        switch (t[0].T.ToUpperInvariant())
        {
            // Such options are dropped and change nothing, unlike SQL Server, which applies them
            // to the session.
            case "SET" when t.Count > 1 && t[1].K != K.Var: return (null, 0);   // SET NOCOUNT ON, SET ANSI_..., etc.
            // PRINT sends no message and USE switches no database here, unlike SQL Server, where
            // PRINT returns an informational message and USE changes the current database.
            case "PRINT": case "USE": return (null, 0);
            case "RETURN": return ("RETURN", 0);
            case "BEGIN": return ("START TRANSACTION", 0);
            case "COMMIT": return ("COMMIT", 0);
            case "ROLLBACK": return ("ROLLBACK", 0);
            case "DECLARE": return (Declare(t), 0);
        }
        var r = Expr(t);
        string f = r[0].T.ToUpperInvariant();
        int cmd = f == "INSERT" ? CmdInsert : f == "UPDATE" ? CmdUpdate : f == "DELETE" ? CmdDelete : CmdSelect;
        return (Join(r), cmd);
    }

    // An IF condition as a MariaDB query giving 1 or 0.
    public static string Cond(List<Tok> t, Func<string, string> param) =>
        "SELECT CASE WHEN (" + Join(Expr(Params(t, param))) + ") THEN 1 ELSE 0 END";

    // Spells each @name as the caller's parameter (T-SQL names ignore case); other @names stay user variables.
    static List<Tok> Params(List<Tok> t, Func<string, string> param) => param == null ? t
        : t.Select(k => k.K == K.Var && !k.T.StartsWith("@@") && param(k.T) is string p ? new Tok(K.Var, p) : k).ToList();

    static List<Tok> Expr(List<Tok> t) => Top(Plus(Rw(t)));

    static string Declare(List<Tok> t)
    {
        var sets = new List<string>();
        foreach (var part in Args(t, 1, t.Count))
        {
            if (part.Count == 0 || part[0].K != K.Var) continue;
            int eq = part.FindIndex(k => k.Is("="));
            sets.Add(part[0].T + " = " + (eq > 0 ? Join(Expr(part.GetRange(eq + 1, part.Count - eq - 1))) : "NULL"));
        }
        return sets.Count == 0 ? null : "SET " + string.Join(", ", sets);
    }

    static int Match(List<Tok> t, int open)
    {
        for (int i = open, d = 0; i < t.Count; i++)
        {
            if (t[i].Is("(")) d++;
            else if (t[i].Is(")") && --d == 0) return i;
        }
        return t.Count - 1;
    }

    static int MatchBack(List<Tok> t, int close)
    {
        for (int i = close, d = 0; i >= 0; i--)
        {
            if (t[i].Is(")")) d++;
            else if (t[i].Is("(") && --d == 0) return i;
        }
        return 0;
    }

    // Splits t[s..e) at top-level commas.
    static List<List<Tok>> Args(List<Tok> t, int s, int e)
    {
        var r = new List<List<Tok>>(); var cur = new List<Tok>(); int d = 0;
        for (int i = s; i < e; i++)
        {
            if (t[i].Is("(")) d++; else if (t[i].Is(")")) d--;
            if (d == 0 && t[i].Is(",")) { r.Add(cur); cur = new(); } else cur.Add(t[i]);
        }
        if (cur.Count > 0 || r.Count > 0) r.Add(cur);
        return r;
    }

    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    { "NOLOCK", "READUNCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "READCOMMITTED", "SERIALIZABLE", "NOWAIT" };

    static List<Tok> Rw(List<Tok> t)
    {
        var o = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            // Table hints are removed, so MariaDB's own locking and isolation apply instead of,
            // for example, the uncommitted reads that NOLOCK gives in SQL Server.
            if (k.Is("WITH") && i + 2 < t.Count && t[i + 1].Is("(") && t[i + 2].K == K.Word && Hints.Contains(t[i + 2].T))
            { i = Match(t, i + 1); continue; }                            // WITH (NOLOCK) and other table hints
            if (k.K == K.Var && k.T.StartsWith("@@"))
            {
                // @@ERROR always becomes 0 here, unlike SQL Server, where it holds the last
                // statement's error number. @@ROWCOUNT maps to ROW_COUNT(), which MariaDB sets to
                // -1 after a SELECT, where SQL Server counts the rows returned. @@TRANCOUNT maps
                // to @@in_transaction, which is only 0 or 1, not the nesting depth.
                string v = k.T[2..].ToUpperInvariant() switch
                {
                    "IDENTITY" => "LAST_INSERT_ID()", "ROWCOUNT" => "ROW_COUNT()", "SPID" => "CONNECTION_ID()",
                    "TRANCOUNT" => "@@in_transaction", "ERROR" => "0", "SERVERNAME" => "@@hostname", _ => null,
                };
                if (v != null) { o.AddRange(Lex(v, false)); continue; }
            }
            if (k.K == K.Str && o.Count > 0 && o[^1].K == K.Str)          // 'text' 'Alias'  ->  'text' `Alias`
            { o.Add(new(K.QId, "`" + Unq(k.T).Replace("`", "``") + "`")); continue; }
            if (k.K == K.Word && i + 1 < t.Count && t[i + 1].Is("("))
            {
                int e = Match(t, i + 1);
                var rep = Func(k.T.ToUpperInvariant(), Args(t, i + 2, e));
                if (rep != null) { o.AddRange(Lex(rep, false)); i = e; continue; }
            }
            o.Add(k);
        }
        return o;
    }

    static string Unq(string s) => s[1..^1].Replace("''", "'");
    static string Q(string s) => "'" + s.Replace("'", "''") + "'";

    static string Func(string name, List<List<Tok>> a)
    {
        string A(int i) => Join(Expr(a[i]));
        string All(int from = 0) => string.Join(", ", Enumerable.Range(from, a.Count - from).Select(A));
        switch (name)
        {
            // NOW() without an argument has whole-second precision, unlike GETDATE in SQL Server,
            // which keeps fractions of a second; the same holds for UTC_TIMESTAMP() against
            // GETUTCDATE.
            case "GETDATE" or "SYSDATETIME" when a.Count == 0: return "NOW()";
            case "GETUTCDATE" or "SYSUTCDATETIME" when a.Count == 0: return "UTC_TIMESTAMP()";
            // IDENT_CURRENT's table argument is ignored: LAST_INSERT_ID() is this connection's
            // last value for any table, whereas SQL Server gives that table's last identity from
            // any session. After a multi-row insert MariaDB returns the first generated id, while
            // SCOPE_IDENTITY in SQL Server gives the last.
            case "SCOPE_IDENTITY" or "IDENT_CURRENT": return "LAST_INSERT_ID()";
            // UUID() in MariaDB is time-based (version 1), while NEWID in SQL Server gives a
            // random one.
            case "NEWID" when a.Count == 0: return "UUID()";
            case "ISNULL" when a.Count == 2: return $"IFNULL({A(0)}, {A(1)})";
            // CHAR_LENGTH counts trailing spaces, unlike T-SQL LEN, which leaves them out: for
            // 'ab' followed by two spaces, LEN gives 2 there and CHAR_LENGTH gives 4 here.
            case "LEN" when a.Count == 1: return $"CHAR_LENGTH({A(0)})";
            case "IIF" when a.Count == 3: return $"IF({All()})";
            case "CHARINDEX" when a.Count >= 2: return $"LOCATE({All()})";
            case "CONCAT" when a.Count > 0: return $"CONCAT_WS('', {All()})";     // T-SQL CONCAT treats NULL as ''
            case "CONVERT" when a.Count >= 2 && Type(a[0]) is string ty:
                if (a.Count == 3 && ty.StartsWith("CHAR") && a[2].Count == 1 && Styles.TryGetValue(a[2][0].T, out var fmt))
                {
                    string df = $"DATE_FORMAT({A(1)}, {Q(fmt)})";
                    return ty.Length > 4 ? $"LEFT({df}, {ty[5..^1]})" : df;
                }
                return $"CAST({A(1)} AS {ty})";
            case "CAST" when a.Count == 1:
                int asAt = a[0].FindLastIndex(x => x.Is("AS"));
                if (asAt < 0 || Type(a[0][(asAt + 1)..]) is not string ct) return null;
                return $"CAST({Join(Expr(a[0][..asAt]))} AS {ct})";
            case "FORMAT" when a.Count is 2 or 3 && a[1].Count == 1 && a[1][0].K == K.Str:      // N2: number; else a date pattern
                string f = Unq(a[1][0].T);
                return Regex.Match(f, @"^[Nn](\d*)$") is { Success: true } num ? $"FORMAT({A(0)}, {(num.Groups[1].Length > 0 ? num.Groups[1].Value : "2")})"
                    : $"DATE_FORMAT({A(0)}, {Q(DateFmt(f))})";
            default: return null;
        }
    }

    // A T-SQL type (VARCHAR(10), DATE, INT, ...) as a MariaDB CAST type, or null when t is not a type.
    static string Type(List<Tok> t)
    {
        if (t.Count == 0 || t[0].K != K.Word || !(t.Count == 1 || (t.Count >= 4 && t[1].Is("(") && t[^1].Is(")")))) return null;
        string arg = t.Count >= 4 ? string.Concat(t.Skip(2).Take(t.Count - 3).Select(x => x.T)) : null;
        bool len = arg != null && !arg.Equals("MAX", StringComparison.OrdinalIgnoreCase);
        return t[0].T.ToUpperInvariant() switch
        {
            "VARCHAR" or "NVARCHAR" or "CHAR" or "NCHAR" or "TEXT" or "NTEXT" or "SYSNAME" => len ? $"CHAR({arg})" : "CHAR",
            "INT" or "INTEGER" or "BIGINT" or "SMALLINT" or "TINYINT" => "SIGNED",
            "BIT" => "UNSIGNED",
            "DECIMAL" or "NUMERIC" => len ? $"DECIMAL({arg})" : "DECIMAL(18,0)",
            "MONEY" or "SMALLMONEY" => "DECIMAL(19,4)",
            "FLOAT" or "REAL" => "DOUBLE",
            "DATE" => "DATE",
            "TIME" => "TIME",
            "DATETIME" or "SMALLDATETIME" or "DATETIME2" or "DATETIMEOFFSET" => "DATETIME",
            "VARBINARY" or "BINARY" or "IMAGE" => "BINARY",
            "UNIQUEIDENTIFIER" => "CHAR(36)",
            _ => null,
        };
    }

    static readonly Dictionary<string, string> Styles = new()
    {
        ["101"] = "%m/%d/%Y", ["103"] = "%d/%m/%Y", ["104"] = "%d.%m.%Y", ["105"] = "%d-%m-%Y", ["106"] = "%d %b %Y",
        ["108"] = "%H:%i:%s", ["110"] = "%m-%d-%Y", ["111"] = "%Y/%m/%d", ["112"] = "%Y%m%d", ["120"] = "%Y-%m-%d %H:%i:%s",
        ["121"] = "%Y-%m-%d %H:%i:%s.%f", ["126"] = "%Y-%m-%dT%H:%i:%s", ["23"] = "%Y-%m-%d",
    };

    // A .NET date pattern (dd MMM yyyy, dd-MM-yyyy HH:mm, ...) as a DATE_FORMAT pattern.
    static string DateFmt(string f) => Regex.Replace(f, @"'[^']*'?|""[^""]*""?|\\.|d+|M+|y+|H+|h+|m+|s+|t+|f+|F+|%", x => x.Value[0] switch
    {
        '\'' or '"' => x.Value.Trim(x.Value[0]).Replace("%", "%%"),
        '\\' => x.Value[1] == '%' ? "%%" : x.Value[1..],
        'd' => x.Length switch { 1 => "%e", 2 => "%d", 3 => "%a", _ => "%W" },
        'M' => x.Length switch { 1 => "%c", 2 => "%m", 3 => "%b", _ => "%M" },
        'y' => x.Length <= 2 ? "%y" : "%Y",
        'H' => x.Length == 1 ? "%k" : "%H", 'h' => x.Length == 1 ? "%l" : "%h",
        'm' => "%i", 's' => "%s", 't' => "%p", '%' => "%%", _ => "%f",
    });

    // ---------------- '+' between strings -> CONCAT(...) ----------------

    static readonly HashSet<string> Kw = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "SET", "THEN", "ELSE", "WHEN", "AS", "BY", "IN", "EXISTS",
        "IS", "LIKE", "CASE", "RETURN", "VALUES", "JOIN", "HAVING", "DISTINCT", "UNION", "ALL", "INTO", "TOP", "BETWEEN", "LIMIT",
    };
    static readonly HashSet<string> StrFuncs = new(StringComparer.OrdinalIgnoreCase)
    { "CONCAT", "CONCAT_WS", "LTRIM", "RTRIM", "TRIM", "UPPER", "LOWER", "SUBSTRING", "LEFT", "RIGHT", "REPLACE", "DATE_FORMAT", "FORMAT" };

    static bool Name(Tok k) => k.K == K.QId || (k.K == K.Word && !Kw.Contains(k.T));

    static int OpEnd(List<Tok> t, int j)
    {
        if (j >= t.Count) return j;
        var k = t[j];
        if (k.Is("(")) return Match(t, j) + 1;
        if (k.Is("-") || k.Is("+")) return OpEnd(t, j + 1);
        if (k.Is("CASE"))
        {
            for (int i = j, d = 0; i < t.Count; i++) { if (t[i].Is("CASE")) d++; else if (t[i].Is("END") && --d == 0) return i + 1; }
            return t.Count;
        }
        if (k.K is K.Str or K.Num or K.Var) return j + 1;
        if (!Name(k)) return j;
        int q = j + 1;
        while (q + 1 < t.Count && t[q].Is(".") && (Name(t[q + 1]) || t[q + 1].Is("*"))) q += 2;
        if (q < t.Count && t[q].Is("(") && k.K == K.Word) q = Match(t, q) + 1;
        return q;
    }

    static int OpStart(List<Tok> t, int j)
    {
        if (j < 0) return -1;
        var k = t[j];
        if (k.Is(")"))
        {
            int m = MatchBack(t, j);
            if (m > 0 && t[m - 1].K == K.Word && !Kw.Contains(t[m - 1].T)) return OpStart(t, m - 1);
            return m;
        }
        if (k.Is("END"))
        {
            for (int i = j, d = 0; i >= 0; i--) { if (t[i].Is("END")) d++; else if (t[i].Is("CASE") && --d == 0) return i; }
            return -1;
        }
        if (k.K is K.Str or K.Num or K.Var) return j;
        if (!Name(k)) return -1;
        int q = j;
        while (q - 2 >= 0 && t[q - 1].Is(".") && Name(t[q - 2])) q -= 2;
        return q;
    }

    static bool Stringy(List<Tok> t, int s, int e) =>
        (e - s == 1 && t[s].K == K.Str) || (t[s].K == K.Word && e - s > 1 && t[s + 1].Is("(") && StrFuncs.Contains(t[s].T))
        || (t[s].Is("CAST") && Enumerable.Range(s, e - s - 1).Any(x => t[x].Is("AS") && t[x + 1].Is("CHAR")));

    static List<Tok> Plus(List<Tok> t)
    {
        t = new List<Tok>(t);
        for (int i = 1; i < t.Count; i++)
        {
            if (!t[i].Is("+")) continue;
            int ls = OpStart(t, i - 1);
            if (ls < 0) continue;
            var ops = new List<(int s, int e)> { (ls, i) }; int p = i;
            while (p < t.Count && t[p].Is("+")) { int e = OpEnd(t, p + 1); if (e <= p + 1) break; ops.Add((p + 1, e)); p = e; }
            if (ops.Count < 2 || !ops.Any(o => Stringy(t, o.s, o.e))) continue;
            var rep = new List<Tok> { new(K.Word, "CONCAT"), new(K.Sym, "(") };
            for (int k = 0; k < ops.Count; k++) { if (k > 0) rep.Add(new(K.Sym, ",")); rep.AddRange(t.GetRange(ops[k].s, ops[k].e - ops[k].s)); }
            rep.Add(new(K.Sym, ")"));
            t.RemoveRange(ls, p - ls); t.InsertRange(ls, rep); i = ls + 1;
        }
        return t;
    }

    // ---------------- TOP n -> LIMIT n ----------------

    static List<Tok> Top(List<Tok> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("SELECT")) continue;
            int j = i + 1;
            if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
            if (j + 1 >= t.Count || !t[j].Is("TOP")) continue;
            List<Tok> n; int e;
            if (t[j + 1].Is("(")) { int m = Match(t, j + 1); n = t.GetRange(j + 2, m - j - 2); e = m + 1; }
            else { n = [t[j + 1]]; e = j + 2; }
            t.RemoveRange(j, e - j);
            int q = i + 1;
            for (int d = 0; q < t.Count; q++)
            {
                if (t[q].Is("(")) d++;
                else if (t[q].Is(")")) { if (d == 0) break; d--; }
                else if (d == 0 && t[q].Is(";")) break;
            }
            t.InsertRange(q, [new(K.Word, "LIMIT"), .. n]);
        }
        return t;
    }
}
