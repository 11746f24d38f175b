// Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
// This file: one client connection: pre-login/TLS, login, SQL batches, RPC (sp_executesql), transactions,
// and the small T-SQL interpreter (DECLARE/SET/IF/EXEC/PRINT) that hands each statement to PostgreSQL.
using System.Globalization;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

/// <summary>
/// Answers one client's TDS messages by running them on PostgreSQL. After pre-login and login, each
/// message is handled into a fresh token buffer that goes back as one reply, closed with a DONE
/// token when no handler wrote a final one. PostgreSQL connections are opened on demand, one per
/// database, and each joins an open transaction with its own BEGIN on first use. COMMIT or ROLLBACK
/// is then sent to every joined connection.
/// </summary>
class Session : Translator.IContext
{
    class BatchAbort : Exception { }
    class ReturnSignal : Exception { }

    readonly Config _cfg;
    readonly TcpClient _tcp;
    TdsIO _io;
    string _user, _pw, _host = "", _app = "", _loginUser, _loginDb, _db;
    readonly Dictionary<string, NpgsqlConnection> _conns = new();
    readonly HashSet<string> _tranConns = new();
    bool _inTran, _nocount, _rpc;
    long _tranCounter;
    byte[] _tranDesc = Array.Empty<byte>();
    long _rowcount;
    Dictionary<string, (object V, string Type)> _vars = new();
    Dictionary<string, List<string>> _spell = new();
    string _resolveDb;
    TokenWriter _w;
    bool _done;
    int _line = 1; // line in the batch of the statement being run, for error and info messages

    public Session(TcpClient tcp, Config cfg) { _tcp = tcp; _cfg = cfg; }

