// Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
// This file: the T-SQL lexer, the statement splitter (IF/ELSE/BEGIN..END blocks) and the rewriter into PostgreSQL SQL.
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Turns a T-SQL batch into tokens, splits them into statements and IF/ELSE or BEGIN...END blocks,
/// and rewrites each simple statement into PostgreSQL SQL. Lexer.Lex feeds Splitter.All. For each
/// statement, a Translator folds multi-part names with Names, then Statement collects aliases and
/// calls Emit, which hands function calls to Func. Side results come back in Db, CreateInto,
/// IntoTemp, IntoSource and Post. The alias maps and the ISNULL counter live on the Translator and
/// are never cleared.
/// </summary>
enum K { Word, QId, Str, Num, Var, Op, Bin, Name }

class Tok
{
    public K K;
    public string V;
    public string[] Parts;   // K.Name: the parts of a (multi-part) name, unquoted
    public bool Star;        // K.Name followed by .*
    public bool Bracketed;   // K.Name with a [quoted] part
    public int Line;         // line in the batch (1-based) where the token starts
    public Tok(K k, string v) { K = k; V = v; }
    public bool Is(string w) => K == K.Word && string.Equals(V, w, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string o) => K == K.Op && V == o;
    public override string ToString() => K == K.Name ? string.Join(".", Parts) : V;
}

class Stmt
{
    public List<Tok> T;              // simple statement
    public List<Tok> Cond;           // IF
    public Stmt Then, Else;
    public List<Stmt> Body;          // BEGIN ... END
}

static class Lexer
{
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length, line = 1, counted = 0, start = 0;
        while (i < n)
        {
            if (r.Count > 0 && r[^1].Line == 0) r[^1].Line = LineAt(s, start, ref counted, ref line);
            start = i;
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                while (i < n)
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                    else i++;
                }
                continue;
            }
            // A double-quoted run is always lexed as an identifier here, as SQL Server does with
            // QUOTED_IDENTIFIER ON. With it OFF, SQL Server reads the run as a string, which this
            // stub never does.
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder(); i++;
                while (i < n)
                {
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(K.QId, sb.ToString()));
                continue;
            }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'')
            {
                var sb = new StringBuilder(); i++;
                // An unclosed string just ends at the end of the batch in this stub, while SQL
                // Server raises an unclosed quotation mark error.
                while (i < n)
                {
                    if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(K.Str, sb.ToString()));
                continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                int st = i + 2; i = st;
                while (i < n && Uri.IsHexDigit(s[i])) i++;
                r.Add(new Tok(K.Bin, s.Substring(st, i - st)));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                r.Add(new Tok(K.Num, s.Substring(st, i - st)));
                continue;
            }
            if (c == '@')
            {
                int st = i; i++;
                if (i < n && s[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                r.Add(new Tok(K.Var, s.Substring(st, i - st)));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                int st = i; i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                var w = s.Substring(st, i - st);
                r.Add(new Tok(w[0] == '#' ? K.QId : K.Word, w));
                continue;
            }
            if (i + 1 < n)
            {
                var two = s.Substring(i, 2);
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "::")
                {
                    r.Add(new Tok(K.Op, two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue;
                }
            }
            r.Add(new Tok(K.Op, c.ToString()));
            i++;
        }
        if (r.Count > 0 && r[^1].Line == 0) r[^1].Line = LineAt(s, start, ref counted, ref line);
        return r;
    }

    static int LineAt(string s, int pos, ref int counted, ref int line)
    {
        for (; counted < pos; counted++) if (s[counted] == '\n') line++;
        return line;
    }
}