    public void Run()
    {
        try
        {
            _tcp.NoDelay = true;
            var ns = _tcp.GetStream();
            _io = new TdsIO(ns);
            var m = _io.ReadMessage();
            if (m == null || m.Value.Type != 0x12) return;
            byte enc = PreloginEncryption(m.Value.Data);
            byte reply = enc == 1 || enc == 3 ? (byte)1 : (byte)2;
            _io.WriteMessage(0x04, PreloginResponse(reply));
            if (reply == 1)
            {
                var tls = new PreloginTlsStream(ns);
                var ssl = new SslStream(tls, true);
                ssl.AuthenticateAsServer(_cfg.Certificate, false, SslProtocols.None, false);
                tls.Handshake = false;
                _io.S = ssl;
            }
            m = _io.ReadMessage();
            if (m == null || m.Value.Type != 0x10) return;
            if (!Login(m.Value.Data)) return;
            while (true)
            {
                m = _io.ReadMessage();
                if (m == null) break;
                var (type, status, data) = m.Value;
                _w = new TokenWriter();
                _done = false;
                _line = 1;
                if ((status & 0x18) != 0) Reset((status & 0x10) != 0);
                try
                {
                    switch (type)
                    {
                        case 0x01: SqlBatch(data); break;
                        case 0x03: Rpc(data); break;
                        case 0x0E: TransactionManager(data); break;
                        case 0x06: _w.Done(0xFD, 0x20, 0, 0); _done = true; break;
                        default: Error(new TdsError(0, "Unsupported TDS message type 0x" + type.ToString("X2"), 16)); break;
                    }
                }
                catch (BatchAbort) { }
                if (!_done) _w.Done(0xFD, 0, 0, 0);
                _io.WriteMessage(0x04, _w.Finish());
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("session: " + e); }
        finally
        {
            foreach (var c in _conns.Values) { try { c.Dispose(); } catch { } }
            _tcp.Dispose();
        }
    }

    #region pre-login and login

    static byte PreloginEncryption(byte[] d)
    {
        int p = 0;
        while (p < d.Length && d[p] != 0xFF)
        {
            byte tok = d[p];
            int off = (d[p + 1] << 8) | d[p + 2];
            if (tok == 1 && off < d.Length) return d[off];
            p += 5;
        }
        return 2;
    }

    static byte[] PreloginResponse(byte enc)
    {
        var opts = new List<(byte tok, byte[] data)>
        {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
            (1, new[] { enc }),
            (2, new byte[] { 0 }),
            (4, new byte[] { 0 }),
        };
        var ms = new MemoryStream();
        int off = opts.Count * 5 + 1;
        foreach (var (tok, data) in opts)
        {
            ms.WriteByte(tok); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off);
            ms.WriteByte((byte)(data.Length >> 8)); ms.WriteByte((byte)data.Length);
            off += data.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, data) in opts) ms.Write(data);
        return ms.ToArray();
    }

    bool Login(byte[] d)
    {
        string Str(int ibPos)
        {
            int ib = BitConverter.ToUInt16(d, ibPos), cch = BitConverter.ToUInt16(d, ibPos + 2);
            return Encoding.Unicode.GetString(d, ib, cch * 2);
        }
        int packetSize = BitConverter.ToInt32(d, 8);
        byte flags2 = d[25], flags3 = d[27];
        _host = Str(36);
        string user = Str(40);
        int ibPw = BitConverter.ToUInt16(d, 44), cchPw = BitConverter.ToUInt16(d, 46);
        var pwb = new byte[cchPw * 2];
        for (int i = 0; i < pwb.Length; i++)
        {
            byte b = (byte)(d[ibPw + i] ^ 0xA5);
            pwb[i] = (byte)((b << 4) | (b >> 4));
        }
        string pw = Encoding.Unicode.GetString(pwb);
        _app = Str(48);
        string db = Str(68);
        if (packetSize >= 512 && packetSize <= 32767) _io.PacketSize = packetSize;
        bool integrated = (flags2 & 0x80) != 0;
        _w = new TokenWriter();
        // When the client asks for integrated authentication, no SSPI exchange takes place as it
        // would with SQL Server. The client's user name and password are ignored, and the session
        // logs in to PostgreSQL with the configured default user and password.
        if (integrated) { _user = _cfg.DefaultUser; _pw = _cfg.DefaultPassword; _loginUser = _cfg.DefaultUser; }
        else { _user = user; _pw = pw; _loginUser = user; }
        if (string.IsNullOrEmpty(db)) db = "master";
        string fail = null;
        try
        {
            _db = _loginDb = _cfg.FindDatabase(db);
            if (_db == null)
            {
                _w.Message(true, 4060, 1, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.", _cfg.ServerName, 1);
                fail = "";
            }
            else Conn(_db);
        }
        catch (PostgresException e) when (e.SqlState.StartsWith("28")) { fail = ""; }
        catch (Exception e) { fail = " " + e.Message; }
        if (fail != null)
        {
            _w.Message(true, 18456, 1, 14, "Login failed for user '" + _loginUser + "'." + fail, _cfg.ServerName, 1);
            _w.Done(0xFD, 0x02, 0, 0);
            _io.WriteMessage(0x04, _w.Finish());
            return false;
        }
        _w.EnvChange(1, _db, "master");
        _w.Message(false, 5701, 2, 0, "Changed database context to '" + _db + "'.", _cfg.ServerName, 1);
        _w.EnvChangeBytes(7, TokenWriter.Collation, Array.Empty<byte>());
        _w.EnvChange(2, "us_english", "");
        _w.Message(false, 5703, 1, 0, "Changed language setting to us_english.", _cfg.ServerName, 1);
        _w.LoginAck("Microsoft SQL Server");
        _w.EnvChange(4, _io.PacketSize.ToString(), "4096");
        if ((flags3 & 0x10) != 0) _w.Byte(0xAE); // FEATUREEXTACK: no features
        if ((flags3 & 0x10) != 0) _w.Byte(0xFF);
        _w.Done(0xFD, 0, 0, 0);
        _io.WriteMessage(0x04, _w.Finish());
        return true;
    }

    void Reset(bool skipTran)
    {
        if (!skipTran && _inTran) EndTran(false, false);
        foreach (var c in _conns.Values) c.Dispose();
        _conns.Clear(); _tranConns.Clear();
        _vars = new(); _nocount = false;
        _w.EnvChangeBytes(18, Array.Empty<byte>(), Array.Empty<byte>());
        if (_db != _loginDb) { _w.EnvChange(1, _loginDb, _db); _db = _loginDb; }
    }

    #endregion

    #region PostgreSQL connections

    NpgsqlConnection Conn(string db)
    {
        if (!_conns.TryGetValue(db, out var c))
        {
            c = new NpgsqlConnection(_cfg.ConnectionString(db, _user, _pw));
            c.Open();
            _conns[db] = c;
        }
        if (_inTran && _tranConns.Add(db)) Pg(c, "BEGIN");
        return c;
    }

    static void Pg(NpgsqlConnection c, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, c);
        cmd.ExecuteNonQuery();
    }

    #endregion

    #region requests

    static int SkipAllHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

    void SqlBatch(byte[] d)
    {
        int p = SkipAllHeaders(d);
        string text = Encoding.Unicode.GetString(d, p, d.Length - p);
        _rpc = false;
        RunBatch(text, new());
    }

    void Rpc(byte[] d)
    {
        var r = new TdsReader(d, SkipAllHeaders(d));
        _rpc = true;
        while (r.More)
        {
            int nl = r.UShort();
            string proc;
            if (nl == 0xFFFF) { int id = r.UShort(); proc = id == 10 ? "sp_executesql" : "proc#" + id; }
            else proc = Encoding.Unicode.GetString(r.Bytes(nl * 2));
            r.UShort(); // option flags
            var ps = new List<(string Name, byte Status, TdsReader.PType Type, object Value)>();
            while (r.More)
            {
                int save = r.P;
                byte b = r.Byte();
                if (b == 0x80 || b == 0xFF) break;
                r.P = save;
                string name = r.BVarChar();
                byte st = r.Byte();
                var t = r.TypeInfo();
                ps.Add((name, st, t, r.Value(t)));
            }
            bool more = r.More;
            bool failed = false;
            var vars = new Dictionary<string, (object V, string Type)>();
            try
            {
                string pn = proc.Contains('.') ? proc[(proc.LastIndexOf('.') + 1)..] : proc;
                pn = pn.Trim('[', ']');
                if (!pn.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new TdsError(2812, "Could not find stored procedure '" + proc + "'.");
                var types = ParseParamDecl(ps.Count > 1 ? ps[1].Value as string : null);
                for (int i = 2; i < ps.Count; i++)
                {
                    var key = ps[i].Name.ToLowerInvariant();
                    types.TryGetValue(key, out var ty);
                    vars[key] = (ps[i].Value, ty);
                }
                RunBatch(ps.Count > 0 ? ps[0].Value as string ?? "" : "", vars);
            }
            catch (TdsError e) { Error(e); failed = true; }
            catch (BatchAbort) { failed = true; }
            _w.Byte(0x79); _w.Int(failed ? 1 : 0);
            for (int i = 2; i < ps.Count; i++)
            {
                if ((ps[i].Status & 1) == 0) continue;
                var col = TdsReader.ColumnFor(ps[i].Type, ps[i].Name);
                object v = vars.TryGetValue(ps[i].Name.ToLowerInvariant(), out var vv) ? vv.V : null;
                _w.Byte(0xAC); _w.UShort(i); _w.BVarChar(ps[i].Name); _w.Byte(1); _w.Int(0); _w.UShort(0x0009);
                _w.TypeInfo(col);
                _w.Value(col, Coerce(v, col.Kind));
            }
            _w.Done(0xFE, (more ? 1 : 0) | (failed ? 2 : 0), 0xE0, 0);
            _done = true;
        }
    }

    static object Coerce(object v, ColKind k)
    {
        if (v == null) return null;
        try
        {
            return k switch
            {
                ColKind.Int1 => Convert.ToByte(v), ColKind.Int2 => Convert.ToInt16(v), ColKind.Int4 => Convert.ToInt32(v),
                ColKind.Int8 => Convert.ToInt64(v), ColKind.Bit => Convert.ToBoolean(v), ColKind.Float4 => Convert.ToSingle(v),
                ColKind.Float8 => Convert.ToDouble(v), ColKind.Decimal => Convert.ToDecimal(v),
                ColKind.NVarChar => Convert.ToString(v, CultureInfo.InvariantCulture),
                ColKind.Guid => v is Guid ? v : Guid.Parse(v.ToString()),
                _ => v
            };
        }
        catch { return null; }
    }

    static Dictionary<string, string> ParseParamDecl(string decl)
    {
        var r = new Dictionary<string, string>();
        if (string.IsNullOrWhiteSpace(decl)) return r;
        var t = Lexer.Lex(decl);
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].K != K.Var) continue;
            int j = i + 1;
            if (j < t.Count && t[j].Is("AS")) j++;
            var (ty, _) = Translator.ReadType(t, j);
            r[t[i].V.ToLowerInvariant()] = ty;
        }
        return r;
    }

    void TransactionManager(byte[] d)
    {
        var r = new TdsReader(d, SkipAllHeaders(d));
        int req = r.UShort();
        switch (req)
        {
            // The isolation level carried by the begin request is never read here, so it is not
            // applied to the transaction as SQL Server would apply it.
            case 5: BeginTran(); break;
            case 7: case 8:
                {
                    if (r.More) r.BVarChar();
                    byte flags = r.More ? r.Byte() : (byte)0;
                    if (_inTran) EndTran(req == 7, true);
                    if ((flags & 1) != 0) BeginTran();
                    break;
                }
            default: Error(new TdsError(0, "Distributed transactions are not supported by the SQL Server stand-in.")); break;
        }
        _w.Done(0xFD, 0, 0, 0);
        _done = true;
    }

    void BeginTran()
    {
        // A BEGIN inside an open transaction is ignored here, so nesting is flat. SQL Server would
        // raise @@TRANCOUNT to 2 and need two COMMITs, while here the first COMMIT or ROLLBACK
        // ends the whole transaction.
        if (_inTran) return;
        _inTran = true;
        _tranDesc = BitConverter.GetBytes(++_tranCounter);
        _w.EnvChangeBytes(8, _tranDesc, Array.Empty<byte>());
    }

    void EndTran(bool commit, bool notify)
    {
        Exception err = null;
        foreach (var db in _tranConns)
        {
            try { if (_conns.TryGetValue(db, out var c)) Pg(c, commit ? "COMMIT" : "ROLLBACK"); }
            catch (Exception e) { err ??= e; }
        }
        _tranConns.Clear();
        _inTran = false;
        if (notify) _w.EnvChangeBytes((byte)(commit ? 9 : 10), Array.Empty<byte>(), _tranDesc);
        if (err != null) throw err;
    }

    #endregion

    #region batches and statements

    void RunBatch(string text, Dictionary<string, (object V, string Type)> vars)
    {
        var saveVars = _vars;
        var saveSpell = _spell;
        int saveLine = _line;
        _vars = vars;
        try
        {
            var toks = Lexer.Lex(text);
            _spell = new();
            foreach (var t in toks)
            {
                if (t.K == K.QId || (t.K == K.Word && !Translator.Keywords.Contains(t.V)))
                {
                    var key = t.V.ToLowerInvariant();
                    if (!_spell.TryGetValue(key, out var l)) _spell[key] = l = new List<string>();
                    if (!l.Contains(t.V)) l.Add(t.V);
                }
            }
            foreach (var s in new Splitter(toks).All()) Exec(s);
        }
        catch (ReturnSignal) { }
        finally { _vars = saveVars; _spell = saveSpell; _line = saveLine; }
    }

    void Exec(Stmt s)
    {
        if (s.Cond != null)
        {
            if (s.Cond.Count > 0 && s.Cond[0].Line > 0) _line = s.Cond[0].Line;
            bool b;
            try { b = Convert.ToInt32(Eval(s.Cond, "CASE WHEN ({0}) THEN 1 ELSE 0 END")) == 1; }
            catch (TdsError e) { Error(e); throw new BatchAbort(); }
            if (b) Exec(s.Then); else if (s.Else != null) Exec(s.Else);
            return;
        }
        if (s.Body != null) { foreach (var x in s.Body) Exec(x); return; }
        if (s.T.Count > 0 && s.T[0].Line > 0) _line = s.T[0].Line;
        // Any failed statement aborts the rest of the batch here. With XACT_ABORT OFF, SQL Server
        // ends only the failing statement for many errors, such as a key or constraint violation,
        // and goes on with the next statement.
        try { Simple(s.T); }
        catch (TdsError e) { Error(e); throw new BatchAbort(); }
        catch (PostgresException e) { Error(Map(e)); throw new BatchAbort(); }
        catch (NpgsqlException e) { Error(new TdsError(0, e.Message, 20)); throw new BatchAbort(); }
        catch (Exception e) when (e is not BatchAbort && e is not ReturnSignal && e is not IOException)
        { Error(new TdsError(0, e.Message)); throw new BatchAbort(); }
    }

    void Error(TdsError e)
    {
        _w.Message(true, e.Number == 0 ? 50000 : e.Number, 1, e.Class, e.Message, _cfg.ServerName, _line);
        _w.Done(_rpc ? (byte)0xFF : (byte)0xFD, 0x03, 0, 0);
        _done = true;
    }

    void Info(string msg, int number = 0, byte cls = 0) => _w.Message(false, number, 1, cls, msg, _cfg.ServerName, _line);

    void DoneStmt(int curCmd, long count, bool withCount)
    {
        int st = 0x01 | (withCount && !_nocount ? 0x10 : 0);
        _w.Done(_rpc ? (byte)0xFF : (byte)0xFD, st, curCmd, withCount ? count : 0);
        _done = true;
    }

    static string Upper(Tok t) => t.K == K.Word ? t.V.ToUpperInvariant() : "";

    void Simple(List<Tok> t)
    {
        if (t.Count == 0) return;
        string f = Upper(t[0]);
        string s1 = t.Count > 1 ? Upper(t[1]) : "";
        switch (f)
        {
            case "GO": return;
            case "RETURN": throw new ReturnSignal();
            case "USE": Use(t[1].V); return;
            case "DECLARE": Declare(t); return;
            case "SET":
                if (t.Count > 1 && t[1].K == K.Var)
                {
                    var name = t[1].V.ToLowerInvariant();
                    if (!_vars.TryGetValue(name, out var cur)) throw new TdsError(137, "Must declare the scalar variable \"" + t[1].V + "\".");
                    int eq = 2;
                    if (!t[eq].IsOp("=")) throw new TdsError(102, "Incorrect syntax near '" + t[eq].V + "'.");
                    _vars[name] = (Eval(t.GetRange(3, t.Count - 3), cur.Type == null ? null : "CAST(({0}) AS " + cur.Type + ")"), cur.Type);
                    return;
                }
                if (s1 == "NOCOUNT") _nocount = t.Count > 2 && t[2].Is("ON");
                return; // session options (IDENTITY_INSERT, XACT_ABORT, ANSI_*, ...) have no PostgreSQL counterpart needed here
            case "BEGIN": BeginTran(); DoneStmt(0, 0, false); return;
            // COMMIT or ROLLBACK with no open transaction is a silent no-op here, whereas SQL
            // Server reports errors 3902 and 3903.
            case "COMMIT": if (_inTran) EndTran(true, true); DoneStmt(0, 0, false); return;
            // A savepoint name after ROLLBACK is ignored, so the whole transaction is rolled back.
            // SQL Server would undo work only back to that savepoint and keep the transaction
            // open.
            case "ROLLBACK": if (_inTran) EndTran(false, true); DoneStmt(0, 0, false); return;
            // SAVE TRANSACTION sets no savepoint here and writes no DONE token for the statement.
            case "SAVE": return;
            case "PRINT": Info(Convert.ToString(Eval(t.GetRange(1, t.Count - 1), null), CultureInfo.InvariantCulture) ?? ""); DoneStmt(0, 0, false); return;
            case "RAISERROR": Raiserror(t); return;
            case "THROW":
                {
                    var a = SplitArgs(t, 1, t.Count);
                    // The state argument is never evaluated, and the error always goes out with
                    // state 1, where SQL Server sends the given state to the client.
                    throw new TdsError(Convert.ToInt32(Eval(a[0], null)), Convert.ToString(Eval(a[1], null)), 16);
                }
            case "EXEC": case "EXECUTE": ExecProc(t); return;
            case "CREATE":
                if (s1 == "DATABASE") { CreateDatabase(t); return; }
                break;
            case "DROP":
                if (s1 == "DATABASE") { DropDatabase(t); return; }
                break;
            case "ALTER":
                // ALTER DATABASE is accepted and ignored, with no DONE token, where SQL Server
                // would apply the change.
                if (s1 == "DATABASE") return;
                if (s1 == "TABLE" && AlterTable(t)) return;
                break;
            case "SELECT":
                if (t.Count > 2 && t[1].K == K.Var && t[2].IsOp("=")) { SelectAssign(t); return; }
                break;
            case "IF": case "ELSE": case "END": case "WHILE": case "MERGE":
                throw new TdsError(102, "Incorrect syntax near '" + t[0].V + "' (not supported by the SQL Server stand-in).");
        }
        RunTranslated(t, f);
    }

    Translator NewTr(out List<Tok> named, List<Tok> t)
    {
        var tr = new Translator(this);
        named = tr.Names(t);
        _resolveDb = tr.Db ?? _db;
        return tr;
    }

    void RunTranslated(List<Tok> t, string f)
    {
        var asText = new HashSet<int>();
        for (int attempt = 0; ; attempt++)
        {
            var tr = NewTr(out var named, t);
            tr.IsNullAsText = asText;
            string sql = tr.Statement(named);
            try { RunTranslated(t, f, false, sql, tr); return; }
            catch (PostgresException e) when (attempt < 20 && e.SqlState == "42804" && e.MessageText.StartsWith("COALESCE types") && e.Position > 0)
            {
                int at = sql.LastIndexOf("/*isnull:", Math.Min(sql.Length - 1, e.Position + 8), StringComparison.Ordinal);
                if (at < 0) throw;
                int k = int.Parse(sql.Substring(at + 9, sql.IndexOf('*', at + 9) - at - 9));
                if (!asText.Add(k)) throw;
            }
        }
    }

    void RunTranslated(List<Tok> t, string f, bool _, string sql, Translator tr)
    {
        string db = tr.Db ?? _db;
        int cur = f switch { "SELECT" => tr.CreateInto != null ? 0xC3 : 0xC1, "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 };
        bool dml = f is "INSERT" or "UPDATE" or "DELETE" or "MERGE" || tr.CreateInto != null;
        RunPg(db, sql, cur, dml);
        if (f == "INSERT") _lastInsertDb = db;
        var c = Conn(db);
        foreach (var p in tr.Post) Quiet(c, p);
        if (tr.CreateInto != null && tr.IntoSource != null && !tr.IntoTemp)
            Quiet(c, "SELECT tds.select_into_fixup(" + Translator.Str(tr.IntoSource) + ", " + Translator.Str(tr.CreateInto) + ")");
        if (f is "CREATE" or "ALTER" or "DROP" || tr.CreateInto != null) Config.CatalogVersion++;
    }

    void Quiet(NpgsqlConnection c, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, c) { CommandTimeout = 0 };
        Guarded(c, () => cmd.ExecuteNonQuery());
    }

    /// <summary>Runs one PostgreSQL statement inside a savepoint when a transaction is open, so a failed statement
    /// leaves the transaction usable, as SQL Server does.</summary>
    T Guarded<T>(NpgsqlConnection c, Func<T> f)
    {
        if (!_inTran) return f();
        Pg(c, "SAVEPOINT tds_stmt");
        try { var r = f(); Pg(c, "RELEASE SAVEPOINT tds_stmt"); return r; }
        catch (PostgresException) { Pg(c, "ROLLBACK TO SAVEPOINT tds_stmt"); throw; }
    }

    void RunPg(string db, string sql, int curCmd, bool dml)
    {
        var c = Conn(db);
        Guarded(c, () =>
        {
            using var cmd = new NpgsqlCommand(sql, c) { CommandTimeout = 0 };
            using var r = cmd.ExecuteReader();
            do
            {
                if (r.FieldCount > 0)
                {
                    long n = WriteResult(r, db);
                    _rowcount = n;
                    DoneStmt(0xC1, n, true);
                }
                else
                {
                    _rowcount = r.RecordsAffected >= 0 ? r.RecordsAffected : (long)r.Rows;
                    DoneStmt(curCmd, _rowcount, dml);
                }
            } while (r.NextResult());
            return 0;
        });
    }

    long WriteResult(NpgsqlDataReader r, string db)
    {
        var schema = r.GetColumnSchema();
        var doms = _cfg.DomainColumns(db);
        var cols = new List<TdsColumn>();
        for (int i = 0; i < r.FieldCount; i++)
        {
            var sc = schema[i];
            var ft = r.GetFieldType(i);
            string dn = (sc.DataTypeName ?? "").ToLowerInvariant();
            var col = new TdsColumn { Name = r.GetName(i) == "?column?" ? "" : r.GetName(i) };
            // tinyint, datetime and smalldatetime are domains, reported as their base types: a table or view column is looked up
            // by its declared type; an expression of typmod 3 (CAST(x AS datetime)) is taken for datetime.
            bool fromTable = sc.TableOID is uint to && to != 0 && sc.ColumnAttributeNumber is short;
            string dom = fromTable && doms != null && doms.TryGetValue(((uint)sc.TableOID, (short)sc.ColumnAttributeNumber), out var dn0) ? dn0 : null;
            if (ft == typeof(bool)) col.Kind = ColKind.Bit;
            else if (ft == typeof(short)) col.Kind = dom == "tinyint" ? ColKind.Int1 : ColKind.Int2;
            else if (ft == typeof(int)) col.Kind = ColKind.Int4;
            else if (ft == typeof(long) || ft == typeof(uint)) col.Kind = ColKind.Int8;
            else if (ft == typeof(float)) col.Kind = ColKind.Float4;
            else if (ft == typeof(double)) col.Kind = ColKind.Float8;
            else if (ft == typeof(decimal))
            {
                col.Kind = ColKind.Decimal;
                if (sc.NumericPrecision > 0) { col.Precision = (byte)Math.Min(38, sc.NumericPrecision.Value); col.Scale = (byte)(sc.NumericScale ?? 0); }
                else col.Scale = 255; // decided from the data below
            }
            else if (ft == typeof(byte[])) col.Kind = ColKind.VarBinary;
            else if (ft == typeof(Guid)) col.Kind = ColKind.Guid;
            else if (ft == typeof(DateTime) || ft == typeof(DateOnly) || ft == typeof(DateTimeOffset))
                col.Kind = dn.StartsWith("date") ? ColKind.Date : dn.Contains("with time zone") ? ColKind.DateTimeOffset
                    : dom == "smalldatetime" ? ColKind.SmallDateTime : dom == "datetime" || (!fromTable && sc.NumericPrecision == 3) ? ColKind.DateTime : ColKind.DateTime2;
            else if ((ft == typeof(TimeSpan) || ft == typeof(TimeOnly)) && dn.StartsWith("time")) col.Kind = ColKind.Time;
            else
            {
                col.Kind = ColKind.NVarChar;
                col.Length = ft == typeof(string) && sc.ColumnSize > 0 && sc.ColumnSize <= 4000 && !dn.StartsWith("text") ? sc.ColumnSize.Value : -1;
            }
            cols.Add(col);
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                if (r.IsDBNull(i)) continue;
                object v;
                try { v = r.GetValue(i); }
                catch (Exception) { v = r.GetFieldValue<string>(i); }
                if (cols[i].Kind == ColKind.NVarChar && v is not string) v = v is IFormattable fm ? fm.ToString(null, CultureInfo.InvariantCulture) : v?.ToString();
                row[i] = v;
            }
            rows.Add(row);
        }
        for (int i = 0; i < cols.Count; i++)
        {
            if (cols[i].Kind != ColKind.Decimal || cols[i].Scale != 255) continue;
            int sc = 0, ip = 1;
            foreach (var row in rows)
                if (row[i] is decimal d)
                {
                    int s = (decimal.GetBits(d)[3] >> 16) & 0xFF;
                    sc = Math.Max(sc, s);
                    ip = Math.Max(ip, Math.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture).Length);
                }
            cols[i].Scale = (byte)Math.Min(sc, 38 - Math.Min(ip, 38));
            cols[i].Precision = 38;
        }
        _w.ColMetadata(cols);
        foreach (var row in rows)
        {
            _w.Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) _w.Value(cols[i], row[i]);
        }
        return rows.Count;
    }

    /// <summary>Evaluates an expression (optionally wrapped by a format such as "CASE WHEN ({0}) ...") to one value.</summary>
    object Eval(List<Tok> expr, string wrap)
    {
        var tr = NewTr(out var named, expr);
        string e = tr.Emit(named, 0, named.Count);
        if (wrap != null) e = string.Format(wrap, e);
        var c = Conn(tr.Db ?? _db);
        return Guarded(c, () =>
        {
            using var cmd = new NpgsqlCommand("SELECT " + e, c) { CommandTimeout = 0 };
            using var r = cmd.ExecuteReader();
            return r.Read() && !r.IsDBNull(0) ? r.GetValue(0) : null;
        });
    }

    void Declare(List<Tok> t)
    {
        foreach (var item in SplitArgs(t, 1, t.Count))
        {
            if (item.Count == 0 || item[0].K != K.Var) throw new TdsError(102, "Incorrect syntax near 'DECLARE'.");
            int j = 1;
            if (j < item.Count && item[j].Is("AS")) j++;
            if (j < item.Count && (item[j].Is("TABLE") || item[j].Is("CURSOR")))
                throw new TdsError(102, "Table variables and cursors are not supported by the SQL Server stand-in.");
            var (ty, next) = Translator.ReadType(item, j);
            object v = null;
            if (next < item.Count && item[next].IsOp("="))
                v = Eval(item.GetRange(next + 1, item.Count - next - 1), ty == null ? null : "CAST(({0}) AS " + ty + ")");
            _vars[item[0].V.ToLowerInvariant()] = (v, ty);
        }
    }

    void SelectAssign(List<Tok> t)
    {
        int from = t.Count, d = 0;
        for (int i = 1; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].Is("FROM")) { from = i; break; }
        }
        var items = SplitArgs(t, 1, from);
        var names = new List<string>();
        var sel = new List<Tok> { t[0] };
        foreach (var it in items)
        {
            if (it.Count < 3 || it[0].K != K.Var || !it[1].IsOp("=")) throw new TdsError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            if (!_vars.ContainsKey(it[0].V.ToLowerInvariant())) throw new TdsError(137, "Must declare the scalar variable \"" + it[0].V + "\".");
            names.Add(it[0].V.ToLowerInvariant());
            if (sel.Count > 1) sel.Add(new Tok(K.Op, ","));
            sel.AddRange(it.GetRange(2, it.Count - 2));
        }
        sel.AddRange(t.GetRange(from, t.Count - from));
        var tr = NewTr(out var named, sel);
        string sql = tr.Statement(named);
        var c = Conn(tr.Db ?? _db);
        Guarded(c, () =>
        {
            using var cmd = new NpgsqlCommand(sql, c) { CommandTimeout = 0 };
            using var r = cmd.ExecuteReader();
            long n = 0;
            while (r.Read())
            {
                n++;
                for (int i = 0; i < names.Count; i++)
                {
                    var cur = _vars[names[i]];
                    _vars[names[i]] = (r.IsDBNull(i) ? null : r.GetValue(i), cur.Type);
                }
            }
            _rowcount = n;
            return 0;
        });
    }

    static List<List<Tok>> SplitArgs(List<Tok> t, int a, int b)
    {
        var r = new List<List<Tok>> { new() };
        int d = 0;
        for (int i = a; i < b; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            if (d == 0 && t[i].IsOp(",")) { r.Add(new()); continue; }
            r[^1].Add(t[i]);
        }
        return r;
    }

    void Raiserror(List<Tok> t)
    {
        int a = t.Count > 1 && t[1].IsOp("(") ? 2 : 1;
        int b = a == 2 ? t.FindLastIndex(x => x.IsOp(")")) : t.Count;
        var args = SplitArgs(t, a, b);
        string msg = Convert.ToString(Eval(args[0], null), CultureInfo.InvariantCulture) ?? "";
        int sev = args.Count > 1 ? Convert.ToInt32(Eval(args[1], null)) : 16;
        // Each % plus exactly one following character is replaced by the next argument, from the
        // fourth argument on. For example, "%5d" leaves a stray "d" and "%%" takes an argument,
        // unlike SQL Server's printf-style formatting. The state argument is never used, so the
        // message always carries state 1.
        for (int i = 3; i < args.Count; i++)
        {
            int k = msg.IndexOf('%');
            if (k < 0 || k + 1 >= msg.Length) break;
            msg = msg.Substring(0, k) + Convert.ToString(Eval(args[i], null), CultureInfo.InvariantCulture) + msg.Substring(k + 2);
        }
        if (sev <= 10) Info(msg, 50000, (byte)sev);
        else throw new TdsError(50000, msg, (byte)Math.Min(sev, 25));
    }

    void Use(string name)
    {
        var pg = _cfg.FindDatabase(name) ?? throw new TdsError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
        Conn(pg);
        if (pg != _db) _w.EnvChange(1, pg, _db);
        Info("Changed database context to '" + pg + "'.", 5701);
        _db = pg;
        DoneStmt(0, 0, false);
    }

    void CreateDatabase(List<Tok> t)
    {
        if (_inTran) throw new TdsError(226, "CREATE DATABASE statement not allowed within multi-statement transaction.");
        string name = t[2].V;
        if (_cfg.FindDatabase(name) != null) throw new TdsError(1801, "Database '" + name + "' already exists. Choose a different database name.");
        // COLLATE takes a name from sys.fn_helpcollations(); it is recorded for sys.databases, text still compares as PostgreSQL's does.
        string coll = null;
        int ci = t.FindIndex(x => x.Is("COLLATE"));
        if (ci > 0)
        {
            if (ci + 1 >= t.Count) throw new TdsError(102, "Incorrect syntax near 'COLLATE'.", 15);
            using var q = new NpgsqlCommand("SELECT name FROM sys.fn_helpcollations() WHERE lower(name) = lower(@n) ORDER BY name = @n DESC LIMIT 1", Conn(_db));
            q.Parameters.AddWithValue("n", t[ci + 1].V);
            coll = q.ExecuteScalar() as string ?? throw new TdsError(448, "Invalid collation '" + t[ci + 1].V + "'.");
        }
        using (var cmd = new NpgsqlCommand("CREATE DATABASE " + Translator.Quote(name), Conn(_db))) cmd.ExecuteNonQuery();
        if (coll != null) Pg(Conn(_db), "COMMENT ON DATABASE " + Translator.Quote(name) + " IS " + Translator.Str("collation=" + coll));
        _cfg.Refresh();
        DoneStmt(0, 0, false);
    }

    void DropDatabase(List<Tok> t)
    {
        if (_inTran) throw new TdsError(226, "DROP DATABASE statement not allowed within multi-statement transaction.");
        int i = 2;
        bool ifExists = t.Count > 3 && t[2].Is("IF") && t[3].Is("EXISTS");
        if (ifExists) i = 4;
        var pg = _cfg.FindDatabase(t[i].V);
        if (pg == null) { if (ifExists) { DoneStmt(0, 0, false); return; } throw new TdsError(3701, "Cannot drop the database '" + t[i].V + "', because it does not exist or you do not have permission."); }
        if (pg == _db) throw new TdsError(3702, "Cannot drop database \"" + pg + "\" because it is currently in use.");
        if (_conns.Remove(pg, out var c)) c.Dispose();
        NpgsqlConnection.ClearAllPools();
        // WITH (FORCE) ends other sessions still connected to that database. SQL Server refuses to
        // drop a database that any session is using, with error 3702. Here only this session's
        // current database is checked.
        using (var cmd = new NpgsqlCommand("DROP DATABASE " + Translator.Quote(pg) + " WITH (FORCE)", Conn(_db))) cmd.ExecuteNonQuery();
        _cfg.Refresh();
        DoneStmt(0, 0, false);
    }

    /// <summary>ALTER TABLE forms with no direct PostgreSQL counterpart. Returns false for the rest.</summary>
    bool AlterTable(List<Tok> t)
    {
        var tr = NewTr(out var n, t);
        if (n.Count < 4 || n[2].K != K.Name) return false;
        string table = tr.QName(n[2]);
        string db = tr.Db ?? _db;
        var c = Conn(db);
        // ALTER TABLE t ALTER COLUMN c type [NULL | NOT NULL]
        if (n[3].Is("ALTER") && n.Count > 5 && n[4].Is("COLUMN") && n[5].K == K.Name)
        {
            string col = tr.QName(n[5]);
            var (ty, next) = Translator.ReadType(n, 6);
            if (ty == null) throw new TdsError(2715, "Column, parameter, or variable #1: Cannot find data type " + n[6] + ".");
            bool notNull = false;
            for (int i = next; i < n.Count; i++) if (n[i].Is("NOT") && i + 1 < n.Count && n[i + 1].Is("NULL")) notNull = true;
            RunPg(db, "ALTER TABLE " + table + " ALTER COLUMN " + col + " TYPE " + ty + " USING " + col + "::" + ty + ", ALTER COLUMN " + col + (notNull ? " SET" : " DROP") + " NOT NULL", 0, false);
            Config.CatalogVersion++;
            return true;
        }
        // ALTER TABLE t ADD CONSTRAINT n DEFAULT expr FOR c
        if (n[3].Is("ADD") && n.Count > 6 && n[4].Is("CONSTRAINT") && n[6].Is("DEFAULT"))
        {
            int forAt = n.FindLastIndex(x => x.Is("FOR"));
            if (forAt < 0 || forAt + 1 >= n.Count) return false;
            string dfName = n[5].K == K.Name ? n[5].Parts[^1] : n[5].V;
            string colRaw = n[forAt + 1].Parts[^1];
            string expr = tr.Emit(n, 7, forAt);
            RunPg(db, "ALTER TABLE " + table + " ALTER COLUMN " + tr.QName(n[forAt + 1]) + " SET DEFAULT " + expr, 0, false);
            Quiet(c, "SELECT tds.set_default_name(" + Translator.Str(table) + ", " + Translator.Str(_resolveIdentRaw(colRaw)) + ", " + Translator.Str(dfName) + ")");
            Config.CatalogVersion++;
            return true;
        }
        // ALTER TABLE t DROP CONSTRAINT [IF EXISTS] n
        if (n[3].Is("DROP") && n[4].Is("CONSTRAINT"))
        {
            int i = 5;
            bool ifExists = n.Count > 6 && n[5].Is("IF") && n[6].Is("EXISTS");
            if (ifExists) i = 7;
            string cn = n[i].K == K.Name ? n[i].Parts[^1] : n[i].V;
            Quiet(c, "SELECT tds.drop_constraint(" + Translator.Str(table) + ", " + Translator.Str(cn) + ", " + (ifExists ? "true" : "false") + ")");
            DoneStmt(0, 0, false);
            Config.CatalogVersion++;
            return true;
        }
        return false;
    }

    string _resolveIdentRaw(string s) => ResolveIdent(s, null);

    void ExecProc(List<Tok> t)
    {
        if (t.Count > 1 && t[1].IsOp("("))
        {
            int close = t.FindLastIndex(x => x.IsOp(")"));
            string sql = Convert.ToString(Eval(t.GetRange(2, close - 2), null), CultureInfo.InvariantCulture) ?? "";
            bool saveRpc = _rpc;
            RunBatch(sql, new());
            _rpc = saveRpc;
            return;
        }
        var tr = NewTr(out var n, t);
        int p = 1;
        if (n.Count > 3 && n[1].K == K.Var && n[2].IsOp("=")) p = 3; // EXEC @rc = proc
        if (p >= n.Count || n[p].K != K.Name) throw new TdsError(102, "Incorrect syntax near 'EXEC'.");
        string proc = n[p].Parts[^1];
        string db = tr.Db ?? _db;
        var args = new List<(string Name, List<Tok> Expr)>();
        if (p + 1 < n.Count)
            foreach (var a in SplitArgs(n, p + 1, n.Count))
            {
                if (a.Count >= 2 && a[0].K == K.Var && a[1].IsOp("=")) args.Add((a[0].V.ToLowerInvariant(), a.GetRange(2, a.Count - 2)));
                else args.Add((null, a));
            }
        object Arg(int pos, string name)
        {
            var a = args.FirstOrDefault(x => x.Name == name);
            if (a.Expr == null && pos < args.Count && args[pos].Name == null) a = args[pos];
            if (a.Expr == null) return null;
            var toks = a.Expr;
            var saveDb = _db; _db = db;
            try { return Eval(toks, null); } finally { _db = saveDb; }
        }
        switch (proc.ToLowerInvariant())
        {
            case "sp_rename":
                {
                    string obj = Convert.ToString(Arg(0, "@objname")), nn = Convert.ToString(Arg(1, "@newname")), ty = Convert.ToString(Arg(2, "@objtype"))?.ToUpperInvariant();
                    var parts = SplitName(obj);
                    if (parts.Count >= 3 && ty != "COLUMN" && ty != "INDEX") parts.RemoveAt(0);
                    if (parts.Count == 4) parts.RemoveAt(0);
                    _resolveDb = db;
                    string Q(string s, string qual) => Translator.Quote(ResolveIdent(s, qual));
                    string sql;
                    if (ty == "COLUMN")
                    {
                        if (parts.Count < 2) throw new TdsError(15248, "Either the parameter @objname is ambiguous or the claimed @objtype (COLUMN) is wrong.");
                        string tbl = parts.Count == 3 ? Q(parts[0], null) + "." + Q(parts[1], parts[0]) : Q(parts[0], null);
                        sql = "ALTER TABLE " + tbl + " RENAME COLUMN " + Q(parts[^1], null) + " TO " + Translator.Quote(nn);
                    }
                    else if (ty == "INDEX")
                        sql = "ALTER INDEX " + (parts.Count == 3 ? Q(parts[0], null) + "." : "") + Q(parts[^1], null) + " RENAME TO " + Translator.Quote(nn);
                    else
                    {
                        string tbl = parts.Count == 2 ? Q(parts[0], null) + "." + Q(parts[1], parts[0]) : Q(parts[0], null);
                        sql = "ALTER TABLE " + tbl + " RENAME TO " + Translator.Quote(nn);
                    }
                    Info("Caution: Changing any part of an object name could break scripts and stored procedures.", 15477, 10);
                    RunPg(db, sql, 0, false);
                    Config.CatalogVersion++;
                    return;
                }
            case "sp_executesql":
                {
                    string sql = Convert.ToString(Arg(0, "@stmt")) ?? "";
                    var types = ParseParamDecl(Convert.ToString(Arg(1, "@params")));
                    var vars = new Dictionary<string, (object V, string Type)>();
                    int k = 2;
                    foreach (var kv in types)
                    {
                        var a = args.FirstOrDefault(x => x.Name == kv.Key);
                        object v = a.Expr != null ? Eval(a.Expr, null) : k < args.Count && args[k].Name == null ? Eval(args[k].Expr, null) : null;
                        vars[kv.Key] = (v, kv.Value);
                        k++;
                    }
                    bool saveRpc = _rpc;
                    RunBatch(sql, vars);
                    _rpc = saveRpc;
                    return;
                }
        }
        // Apart from sp_rename and sp_executesql, every procedure, system procedures included, is
        // reported as not found, whereas SQL Server would run them.
        throw new TdsError(2812, "Could not find stored procedure '" + proc + "'.");
    }

    static List<string> SplitName(string s)
    {
        var r = new List<string> { "" };
        char q = '\0';
        for (int i = 0; i < (s ?? "").Length; i++)
        {
            char ch = s[i];
            if (q != '\0') { if (ch == q) { if (i + 1 < s.Length && s[i + 1] == q) { r[^1] += ch; i++; } else q = '\0'; } else r[^1] += ch; }
            else if (ch == '[') q = ']';
            else if (ch == '"') q = '"';
            else if (ch == '.') r.Add("");
            else r[^1] += ch;
        }
        return r;
    }

    #endregion

    #region error mapping

    static string Quoted(string msg)
    {
        int a = msg.IndexOf('"'), b = msg.LastIndexOf('"');
        if (b > a) return msg.Substring(a + 1, b - a - 1).Replace("\"\"", "\"").Trim('"');
        var m = System.Text.RegularExpressions.Regex.Match(msg, @"^column (\S+) ");
        return m.Success ? m.Groups[1].Value : msg;
    }

    static TdsError Map(PostgresException e)
    {
        string m = e.MessageText;
        string full = m + (string.IsNullOrEmpty(e.Detail) ? "" : " " + e.Detail);
        return e.SqlState switch
        {
            "42P01" => new TdsError(208, "Invalid object name '" + Quoted(m) + "'."),
            "42703" => new TdsError(207, "Invalid column name '" + Quoted(m).Split('.').Last() + "'."),
            "42883" => new TdsError(195, "'" + Quoted(m) + "' is not a recognized built-in function name. (" + m + ")"),
            "42702" => new TdsError(209, "Ambiguous column name '" + Quoted(m) + "'."),
            "42601" => new TdsError(102, "Incorrect syntax near '" + Quoted(m) + "'. (" + m + ")", 15),
            "23505" => new TdsError(2627, "Violation of " + (e.ConstraintName?.StartsWith("PK", StringComparison.OrdinalIgnoreCase) == true ? "PRIMARY KEY" : "UNIQUE KEY") + " constraint '" + e.ConstraintName + "'. Cannot insert duplicate key in object '" + e.SchemaName + "." + e.TableName + "'. " + e.Detail, 14),
            "23502" => new TdsError(515, "Cannot insert the value NULL into column '" + e.ColumnName + "', table '" + e.SchemaName + "." + e.TableName + "'; column does not allow nulls. (" + full + ")"),
            "23503" => new TdsError(547, "The statement conflicted with the FOREIGN KEY constraint \"" + e.ConstraintName + "\". " + full),
            "23514" => new TdsError(547, "The statement conflicted with the CHECK constraint \"" + e.ConstraintName + "\". " + full),
            "22001" => new TdsError(2628, "String or binary data would be truncated. (" + full + ")"),
            "22012" => new TdsError(8134, "Divide by zero error encountered."),
            "22P02" or "22007" or "22008" => new TdsError(245, "Conversion failed: " + full),
            "42P07" or "42710" => new TdsError(2714, "There is already an object named '" + Quoted(m) + "' in the database."),
            "42704" => new TdsError(3728, m),
            "3D000" => new TdsError(911, "Database '" + Quoted(m) + "' does not exist. Make sure that the name is entered correctly."),
            "42P04" => new TdsError(1801, "Database '" + Quoted(m) + "' already exists. Choose a different database name."),
            "21000" => new TdsError(512, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression."),
            "P0001" => new TdsError(50000, m),
            _ => new TdsError(50000, full + " (PostgreSQL " + e.SqlState + ")"),
        };
    }

    #endregion

    #region Translator.IContext

    public string ResolveDatabase(string name) => _cfg.FindDatabase(name);

    string _lastInsertDb;

    /// <summary>SCOPE_IDENTITY() is per session in SQL Server but per connection in PostgreSQL: when the last INSERT ran on
    /// another database's connection, its value is fetched from there.</summary>
    public string ScopeIdentity()
    {
        string target = _resolveDb ?? _db;
        if (_lastInsertDb == null || _lastInsertDb == target) return "sys.scope_identity()";
        var c = Conn(_lastInsertDb);
        using var cmd = new NpgsqlCommand("SELECT sys.scope_identity()", c);
        return ToLiteral(cmd.ExecuteScalar() is decimal d ? d : null);
    }

    public string LoginValue(string what) => what == "host" ? _host : _app;

    public string Literal(string v)
    {
        string u = v.ToUpperInvariant();
        switch (u)
        {
            // Only statements that run a query on PostgreSQL or assign variables by SELECT update
            // _rowcount. PRINT, USE, SET and transaction statements keep the previous value here,
            // whereas SQL Server sets @@ROWCOUNT to 0 after most of them and to 1 after SET of a
            // variable.
            case "@@ROWCOUNT": return _rowcount.ToString(CultureInfo.InvariantCulture);
            // @@IDENTITY is answered as SCOPE_IDENTITY(). This differs from SQL Server when a
            // trigger inserts into another table with an identity column, where @@IDENTITY gives
            // the trigger's value.
            case "@@IDENTITY": return ScopeIdentity();
            // This can only be 0 or 1 because nested BEGINs are ignored. SQL Server counts each
            // nested level.
            case "@@TRANCOUNT": return _inTran ? "1" : "0";
            case "@@VERSION": return "sys.version()";
            case "@@SPID": return "pg_backend_pid()";
            case "@@SERVERNAME": return Translator.Str(_cfg.ServerName);
            // @@ERROR is always 0 here. SQL Server gives the number of the error raised by the
            // previous statement.
            case "@@ERROR": return "0";
            // @@LANGUAGE and @@DATEFIRST are fixed because SET LANGUAGE and SET DATEFIRST fall
            // among the ignored session options. SQL Server reports the values last set.
            case "@@LANGUAGE": return "'us_english'";
            case "@@DATEFIRST": return "7";
        }
        if (!_vars.TryGetValue(v.ToLowerInvariant(), out var x)) throw new TdsError(137, "Must declare the scalar variable \"" + v + "\".");
        if (x.V == null) return x.Type != null ? "CAST(NULL AS " + x.Type + ")" : "NULL";
        if (x.Type == "tds.datetime" && x.V is DateTime) return "CAST(" + ToLiteral(x.V) + " AS tds.datetime)"; // reported as datetime
        return ToLiteral(x.V);
    }

    public static string ToLiteral(object v)
    {
        var ci = CultureInfo.InvariantCulture;
        switch (v)
        {
            case null: return "NULL";
            case string s: return Translator.Str(s);
            case bool b: return b ? "TRUE" : "FALSE";
            case byte or sbyte or short or ushort or int or uint or long or ulong or decimal:
                {
                    var s = Convert.ToString(v, ci);
                    return s.StartsWith("-") ? "(" + s + ")" : s;
                }
            case float f: return "CAST('" + f.ToString("R", ci) + "' AS real)";
            case double d: return "CAST('" + d.ToString("R", ci) + "' AS double precision)";
            case DateTime dt: return "TIMESTAMP '" + dt.ToString("yyyy-MM-dd HH:mm:ss.ffffff", ci) + "'";
            case DateTimeOffset o: return "TIMESTAMPTZ '" + o.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", ci) + "'";
            case DateOnly d: return "DATE '" + d.ToString("yyyy-MM-dd", ci) + "'";
            case TimeSpan ts: return "TIME '" + new DateTime(ts.Ticks % TimeSpan.TicksPerDay).ToString("HH:mm:ss.ffffff", ci) + "'";
            case TimeOnly to: return "TIME '" + to.ToString("HH:mm:ss.ffffff", ci) + "'";
            case Guid g: return "'" + g + "'::uuid";
            case byte[] bytes: return "'\\x" + Convert.ToHexString(bytes) + "'::bytea";
            default: return Translator.Str(Convert.ToString(v, ci));
        }
    }

    public string ResolveIdent(string name, string qualifier)
    {
        if (name.StartsWith("#")) return name;
        if (qualifier != null && qualifier.Equals("sys", StringComparison.OrdinalIgnoreCase)) return name.ToLowerInvariant();
        if (qualifier != null && qualifier.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) return name.ToUpperInvariant();
        if (name.Equals("sys", StringComparison.OrdinalIgnoreCase) || name.Equals("dbo", StringComparison.OrdinalIgnoreCase)) return name.ToLowerInvariant();
        if (name.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) return "INFORMATION_SCHEMA";
        var cat = _cfg.CatalogNames(_resolveDb ?? _db, Conn(_resolveDb ?? _db));
        _spell.TryGetValue(name.ToLowerInvariant(), out var spells);
        if (spells != null && spells.Count > 1)
            foreach (var s in spells) if (cat.Exact.Contains(s)) return s;
        if (cat.Exact.Contains(name)) return name;
        if (cat.Folded.TryGetValue(name.ToLowerInvariant(), out var u) && u != null) return u;
        if (spells != null && spells.Count > 0) return spells[0];
        return name;
    }

    #endregion
}