/// <summary>Splits a token list into statements, with IF/ELSE and BEGIN...END blocks.</summary>
class Splitter
{
    readonly List<Tok> _t;
    int _p;
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","INSERT","UPDATE","DELETE","CREATE","ALTER","DROP","USE","DECLARE","SET","IF","ELSE","BEGIN","END",
        "EXEC","EXECUTE","PRINT","RETURN","TRUNCATE","COMMIT","ROLLBACK","SAVE","WHILE","RAISERROR","THROW","GO","MERGE","GRANT","DENY","REVOKE"
    };

    public Splitter(List<Tok> t) { _t = t; }

    public List<Stmt> All()
    {
        var l = new List<Stmt>();
        while (_p < _t.Count)
        {
            if (_t[_p].IsOp(";")) { _p++; continue; }
            // A stray END or ELSE is skipped silently in this stub, while SQL Server rejects it as
            // a syntax error.
            if (_t[_p].Is("END") || _t[_p].Is("ELSE")) { _p++; continue; } // stray
            l.Add(One());
        }
        return l;
    }

    bool At(string w) => _p < _t.Count && _t[_p].Is(w);

    Stmt One()
    {
        while (_p < _t.Count && _t[_p].IsOp(";")) _p++;
        if (_p >= _t.Count) return new Stmt { T = new List<Tok>() };
        if (At("IF"))
        {
            _p++;
            var st = new Stmt { Cond = Read(true) };
            st.Then = One();
            int save = _p;
            while (_p < _t.Count && _t[_p].IsOp(";")) _p++;
            if (At("ELSE")) { _p++; st.Else = One(); } else _p = save;
            return st;
        }
        if (At("BEGIN") && !(_p + 1 < _t.Count && (_t[_p + 1].Is("TRAN") || _t[_p + 1].Is("TRANSACTION") || _t[_p + 1].Is("DISTRIBUTED"))))
        {
            _p++;
            bool tryBlock = At("TRY");
            if (tryBlock) _p++;
            var st = new Stmt { Body = new List<Stmt>() };
            while (_p < _t.Count && !At("END"))
            {
                if (_t[_p].IsOp(";")) { _p++; continue; }
                if (At("ELSE")) { _p++; continue; }
                st.Body.Add(One());
            }
            _p++; // END
            if (tryBlock && At("TRY")) _p++;
            return st;
        }
        return new Stmt { T = Read(false) };
    }

    List<Tok> Read(bool cond)
    {
        var r = new List<Tok>();
        int depth = 0, cases = 0;
        string first = cond ? "IF" : null;
        bool insertBody = false;
        while (_p < _t.Count)
        {
            var t = _t[_p];
            if (t.IsOp("(")) depth++;
            else if (t.IsOp(")")) depth--;
            else if (t.IsOp(";") && depth == 0) break;
            else if (t.Is("CASE")) cases++;
            else if (t.Is("END") && cases > 0) cases--;
            else if (t.K == K.Word && depth == 0 && (r.Count > 0 || cond) && Starts.Contains(t.V))
            {
                var prev = r.Count > 0 ? r[^1] : null;
                string w = t.V.ToUpperInvariant();
                bool cont = false;
                if (w == "SELECT")
                    cont = prev != null && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS") || prev.Is("FOR"))
                        || (first == "INSERT" && !insertBody) || first == "WITH";
                else if (w == "SET") cont = first == "UPDATE" || first == "ALTER" || (prev != null && (prev.Is("DELETE") || prev.Is("UPDATE")));
                else if (w == "DELETE" || w == "UPDATE") cont = prev != null && (prev.Is("ON") || prev.Is("FOR"));
                else if (w == "DROP" || w == "ALTER") cont = first == "ALTER";
                else if (w == "IF") cont = prev != null && (prev.Is("TABLE") || prev.Is("CONSTRAINT") || prev.Is("COLUMN") || prev.Is("INDEX") || prev.Is("VIEW") || prev.Is("DATABASE") || prev.Is("SCHEMA") || prev.Is("PROCEDURE") || prev.Is("PROC") || prev.Is("FUNCTION") || prev.Is("SEQUENCE") || prev.Is("TYPE"));
                else if (w == "END" || w == "ELSE") cont = cases > 0;
                if (!cont) break;
            }
            if (first == null) first = t.K == K.Word ? t.V.ToUpperInvariant() : "";
            if (first == "INSERT" && depth == 0 && (t.Is("VALUES") || t.Is("SELECT") || t.Is("DEFAULT"))) insertBody = true;
            r.Add(t);
            _p++;
        }
        return r;
    }
}

/// <summary>Rewrites one T-SQL statement or expression into PostgreSQL SQL.</summary>
class Translator
{
    public interface IContext
    {
        string ResolveDatabase(string name);          // PostgreSQL name of a database, or null
        string Literal(string var);                   // a variable or @@ function as SQL
        string ResolveIdent(string name, string qualifier);
        string LoginValue(string what);
        string ScopeIdentity();                       // SQL for the session's last identity value
    }

    readonly IContext _c;
    public string Db;                     // target database when 3-part names name one
    public string CreateInto;             // SELECT ... INTO target
    public bool IntoTemp;
    public string IntoSource;             // FROM table of a SELECT INTO (to carry identity/nullability)
    public List<string> Post = new();     // statements to run after this one (as PostgreSQL SQL)
    public HashSet<int> IsNullAsText = new(); // ISNULLs whose arguments PostgreSQL could not unify: T-SQL converts to the first argument's type
    int _isnullN;

    public Translator(IContext c) { _c = c; }

    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "ADD","ALL","ALTER","AND","ANY","AS","ASC","BETWEEN","BY","CASCADE","CASE","CHECK","COLUMN","CONSTRAINT","CREATE","CROSS",
        "DATABASE","DEFAULT","DELETE","DESC","DISTINCT","DROP","ELSE","END","ESCAPE","EXCEPT","EXISTS","FOREIGN","FROM","FULL",
        "GROUP","HAVING","IN","INDEX","INNER","INSERT","INTERSECT","INTO","IS","JOIN","KEY","LEFT","LIKE","NOT","NULL","ON","OR",
        "ORDER","OUTER","PRIMARY","REFERENCES","RIGHT","SCHEMA","SELECT","SET","SOME","TABLE","THEN","TO","TRUNCATE","UNION","UNIQUE",
        "UPDATE","VALUES","VIEW","WHEN","WHERE","WITH","OVER","PARTITION","ROWS","RANGE","UNBOUNDED","PRECEDING","FOLLOWING","CURRENT",
        "ROW","NO","ACTION","RENAME","IF","TOP","PERCENT","TIES","APPLY","OFFSET","FETCH","NEXT","ONLY","FIRST","COLLATE","IDENTITY",
        "CLUSTERED","NONCLUSTERED","OPTION","TEXTIMAGE_ON","INCLUDE","NOCHECK","NULLS","LAST","SEQUENCE","TEMP","TEMPORARY","LATERAL",
        "WITHIN","FILTER","NATURAL","USING","TRUE","FALSE","CAST","CONVERT","CURRENT_TIMESTAMP","CURRENT_USER","SESSION_USER","SYSTEM_USER","USER",
        "FOR","OUTPUT","OUT","BEGIN","TRAN","TRANSACTION","COMMIT","ROLLBACK","EXEC","EXECUTE","DECLARE","PRINT","RETURN","USE","PROCEDURE",
        "PROC","FUNCTION","TRIGGER","ELSE","WHILE","GO","READONLY","NOLOCK"
    };

    static readonly HashSet<string> NameBefore = new(StringComparer.OrdinalIgnoreCase) { "INTO", "TABLE", "INSERT", "REFERENCES", "ON", "UPDATE", "FROM", "JOIN", "VIEW" };

    /// <summary>Folds multi-part names into K.Name tokens, takes the database out of 3-part names.</summary>
    public List<Tok> Names(List<Tok> t)
    {
        var r = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            bool startsName = x.K == K.QId || (x.K == K.Word && (!Keywords.Contains(x.V) || (i + 1 < t.Count && t[i + 1].IsOp(".")) || (i > 0 && t[i - 1].IsOp("."))));
            if (!startsName) { r.Add(x); continue; }
            var parts = new List<string> { x.V };
            bool star = false, br = x.K == K.QId;
            while (i + 1 < t.Count && t[i + 1].IsOp("."))
            {
                if (i + 2 < t.Count && (t[i + 2].K == K.QId || t[i + 2].K == K.Word)) { parts.Add(t[i + 2].V); br |= t[i + 2].K == K.QId; i += 2; }
                else if (i + 2 < t.Count && t[i + 2].IsOp("*")) { star = true; i += 2; break; }
                else if (i + 2 < t.Count && t[i + 2].IsOp(".")) { parts.Add(""); i += 1; }
                else break;
            }
            if (parts.Count >= 3)
            {
                var db = parts[^3];
                if (!db.Equals("tempdb", StringComparison.OrdinalIgnoreCase))
                {
                    var pg = _c.ResolveDatabase(db);
                    if (pg != null)
                    {
                        // SQL Server runs a statement that names objects in two different
                        // databases. This stub throws error 8 instead.
                        if (Db != null && Db != pg) throw new TdsError(8, "Cross-database statements are not supported by the SQL Server stand-in ('" + Db + "' and '" + pg + "').", 16);
                        Db = pg;
                    }
                }
                parts.RemoveRange(0, parts.Count - 2);
                if (parts[0] == "") parts[0] = "dbo";
            }
            if (parts.Count == 2 && parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase) && Catalog.Legacy.Contains(parts[1])) parts[0] = "sys";
            r.Add(new Tok(K.Name, null) { Parts = parts.ToArray(), Star = star, Bracketed = br });
        }
        return r;
    }

    static int Close(List<Tok> t, int open)
    {
        int d = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")")) { d--; if (d == 0) return i; }
        }
        return t.Count - 1;
    }

    static List<List<Tok>> Args(List<Tok> t, int open, int close)
    {
        var r = new List<List<Tok>> { new List<Tok>() };
        int d = 0;
        for (int i = open + 1; i < close; i++)
        {
            if (t[i].IsOp("(")) d++;
            if (t[i].IsOp(")")) d--;
            if (d == 0 && t[i].IsOp(",")) { r.Add(new List<Tok>()); continue; }
            r[^1].Add(t[i]);
        }
        if (r.Count == 1 && r[0].Count == 0) r.Clear();
        return r;
    }

    readonly Dictionary<string, string> _aliases = new(StringComparer.OrdinalIgnoreCase);      // alias -> spelling
    readonly Dictionary<string, string> _aliasSchema = new(StringComparer.OrdinalIgnoreCase);  // alias -> sys / INFORMATION_SCHEMA

    /// <summary>Table and column aliases of a statement keep their spelling; aliases of catalog views carry their schema,
    /// whose column names have a fixed case.</summary>
    public void Aliases(List<Tok> t)
    {
        for (int i = 1; i < t.Count; i++)
        {
            var x = t[i];
            if (x.K != K.Name || x.Parts.Length != 1) continue;
            var p = t[i - 1];
            int src = p.Is("AS") ? i - 2 : i - 1;
            if (!(p.Is("AS") || p.K == K.Name || p.IsOp(")"))) continue;
            if (i >= 2 && (t[i - 2].Is("TABLE") || t[i - 2].Is("COLUMN") || t[i - 2].Is("ADD"))) continue; // column definitions
            if (p.K == K.Name && i >= 2 && t[i - 2].IsOp("(") && i >= 3 && t[i - 3].K == K.Name) continue;
            _aliases.TryAdd(x.Parts[0], x.Parts[0]);
            if (src >= 0 && t[src].K == K.Name && t[src].Parts.Length >= 2)
            {
                var sch = t[src].Parts[^2];
                if (sch.Equals("sys", StringComparison.OrdinalIgnoreCase) || sch.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                    _aliasSchema[x.Parts[0]] = sch;
            }
        }
    }

    /// <summary>Translates a whole statement (already folded by Names).</summary>
    public string Statement(List<Tok> t)
    {
        Aliases(t);
        // SELECT ... INTO x FROM ... => CREATE TABLE x AS SELECT ...
        if (t.Count > 0 && t[0].Is("SELECT"))
        {
            int d = 0;
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
                else if (d == 0 && t[i].Is("FROM")) break;
                else if (d == 0 && t[i].Is("INTO") && i + 1 < t.Count && t[i + 1].K == K.Name)
                {
                    var n = t[i + 1];
                    IntoTemp = n.Parts[^1].StartsWith("#");
                    CreateInto = QNameNew(n);
                    t = new List<Tok>(t); t.RemoveRange(i, 2);
                    int f = t.FindIndex(x => x.Is("FROM"));
                    if (f >= 0 && f + 1 < t.Count && t[f + 1].K == K.Name && (f + 2 >= t.Count || !t[f + 2].IsOp(","))) IntoSource = QName(t[f + 1]);
                    break;
                }
            }
        }
        t = UnionOrderBy(t);
        var sql = Emit(t, 0, t.Count);
        if (CreateInto != null) sql = "CREATE " + (IntoTemp ? "TEMP " : "") + "TABLE " + CreateInto + " AS " + sql;
        return sql;
    }

    /// <summary>T-SQL lets the ORDER BY of a UNION name the first SELECT's expressions (par.name); PostgreSQL wants
    /// the output column names.</summary>
    static List<Tok> UnionOrderBy(List<Tok> t)
    {
        int d = 0, union = -1, order = -1;
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].Is("UNION") && union < 0) union = i;
            else if (d == 0 && t[i].Is("ORDER") && i + 1 < t.Count && t[i + 1].Is("BY")) order = i;
        }
        if (union < 0 || order < union || !t[0].Is("SELECT")) return t;
        var items = new List<(Tok Expr, string Alias)>();
        int start = 1; d = 0;
        for (int i = 1; i <= union; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            bool end = d == 0 && (t[i].IsOp(",") || t[i].Is("FROM") || i == union);
            if (!end) continue;
            int n = i - start;
            if (n >= 1 && t[start].K == K.Name)
            {
                string alias = n == 1 ? t[start].Parts[^1] : n == 3 && t[start + 1].Is("AS") && t[start + 2].K == K.Name ? t[start + 2].Parts[0]
                    : n == 2 && t[start + 1].K == K.Name ? t[start + 1].Parts[0] : null;
                if (alias != null) items.Add((t[start], alias));
            }
            start = i + 1;
            if (t[i].Is("FROM")) break;
        }
        var r = new List<Tok>(t);
        for (int i = order + 2; i < r.Count; i++)
        {
            if (r[i].K != K.Name || r[i].Parts.Length < 2) continue;
            var m = items.FirstOrDefault(x => x.Expr.Parts.Length == r[i].Parts.Length && x.Expr.Parts.Zip(r[i].Parts).All(p => p.First.Equals(p.Second, StringComparison.OrdinalIgnoreCase)));
            if (m.Alias != null) r[i] = new Tok(K.Name, null) { Parts = new[] { m.Alias }, Bracketed = true };
        }
        return r;
    }

    public string QName(Tok n)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < n.Parts.Length; i++)
        {
            if (i > 0) sb.Append('.');
            string q = i > 0 ? n.Parts[i - 1] : null;
            if (i == 0 && n.Parts.Length <= 2 && _aliases.TryGetValue(n.Parts[0], out var al) && !(n.Parts.Length == 1 && n.Star == false && false)) { sb.Append(Quote(al)); continue; }
            if (q != null && i == 1 && n.Parts.Length == 2 && _aliasSchema.TryGetValue(q, out var sch)) q = sch;
            sb.Append(Quote(_c.ResolveIdent(n.Parts[i], q)));
        }
        if (n.Star) sb.Append(".*");
        return sb.ToString();
    }

    /// <summary>A name being created: the qualifier is resolved, the new name is kept as written.</summary>
    public string QNameNew(Tok n)
    {
        var last = Quote(n.Parts[^1]);
        if (n.Parts.Length == 1) return last;
        return QName(new Tok(K.Name, null) { Parts = n.Parts[..^1] }) + "." + last;
    }

    public static string Quote(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";
    /// <summary>
    /// NUL characters are dropped from string literals here, while SQL Server keeps them as part of
    /// the value.
    /// </summary>
    public static string Str(string s) => "'" + s.Replace("\0", "").Replace("'", "''") + "'";

    /// <summary>Maps a T-SQL type to a PostgreSQL type.</summary>
    public static string TypeSql(string name, List<string> args)
    {
        string a0 = args.Count > 0 ? args[0] : null;
        bool max = a0 != null && a0.Equals("max", StringComparison.OrdinalIgnoreCase);
        switch (name.ToLowerInvariant())
        {
            case "bigint": return "bigint";
            case "int": case "integer": return "integer";
            case "smallint": return "smallint";
            case "tinyint": return "tds.tinyint";
            case "bit": return "boolean";
            case "decimal": case "numeric": case "dec":
                return "numeric(" + (a0 ?? "18") + "," + (args.Count > 1 ? args[1] : "0") + ")";
            case "money": return "tds.tsql_money";
            case "smallmoney": return "tds.smallmoney";
            case "float": return a0 != null && int.Parse(a0) <= 24 ? "real" : "double precision";
            case "real": return "real";
            case "date": return "date";
            // Fractional-second precision is capped at 6 here, while SQL Server allows up to 7
            // (100 ns). So time or datetime2 with no argument becomes time(6) or timestamp(6), not
            // 7 digits.
            case "time": return "time(" + Math.Min(6, int.Parse(a0 ?? "7")) + ")";
            case "datetime2": return "timestamp(" + Math.Min(6, int.Parse(a0 ?? "7")) + ")";
            case "datetime": return "tds.datetime";
            case "smalldatetime": return "tds.smalldatetime";
            case "datetimeoffset": return "timestamptz";
            case "char": case "nchar": case "character": return "char(" + (a0 ?? "1") + ")";
            case "varchar": case "nvarchar":
                return max ? "text" : a0 == null ? "varchar" : "varchar(" + a0 + ")";
            // sql_variant and hierarchyid become plain text in this stub, so none of their SQL
            // Server typing or methods carry over.
            case "text": case "ntext": case "sql_variant": case "hierarchyid": return "text";
            case "sysname": return "varchar(128)";
            case "uniqueidentifier": return "uuid";
            case "binary": case "varbinary": case "image": case "rowversion": case "timestamp": return "bytea";
            case "xml": return "xml";
            default: return null;
        }
    }

    /// <summary>Reads a type at t[i] (word or bracketed, optional (args)); returns the PostgreSQL type and the index after it.</summary>
    public static (string Sql, int Next) ReadType(List<Tok> t, int i)
    {
        if (i >= t.Count) return (null, i);
        var nm = t[i].K == K.Name ? t[i].Parts[^1] : t[i].V;
        var args = new List<string>();
        int j = i + 1;
        if (j < t.Count && t[j].IsOp("("))
        {
            int c = Close(t, j);
            for (int k = j + 1; k < c; k++) if (!t[k].IsOp(",")) args.Add(t[k].K == K.Name ? t[k].Parts[0] : t[k].V);
            j = c + 1;
        }
        // "double precision", "national character varying" are not T-SQL forms used here
        var sql = TypeSql(nm, args);
        return (sql, sql == null ? i : j);
    }

    static readonly Dictionary<string, string> SimpleFuncs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "COALESCE", ["NEWID"] = "gen_random_uuid", ["LEN"] = "sys.len", ["CHARINDEX"] = "sys.charindex",
        ["GETDATE"] = null, ["SYSDATETIME"] = null, ["GETUTCDATE"] = null, ["SYSUTCDATETIME"] = null, ["SYSDATETIMEOFFSET"] = null,
        ["SUSER_SNAME"] = null, ["SUSER_NAME"] = null, ["USER_NAME"] = null, ["ORIGINAL_LOGIN"] = null, ["HOST_NAME"] = null, ["APP_NAME"] = null,
        ["DB_ID"] = "sys.db_id", ["DB_NAME"] = "sys.db_name", ["OBJECT_ID"] = "sys.object_id", ["OBJECT_NAME"] = "sys.object_name",
        ["OBJECT_SCHEMA_NAME"] = "sys.object_schema_name", ["OBJECTPROPERTY"] = "sys.objectproperty", ["COLUMNPROPERTY"] = "sys.columnproperty",
        ["COL_NAME"] = "sys.col_name", ["SCHEMA_NAME"] = "sys.schema_name", ["SCHEMA_ID"] = "sys.schema_id",
        ["QUOTENAME"] = "sys.quotename", ["SERVERPROPERTY"] = "sys.serverproperty",
        ["YEAR"] = "sys.year", ["MONTH"] = "sys.month", ["DAY"] = "sys.day", ["REPLICATE"] = "repeat",
    };

    /// <summary>Emits tokens [a, b) as PostgreSQL SQL.</summary>
    public string Emit(List<Tok> t, int a, int b)
    {
        var sb = new StringBuilder();
        var limits = new Stack<(int depth, string lim)>();
        int depth = 0;
        bool inCreateTable = t.Count > 1 && t[0].Is("CREATE") && t[1].Is("TABLE");
        bool inAlterTable = t.Count > 1 && t[0].Is("ALTER") && t[1].Is("TABLE");
        string tableName = null;
        string currentColumn = null;
        bool expectColumn = false;
        string mode = null; // ALTER TABLE: "ADD" or "DROP"
        void W(string s)
        {
            char last = sb.Length > 0 ? sb[sb.Length - 1] : '(';
            if (last != '(' && last != '.' && s != ")" && s != "," && s != ".") sb.Append(' ');
            sb.Append(s);
        }
        for (int i = a; i < b; i++)
        {
            var x = t[i];
            var nx = i + 1 < b ? t[i + 1] : null;
            switch (x.K)
            {
                case K.Str:
                    {
                        // 'alias' after an expression (c.name 'name') or after AS is a column alias in T-SQL
                        var pv = i > a ? t[i - 1] : null;
                        bool alias = pv != null && (pv.Is("AS") || pv.K == K.Name || pv.IsOp(")") || pv.Is("END"))
                            && (nx == null || nx.IsOp(",") || nx.Is("FROM"));
                        W(alias ? Quote(x.V) : Str(x.V));
                        continue;
                    }
                case K.Num: W(x.V); continue;
                case K.Bin: W("'\\x" + x.V + "'::bytea"); continue;
                case K.Var: W(_c.Literal(x.V)); continue;
                case K.Op:
                    if (x.V == "(")
                    {
                        // table hints, index options: WITH (NOLOCK), WITH (PAD_INDEX = OFF, ...)
                        depth++;
                        if (nx != null && nx.K == K.Name && nx.Parts[0].Equals("NOLOCK", StringComparison.OrdinalIgnoreCase)) { i = Close(t, i); depth--; continue; }
                        W("(");
                        if (inCreateTable && depth == 1) expectColumn = true;
                        continue;
                    }
                    if (x.V == ")")
                    {
                        while (limits.Count > 0 && limits.Peek().depth == depth) W("LIMIT " + limits.Pop().lim);
                        depth--;
                        W(")");
                        continue;
                    }
                    if (x.V == ",")
                    {
                        W(",");
                        if (inCreateTable && depth == 1) expectColumn = true;
                        if (inAlterTable && depth == 0 && mode != null && nx != null && nx.K == K.Name) W(mode == "ADD" ? "ADD COLUMN" : "DROP COLUMN");
                        continue;
                    }
                    W(x.V);
                    continue;
                case K.QId:
                case K.Name:
                    {
                        if (x.K == K.QId) x = new Tok(K.Name, null) { Parts = new[] { x.V } };
                        if (inCreateTable && tableName == null && i > 0 && t[i - 1].Is("TABLE"))
                        {
                            tableName = QNameNew(x);
                            W(tableName);
                            if (x.Parts[^1].StartsWith("#")) { sb.Insert(sb.ToString().IndexOf("TABLE", StringComparison.OrdinalIgnoreCase), "TEMP "); }
                            continue;
                        }
                        if (inAlterTable && tableName == null && i > 0 && t[i - 1].Is("TABLE")) tableName = QName(x);
                        // column definition: name then type
                        if ((expectColumn && inCreateTable && depth == 1) || (inAlterTable && mode == "ADD" && depth == 0 && (t[i - 1].Is("ADD") || t[i - 1].Is("COLUMN") || t[i - 1].IsOp(","))))
                        {
                            expectColumn = false;
                            currentColumn = x.Parts[^1];
                            W(Quote(currentColumn));
                            var (ty, next) = ReadType(t, i + 1);
                            if (ty != null) { W(ty); i = next - 1; }
                            continue;
                        }
                        // function call (one bare word followed by "(")
                        if (x.Parts.Length == 1 && !x.Bracketed && nx != null && nx.IsOp("(") && !(i > 0 && NameBefore.Contains(t[i - 1].K == K.Word ? t[i - 1].V : "")))
                        {
                            i = Func(sb, t, i, W);
                            continue;
                        }
                        // ON [PRIMARY] (filegroup)
                        if (x.Parts.Length == 1 && x.Parts[0].Equals("PRIMARY", StringComparison.OrdinalIgnoreCase) && i > 0 && (t[i - 1].Is("ON") || t[i - 1].Is("TEXTIMAGE_ON")))
                        {
                            var s = sb.ToString(); int k = s.LastIndexOf(t[i - 1].V, StringComparison.OrdinalIgnoreCase);
                            sb.Length = k; continue;
                        }
                        if (x.Parts.Length == 1 && i > 0 && t[i - 1].Is("AS")) { W(Quote(x.Parts[0])); continue; }
                        W(QName(x));
                        continue;
                    }
                case K.Word:
                    break;
            }
            // keywords and bare words
            string u = x.V.ToUpperInvariant();
            if (nx != null && nx.IsOp("(") && !Keywords.Contains(u)) { i = Func(sb, t, i, W); continue; }
            switch (u)
            {
                case "TOP":
                    {
                        string lim; int j = i + 1;
                        if (nx != null && nx.IsOp("(")) { int c = Close(t, j); lim = "(" + Emit(t, j + 1, c) + ")"; j = c + 1; }
                        else { lim = t[j].K == K.Var ? _c.Literal(t[j].V) : t[j].V; j++; }
                        // TOP n PERCENT is read as a plain row count here: TOP 10 PERCENT gives
                        // LIMIT 10. WITH TIES is dropped. SQL Server returns that share of the
                        // rows and adds rows tied on the ORDER BY.
                        if (j < b && t[j].Is("PERCENT")) j++;
                        if (j + 1 < b && t[j].Is("WITH") && t[j + 1].Is("TIES")) j += 2;
                        limits.Push((depth, lim));
                        i = j - 1;
                        continue;
                    }
                case "WITH":
                    // Table hints and index options in WITH (...) are dropped here, as are OPTION
                    // (...) query hints just below, while SQL Server applies them.
                    if (nx != null && nx.IsOp("(")) { i = Close(t, i + 1); continue; }
                    break;
                case "OPTION":
                    if (nx != null && nx.IsOp("(")) { i = Close(t, i + 1); continue; }
                    break;
                case "CLUSTERED": case "NONCLUSTERED": continue;
                // The collation name is skipped, so COLLATE has no effect in this stub, unlike SQL
                // Server, where it changes comparison and sort order.
                case "COLLATE": i++; continue;
                case "TEXTIMAGE_ON": i++; continue;
                case "ON":
                    if (nx != null && nx.Is("PRIMARY") && !(i + 2 < b && t[i + 2].Is("KEY"))) { i++; continue; }
                    break;
                case "ASC": case "DESC":
                    // not allowed inside PRIMARY KEY/UNIQUE column lists
                    if (depth > 0 && (inCreateTable || inAlterTable)) continue;
                    break;
                case "IDENTITY":
                    {
                        string st = "1", inc = "1";
                        if (nx != null && nx.IsOp("("))
                        {
                            int c = Close(t, i + 1);
                            var ar = Args(t, i + 1, c);
                            if (ar.Count == 2) { st = Emit(ar[0], 0, ar[0].Count); inc = Emit(ar[1], 0, ar[1].Count); }
                            i = c;
                        }
                        // PostgreSQL's GENERATED BY DEFAULT accepts explicit values in INSERT. SQL
                        // Server rejects explicit values for an IDENTITY column unless
                        // IDENTITY_INSERT is ON for that table.
                        W("GENERATED BY DEFAULT AS IDENTITY (START WITH " + st + " INCREMENT BY " + inc + ")");
                        continue;
                    }
                case "CONSTRAINT": case "PRIMARY": case "FOREIGN": case "UNIQUE":
                    // T-SQL needs no comma before a table constraint: CREATE TABLE t (c int NULL CONSTRAINT pk PRIMARY KEY (a, b))
                    if (inCreateTable && depth == 1 && (u != "CONSTRAINT" || t[i - 1].K != K.Op))
                    {
                        int j = u == "CONSTRAINT" ? i + 2 : i;
                        if (j < b && (t[j].Is("PRIMARY") || t[j].Is("FOREIGN"))) j++;
                        if (j < b && t[j].Is("KEY")) j++; else if (j < b && t[j].Is("UNIQUE")) j++;
                        if (j < b && (t[j].Is("CLUSTERED") || t[j].Is("NONCLUSTERED"))) j++;
                        char last = sb.Length > 0 ? sb[^1] : '(';
                        bool prevIsConstraint = i >= 2 && t[i - 2].Is("CONSTRAINT");
                        if (j < b && t[j].IsOp("(") && last != ',' && last != '(' && !prevIsConstraint) W(",");
                    }
                    if (u != "CONSTRAINT") break;
                    // CONSTRAINT [DF_x] DEFAULT ... in a column definition: PostgreSQL has unnamed defaults; keep the name aside
                    if (i + 2 < b && t[i + 2].Is("DEFAULT") && currentColumn != null)
                    {
                        var dfName = t[i + 1].K == K.Name ? t[i + 1].Parts[^1] : t[i + 1].V;
                        Post.Add("SELECT tds.set_default_name(" + Str(tableName ?? "") + ", " + Str(currentColumn) + ", " + Str(dfName) + ")");
                        i++;
                        continue;
                    }
                    break;
                case "ADD":
                    if (inAlterTable && depth == 0)
                    {
                        W("ADD");
                        if (nx != null && nx.K == K.Name) { mode = "ADD"; W("COLUMN"); }
                        else mode = null;
                        continue;
                    }
                    break;
                case "DROP":
                    if (inAlterTable && depth == 0) mode = nx != null && nx.Is("COLUMN") ? "DROP" : null;
                    break;
                case "OUTER":
                case "CROSS":
                    if (nx != null && nx.Is("APPLY"))
                    {
                        W(u == "OUTER" ? "LEFT JOIN LATERAL" : "CROSS JOIN LATERAL");
                        int o = i + 2, c = Close(t, o);
                        W("(" + Emit(t, o + 1, c) + ")");
                        int j = c + 1;
                        if (j < b && t[j].Is("AS")) j++;
                        if (j < b && t[j].K == K.Name) { W(QName(t[j])); j++; }
                        if (u == "OUTER") W("ON TRUE");
                        i = j - 1;
                        continue;
                    }
                    break;
                case "CURRENT_TIMESTAMP": W("LOCALTIMESTAMP(3)"); continue;
                case "SYSTEM_USER": case "SESSION_USER": case "USER": case "CURRENT_USER": W("session_user::varchar"); continue;
                case "CAST": case "CONVERT": i = Func(sb, t, i, W); continue;
            }
            W(u);
        }
        while (limits.Count > 0) W("LIMIT " + limits.Pop().lim);
        return sb.ToString();
    }

    /// <summary>Emits a function call starting at t[i] (name, "(" ...); returns the index of its ")".</summary>
    int Func(StringBuilder sb, List<Tok> t, int i, Action<string> W)
    {
        string name = t[i].K == K.Name ? t[i].Parts[0] : t[i].V;
        int c = Close(t, i + 1);
        var args = Args(t, i + 1, c);
        string E(List<Tok> l) => Emit(l, 0, l.Count);
        string u = name.ToUpperInvariant();
        switch (u)
        {
            case "CAST":
            case "TRY_CAST":
                {
                    var l = args[0];
                    int asAt = -1, d = 0;
                    for (int k = 0; k < l.Count; k++) { if (l[k].IsOp("(")) d++; else if (l[k].IsOp(")")) d--; else if (d == 0 && l[k].Is("AS")) asAt = k; }
                    var (ty, _) = ReadType(l, asAt + 1);
                    ty ??= E(l.GetRange(asAt + 1, l.Count - asAt - 1));
                    W("CAST(" + Emit(l, 0, asAt) + " AS " + ty + ")");
                    return c;
                }
            case "CONVERT":
            case "TRY_CONVERT":
                {
                    var (ty, _) = ReadType(args[0], 0);
                    string v = E(args[1]);
                    if (args.Count > 2 && ty != null && (ty.StartsWith("varchar") || ty == "text" || ty.StartsWith("char")))
                    {
                        W("CAST(sys.convert_style(" + v + ", " + E(args[2]) + ") AS " + ty + ")"); return c;
                    }
                    W("CAST(" + v + " AS " + (ty ?? E(args[0])) + ")");
                    return c;
                }
            case "ISNULL" when args.Count == 2:
                {
                    int k = ++_isnullN;
                    if (IsNullAsText.Contains(k)) W("COALESCE /*isnull:" + k + "*/(CAST(" + E(args[0]) + " AS text), CAST(" + E(args[1]) + " AS text))");
                    else W("COALESCE /*isnull:" + k + "*/(" + E(args[0]) + ", " + E(args[1]) + ")");
                    return c;
                }
            case "COUNT": // T-SQL's COUNT is int (COUNT_BIG is bigint)
                W("CAST(count(" + string.Join(", ", args.Select(E)) + ") AS integer)"); return c;
            case "COUNT_BIG": W("count(" + string.Join(", ", args.Select(E)) + ")"); return c;
            case "IIF": W("(CASE WHEN " + E(args[0]) + " THEN " + E(args[1]) + " ELSE " + E(args[2]) + " END)"); return c;
            case "DATEDIFF": case "DATEADD": case "DATEPART": case "DATEDIFF_BIG":
                {
                    var part = args[0][0].K == K.Name ? args[0][0].Parts[0] : args[0][0].V;
                    var rest = string.Join(", ", args.Skip(1).Select(E));
                    W("sys." + (u == "DATEDIFF_BIG" ? "datediff" : u.ToLowerInvariant()) + "(" + Str(part.ToLowerInvariant()) + ", " + rest + ")");
                    return c;
                }
            case "GETDATE": W("LOCALTIMESTAMP(3)"); return c; // datetime: typmod 3 is reported as datetime
            case "SYSDATETIME": W("LOCALTIMESTAMP"); return c;
            case "GETUTCDATE": case "SYSUTCDATETIME": W("(now() AT TIME ZONE 'UTC')"); return c;
            case "SYSDATETIMEOFFSET": W("now()"); return c;
            case "SUSER_SNAME": case "SUSER_NAME": case "USER_NAME": case "ORIGINAL_LOGIN": W("session_user::varchar"); return c;
            case "HOST_NAME": W(Str(_c.LoginValue("host"))); return c;
            case "SCOPE_IDENTITY": W(_c.ScopeIdentity()); return c;
            case "APP_NAME": W(Str(_c.LoginValue("app"))); return c;
        }
        string pg = SimpleFuncs.TryGetValue(name, out var m) && m != null ? m : name.ToLowerInvariant();
        W(pg + "(" + string.Join(", ", args.Select(E)) + ")");
        return c;
    }
}

class TdsError : Exception
{
    public int Number; public byte Class;
    public TdsError(int number, string msg, byte cls = 16) : base(msg) { Number = number; Class = cls; }
}
