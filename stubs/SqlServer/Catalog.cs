// Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
// This file: configuration, and the SQL Server catalog (sys.*, INFORMATION_SCHEMA.*, T-SQL functions) installed in every
// PostgreSQL database as views and functions over pg_catalog, so every catalog answer comes from PostgreSQL itself.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Npgsql;

namespace SqlServerStandIn;

class Config
{
    public static volatile int CatalogVersion;
    readonly NpgsqlConnectionStringBuilder _base;
    public string AdminUser, AdminPassword, DefaultUser, DefaultPassword;
    public string ServerName = Environment.MachineName;
    public X509Certificate2 Certificate;
    List<string> _dbs = new();
    readonly Dictionary<string, (int Ver, HashSet<string> Exact, Dictionary<string, string> Folded)> _names = new();
    readonly Dictionary<string, Dictionary<(uint, short), string>> _domains = new();

    /// <summary>Columns of type tinyint, datetime and smalldatetime (domains, which PostgreSQL reports as their base types in
    /// results), by table OID and column number, with the T-SQL type name.</summary>
    public Dictionary<(uint, short), string> DomainColumns(string db) { lock (_names) return _domains.TryGetValue(db, out var t) ? t : null; }

    public Config(string pg)
    {
        _base = new NpgsqlConnectionStringBuilder(pg);
        AdminUser = Environment.GetEnvironmentVariable("TDS_PG_USER") ?? _base.Username ?? "postgres";
        AdminPassword = Environment.GetEnvironmentVariable("TDS_PG_PASSWORD") ?? _base.Password ?? "";
        DefaultUser = Environment.GetEnvironmentVariable("TDS_PG_DEFAULT_USER") ?? AdminUser;
        DefaultPassword = Environment.GetEnvironmentVariable("TDS_PG_DEFAULT_PASSWORD") ?? AdminPassword;
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        Certificate = X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
    }

    public string ConnectionString(string db, string user, string pw, bool pooling = true)
    {
        var b = new NpgsqlConnectionStringBuilder(_base.ConnectionString)
        {
            Database = db, Username = user, Password = pw, SearchPath = "dbo,sys,tds,public", Pooling = pooling && _base.Pooling,
            IncludeErrorDetail = true, Timeout = 15, CommandTimeout = 0,
        };
        return b.ConnectionString;
    }

    public NpgsqlConnection Admin(string db, bool pooling = true)
    {
        var c = new NpgsqlConnection(ConnectionString(db, AdminUser, AdminPassword, pooling));
        c.Open();
        return c;
    }

    public void Refresh()
    {
        using var c = Admin("postgres");
        using var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datallowconn AND NOT datistemplate", c);
        using var r = cmd.ExecuteReader();
        var l = new List<string>();
        while (r.Read()) l.Add(r.GetString(0));
        lock (this) _dbs = l;
    }

    /// <summary>The PostgreSQL database for a SQL Server database name (names compare case-insensitively).</summary>
    public string FindDatabase(string name)
    {
        for (int pass = 0; pass < 2; pass++)
        {
            List<string> l;
            lock (this) l = _dbs;
            var hit = l.FirstOrDefault(x => x == name) ?? l.FirstOrDefault(x => x.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (hit != null) return hit;
            if (pass == 0) Refresh();
        }
        return null;
    }

    /// <summary>Relation, column and schema names of a database, to give T-SQL's case-insensitive names their stored spelling.</summary>
    public (HashSet<string> Exact, Dictionary<string, string> Folded) CatalogNames(string db, NpgsqlConnection c)
    {
        lock (_names)
            if (_names.TryGetValue(db, out var e) && e.Ver == CatalogVersion) return (e.Exact, e.Folded);
        int ver = CatalogVersion;
        var exact = new HashSet<string>();
        var folded = new Dictionary<string, string>();
        using (var cmd = new NpgsqlCommand(@"SELECT c.relname::text, n.nspname NOT IN ('sys','INFORMATION_SCHEMA','tds') FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
 WHERE n.nspname NOT IN ('pg_catalog','information_schema','pg_toast') AND c.relkind IN ('r','p','v','m','S','f')
UNION SELECT a.attname::text, n.nspname NOT IN ('sys','INFORMATION_SCHEMA','tds') FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace
 WHERE n.nspname NOT IN ('pg_catalog','information_schema','pg_toast') AND c.relkind IN ('r','p','v','m','f') AND a.attnum > 0 AND NOT a.attisdropped
UNION SELECT nspname::text, true FROM pg_namespace WHERE nspname NOT LIKE 'pg\_%' AND nspname <> 'information_schema'", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read())
            {
                var s = r.GetString(0);
                exact.Add(s);
                if (!r.GetBoolean(1)) continue;
                var k = s.ToLowerInvariant();
                // PostgreSQL lets two names differ only in case, which a case-insensitive SQL
                // Server database would refuse. Such a pair folds to null, so neither spelling is
                // found by its lower-case key; a name seen twice with the same spelling keeps that
                // spelling.
                folded[k] = folded.TryGetValue(k, out var o) && o != s ? null : s;
            }
        var doms = new Dictionary<(uint, short), string>();
        using (var cmd = new NpgsqlCommand(@"SELECT a.attrelid::oid, a.attnum, t.typname::text FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid
 WHERE t.typnamespace = 'tds'::regnamespace AND t.typname IN ('tinyint','datetime','smalldatetime') AND NOT a.attisdropped", c))
        using (var r = cmd.ExecuteReader())
            while (r.Read()) doms[(r.GetFieldValue<uint>(0), r.GetInt16(1))] = r.GetString(2);
        lock (_names) { _names[db] = (ver, exact, folded); _domains[db] = doms; }
        return (exact, folded);
    }
}

static class Catalog
{
    public static readonly HashSet<string> Legacy = new(StringComparer.OrdinalIgnoreCase) { "sysobjects", "sysdatabases", "syscolumns" };
    const string Version = "tds-standin-9";

    /// <summary>Installs the catalog into template1 (so new databases get it), "master", and every existing database.</summary>
    public static void InstallAll(Config cfg)
    {
        // template1 takes the part of SQL Server's model database: a CREATE DATABASE that names no
        // other template copies it, and the catalog comes with it.
        Install(cfg, "template1");
        cfg.Refresh();
        // SQL Server always has master, which holds server-wide system tables. Here, when it is
        // missing, it is created as a plain PostgreSQL database and gets only the same
        // per-database catalog as every other database.
        if (cfg.FindDatabase("master") == null)
        {
            using var c = cfg.Admin("postgres", false);
            using var cmd = new NpgsqlCommand("CREATE DATABASE master", c);
            cmd.ExecuteNonQuery();
            cfg.Refresh();
        }
        using (var c = cfg.Admin("postgres"))
        using (var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datallowconn AND NOT datistemplate", c))
        using (var r = cmd.ExecuteReader())
        {
            var l = new List<string>();
            while (r.Read()) l.Add(r.GetString(0));
            r.Close();
            foreach (var db in l) Install(cfg, db);
        }
    }

    static void Install(Config cfg, string db)
    {
        using var c = cfg.Admin(db, false);
        using (var cmd = new NpgsqlCommand(Persistent, c)) cmd.ExecuteNonQuery();
        using (var cmd = new NpgsqlCommand("SELECT obj_description(oid, 'pg_namespace') FROM pg_namespace WHERE nspname = 'sys'", c))
            if (cmd.ExecuteScalar() as string == Version) return;
        // Views first drops the sys and INFORMATION_SCHEMA schemas with CASCADE, so anything else
        // placed in them is lost whenever the stored version differs; SQL Server keeps its sys
        // schema closed to user objects. Among the T-SQL functions it installs, scope_identity()
        // returns lastval(), which is the session's last sequence value from any table or scope,
        // not only the current scope's identity. schema_name() with no argument gives 'dbo' rather
        // than the caller's default schema. An unknown date part adds days in dateadd and gives
        // NULL in datediff, where SQL Server raises an error.
        using (var cmd = new NpgsqlCommand(Views.Replace("@VERSION@", Version), c)) cmd.ExecuteNonQuery();
        Console.WriteLine("catalog installed in " + db);
    }

    // Kept across versions: the T-SQL types PostgreSQL lacks (user columns depend on them), default-constraint names,
    // the text "+" operator, and int -> boolean as an implicit cast (T-SQL's bit takes 0/1).
    const string Persistent = @"
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE SCHEMA IF NOT EXISTS tds;
DO $$ BEGIN
 IF to_regtype('tds.tinyint') IS NULL THEN CREATE DOMAIN tds.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255); END IF;
 IF to_regtype('tds.datetime') IS NULL THEN CREATE DOMAIN tds.datetime AS timestamp(3); END IF;
 IF to_regtype('tds.smalldatetime') IS NULL THEN CREATE DOMAIN tds.smalldatetime AS timestamp(0); END IF;
 IF to_regtype('tds.tsql_money') IS NULL THEN CREATE DOMAIN tds.tsql_money AS numeric(19,4); END IF;
 IF to_regtype('tds.smallmoney') IS NULL THEN CREATE DOMAIN tds.smallmoney AS numeric(10,4); END IF;
 IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
   EXECUTE 'CREATE OPERATOR tds.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat)';
 END IF;
END $$;
CREATE OR REPLACE FUNCTION tds.int2_bool(smallint) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> 0 $$;
CREATE OR REPLACE FUNCTION tds.int8_bool(bigint) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> 0 $$;
DO $$ BEGIN
 IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'smallint'::regtype AND casttarget = 'boolean'::regtype) THEN
   CREATE CAST (smallint AS boolean) WITH FUNCTION tds.int2_bool(smallint) AS ASSIGNMENT; END IF;
 IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'bigint'::regtype AND casttarget = 'boolean'::regtype) THEN
   CREATE CAST (bigint AS boolean) WITH FUNCTION tds.int8_bool(bigint) AS ASSIGNMENT; END IF;
END $$;
CREATE TABLE IF NOT EXISTS tds.default_names (relid oid, attnum int2, name text, PRIMARY KEY (relid, attnum));
UPDATE pg_cast SET castcontext = 'i' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype AND castcontext <> 'i';

CREATE OR REPLACE FUNCTION tds.set_default_name(tbl text, col text, dfname text) RETURNS void LANGUAGE sql AS $$
 INSERT INTO tds.default_names
 SELECT a.attrelid, a.attnum, dfname FROM pg_attribute a WHERE a.attrelid = tbl::regclass AND lower(a.attname) = lower(col) AND NOT a.attisdropped
 ORDER BY a.attname = col DESC LIMIT 1
 ON CONFLICT (relid, attnum) DO UPDATE SET name = excluded.name $$;

CREATE OR REPLACE FUNCTION tds.drop_constraint(tbl text, cname text, if_exists boolean) RETURNS void LANGUAGE plpgsql AS $$
DECLARE r regclass := tbl::regclass; cn text; d record;
BEGIN
 SELECT conname INTO cn FROM pg_constraint WHERE conrelid = r AND lower(conname) = lower(cname) ORDER BY conname = cname DESC LIMIT 1;
 IF cn IS NOT NULL THEN EXECUTE format('ALTER TABLE %s DROP CONSTRAINT %I', r, cn); RETURN; END IF;
 SELECT ad.adnum, a.attname INTO d FROM pg_attrdef ad JOIN pg_attribute a ON a.attrelid = ad.adrelid AND a.attnum = ad.adnum
  WHERE ad.adrelid = r AND lower(sys.default_name(ad.adrelid, ad.adnum)) = lower(cname);
 IF FOUND THEN
  EXECUTE format('ALTER TABLE %s ALTER COLUMN %I DROP DEFAULT', r, d.attname);
  DELETE FROM tds.default_names WHERE relid = r AND attnum = d.adnum;
  RETURN;
 END IF;
 IF NOT if_exists THEN RAISE EXCEPTION '''%'' is not a constraint.', cname USING ERRCODE = '42704'; END IF;
END $$;

CREATE OR REPLACE FUNCTION tds.select_into_fixup(src text, dst text) RETURNS void LANGUAGE plpgsql AS $$
DECLARE a record; mx bigint;
BEGIN
 FOR a IN SELECT s.attname, s.attidentity, s.attnotnull FROM pg_attribute s
   JOIN pg_attribute d ON d.attrelid = dst::regclass AND d.attname = s.attname AND NOT d.attisdropped
   WHERE s.attrelid = src::regclass AND s.attnum > 0 AND NOT s.attisdropped LOOP
  IF a.attnotnull THEN EXECUTE format('ALTER TABLE %s ALTER COLUMN %I SET NOT NULL', dst::regclass, a.attname); END IF;
  IF a.attidentity <> '' THEN
   EXECUTE format('ALTER TABLE %s ALTER COLUMN %I ADD GENERATED BY DEFAULT AS IDENTITY', dst::regclass, a.attname);
   EXECUTE format('SELECT max(%I) FROM %s', a.attname, dst::regclass) INTO mx;
   IF mx IS NOT NULL THEN PERFORM setval(pg_get_serial_sequence(dst::regclass::text, a.attname), mx); END IF;
  END IF;
 END LOOP;
END $$;
";

    /// <summary>
    /// Unlike SQL Server's catalog, object, schema and database ids here are PostgreSQL OIDs, so
    /// dbo is not schema 1 and master is not database 1. Every create_date and modify_date in these
    /// views is NULL. sys.objects lists only tables, views and primary-key, unique, foreign-key,
    /// check and default constraints, never procedures, functions, triggers or sequences. object_id
    /// gives NULL for a three-part name in another database instead of looking there. object_name
    /// ignores its database argument, and quotename has no 128-character limit. serverproperty
    /// reports a fixed 15.0.2000.5 and gives the server's address, or localhost, as its name.
    /// </summary>
    const string Views = @"
DROP SCHEMA IF EXISTS sys CASCADE;
DROP SCHEMA IF EXISTS ""INFORMATION_SCHEMA"" CASCADE;
CREATE SCHEMA sys;
CREATE SCHEMA ""INFORMATION_SCHEMA"";
COMMENT ON SCHEMA sys IS '@VERSION@';

CREATE FUNCTION sys.user_schema(nsp oid) RETURNS boolean LANGUAGE sql STABLE AS $$
 SELECT n.nspname NOT IN ('sys','INFORMATION_SCHEMA','tds','information_schema','pg_catalog') AND n.nspname NOT LIKE 'pg\_%'
 FROM pg_namespace n WHERE n.oid = nsp $$;

CREATE FUNCTION sys.default_name(relid oid, attnum int2) RETURNS text LANGUAGE sql STABLE AS $$
 SELECT COALESCE((SELECT d.name FROM tds.default_names d WHERE d.relid = $1 AND d.attnum = $2),
   (SELECT 'DF_' || c.relname || '_' || a.attname FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid WHERE c.oid = $1 AND a.attnum = $2)) $$;

CREATE FUNCTION sys.tsql_type(typid oid, typmod int) RETURNS TABLE(name varchar, max_length smallint, ""precision"" smallint, scale smallint) LANGUAGE sql STABLE AS $$
WITH b AS (
 SELECT CASE WHEN n.nspname = 'tds' THEN (CASE t.typname WHEN 'tsql_money' THEN 'money' ELSE t.typname::text END)
  ELSE (CASE t.typname WHEN 'int4' THEN 'int' WHEN 'int8' THEN 'bigint' WHEN 'int2' THEN 'smallint' WHEN 'bool' THEN 'bit'
   WHEN 'numeric' THEN 'decimal' WHEN 'float8' THEN 'float' WHEN 'float4' THEN 'real' WHEN 'varchar' THEN 'nvarchar'
   WHEN 'bpchar' THEN 'nchar' WHEN 'text' THEN 'nvarchar' WHEN 'name' THEN 'sysname' WHEN 'date' THEN 'date' WHEN 'time' THEN 'time'
   WHEN 'timestamp' THEN 'datetime2' WHEN 'timestamptz' THEN 'datetimeoffset' WHEN 'uuid' THEN 'uniqueidentifier'
   WHEN 'bytea' THEN 'varbinary' WHEN 'xml' THEN 'xml' ELSE 'sql_variant' END) END AS nm,
  CASE WHEN typmod <> -1 THEN typmod ELSE t.typtypmod END AS tm
 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE t.oid = typid)
SELECT nm::varchar,
 (CASE nm WHEN 'int' THEN 4 WHEN 'bigint' THEN 8 WHEN 'smallint' THEN 2 WHEN 'tinyint' THEN 1 WHEN 'bit' THEN 1
  WHEN 'decimal' THEN CASE WHEN tm = -1 THEN 17 WHEN ((tm-4)>>16) <= 9 THEN 5 WHEN ((tm-4)>>16) <= 19 THEN 9 WHEN ((tm-4)>>16) <= 28 THEN 13 ELSE 17 END
  WHEN 'money' THEN 8 WHEN 'smallmoney' THEN 4 WHEN 'float' THEN 8 WHEN 'real' THEN 4
  WHEN 'nvarchar' THEN CASE WHEN tm = -1 THEN -1 ELSE (tm-4)*2 END WHEN 'nchar' THEN CASE WHEN tm = -1 THEN 2 ELSE (tm-4)*2 END
  WHEN 'sysname' THEN 256 WHEN 'date' THEN 3 WHEN 'time' THEN 5 WHEN 'datetime2' THEN 8 WHEN 'datetime' THEN 8 WHEN 'smalldatetime' THEN 4
  WHEN 'datetimeoffset' THEN 10 WHEN 'uniqueidentifier' THEN 16 WHEN 'varbinary' THEN -1 WHEN 'xml' THEN -1 ELSE 8016 END)::smallint,
 (CASE nm WHEN 'int' THEN 10 WHEN 'bigint' THEN 19 WHEN 'smallint' THEN 5 WHEN 'tinyint' THEN 3 WHEN 'bit' THEN 1
  WHEN 'decimal' THEN CASE WHEN tm = -1 THEN 38 ELSE ((tm-4)>>16) & 65535 END WHEN 'money' THEN 19 WHEN 'smallmoney' THEN 10
  WHEN 'float' THEN 53 WHEN 'real' THEN 24 WHEN 'date' THEN 10 WHEN 'time' THEN 16 WHEN 'datetime2' THEN 27 WHEN 'datetime' THEN 23
  WHEN 'smalldatetime' THEN 16 WHEN 'datetimeoffset' THEN 34 ELSE 0 END)::smallint,
 (CASE nm WHEN 'decimal' THEN CASE WHEN tm = -1 THEN 0 ELSE (tm-4) & 65535 END WHEN 'money' THEN 4 WHEN 'smallmoney' THEN 4
  WHEN 'time' THEN 7 WHEN 'datetime2' THEN 7 WHEN 'datetimeoffset' THEN 7 WHEN 'datetime' THEN 3 ELSE 0 END)::smallint
FROM b $$;

CREATE FUNCTION sys.tsql_expr(e text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
 SELECT regexp_replace(regexp_replace(regexp_replace(regexp_replace(regexp_replace(e,
  '::[a-z_.]+(\([0-9, ]+\))?( varying| precision| with(out)? time zone)?(\([0-9, ]+\))?(\[\])?', '', 'g'),
  'LOCALTIMESTAMP(\(\d\))?|CURRENT_TIMESTAMP(\(\d\))?|now\(\)', 'getdate()', 'g'),
  'gen_random_uuid\(\)', 'newid()', 'g'),
  ' !~~ ', ' NOT LIKE ', 'g'), ' ~~ ', ' LIKE ', 'g') $$;

CREATE FUNCTION sys.tsql_default(e text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE WHEN x = 'true' THEN '((1))' WHEN x = 'false' THEN '((0))' WHEN x ~ '^\(?-?[0-9.]+\)?$' THEN '((' || btrim(x, '()') || '))' ELSE '(' || x || ')' END
 FROM (SELECT sys.tsql_expr(e) AS x) s $$;

-- PostgreSQL's double-quoted identifiers as T-SQL [bracketed] ones, outside string literals.
CREATE FUNCTION sys.tsql_idents(s text) RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE r text := ''; i int := 1; ch text; q text := NULL;
BEGIN
 WHILE i <= length(s) LOOP
  ch := substr(s, i, 1);
  IF q = '''' THEN r := r || ch; IF ch = '''' THEN q := NULL; END IF;
  ELSIF q = '""' THEN
   IF ch = '""' AND substr(s, i + 1, 1) = '""' THEN r := r || ch; i := i + 1;
   ELSIF ch = '""' THEN r := r || ']'; q := NULL;
   ELSIF ch = ']' THEN r := r || ']]';
   ELSE r := r || ch; END IF;
  ELSIF ch = '''' THEN r := r || ch; q := '''';
  ELSIF ch = '""' THEN r := r || '['; q := '""';
  ELSE r := r || ch; END IF;
  i := i + 1;
 END LOOP;
 RETURN r;
END $$;

-- A CHECK constraint's expression as SQL Server shows it: columns in brackets, casts and the parentheses they leave dropped.
CREATE FUNCTION sys.tsql_check(e text, relid oid) RETURNS text LANGUAGE plpgsql STABLE AS $$
DECLARE a record;
BEGIN
 e := replace(replace(sys.tsql_expr(e), ' NOT LIKE ', ' not like '), ' LIKE ', ' like ');
 e := regexp_replace(e, '(?<![\w""])\((""[^""]*""|[A-Za-z_][\w$]*)\)', '\1', 'g');
 FOR a IN SELECT attname FROM pg_attribute WHERE attrelid = relid AND attnum > 0 AND NOT attisdropped ORDER BY length(attname) DESC LOOP
  e := regexp_replace(e, '(?<![\w""''.\[])' || regexp_replace(quote_ident(a.attname), '([.^$*+?()\[\]{}|\\])', '\\\1', 'g') || '(?![\w""(])',
   '[' || replace(replace(a.attname, '\', '\\'), ']', ']]') || ']', 'g');
 END LOOP;
 RETURN e;
END $$;

CREATE FUNCTION sys.row_count(obj int) RETURNS bigint LANGUAGE plpgsql STABLE AS $$
DECLARE n bigint;
BEGIN EXECUTE format('SELECT count(*) FROM %s', obj::oid::regclass) INTO n; RETURN n;
EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;

CREATE VIEW sys.types AS
SELECT v.name::varchar AS name, v.sid::smallint AS system_type_id, v.uid AS user_type_id, 4 AS schema_id, NULL::int AS principal_id,
 v.ml::smallint AS max_length, v.p::smallint AS ""precision"", v.s::smallint AS scale,
 (CASE WHEN v.name IN ('char','varchar','text','nchar','nvarchar','ntext','sysname') THEN 'SQL_Latin1_General_CP1_CI_AS' END)::varchar AS collation_name,
 true AS is_nullable, false AS is_user_defined, false AS is_assembly_type, 0 AS default_object_id, 0 AS rule_object_id, false AS is_table_type
FROM (VALUES ('image',34,34,16,0,0),('text',35,35,16,0,0),('uniqueidentifier',36,36,16,0,0),('date',40,40,3,10,0),('time',41,41,5,16,7),
 ('datetime2',42,42,8,27,7),('datetimeoffset',43,43,10,34,7),('tinyint',48,48,1,3,0),('smallint',52,52,2,5,0),('int',56,56,4,10,0),
 ('smalldatetime',58,58,4,16,0),('real',59,59,4,24,0),('money',60,60,8,19,4),('datetime',61,61,8,23,3),('float',62,62,8,53,0),
 ('sql_variant',98,98,8016,0,0),('ntext',99,99,16,0,0),('bit',104,104,1,1,0),('decimal',106,106,17,38,38),('numeric',108,108,17,38,38),
 ('smallmoney',122,122,4,10,4),('bigint',127,127,8,19,0),('varbinary',165,165,8000,0,0),('varchar',167,167,8000,0,0),
 ('binary',173,173,8000,0,0),('char',175,175,8000,0,0),('timestamp',189,189,8,0,0),('nvarchar',231,231,8000,0,0),
 ('nchar',239,239,8000,0,0),('xml',241,241,-1,0,0),('sysname',231,256,256,0,0)) v(name, sid, uid, ml, p, s);

CREATE VIEW sys.databases AS
SELECT d.datname::varchar AS name, d.oid::int AS database_id, NULL::bytea AS owner_sid, NULL::timestamp AS create_date,
 150::smallint AS compatibility_level,
 COALESCE(substring(shobj_description(d.oid, 'pg_database') FROM '^collation=(\w+)$'), 'SQL_Latin1_General_CP1_CI_AS')::varchar AS collation_name, 0::smallint AS user_access,
 'MULTI_USER'::varchar AS user_access_desc, false AS is_read_only, 0::smallint AS state, 'ONLINE'::varchar AS state_desc,
 'SIMPLE'::varchar AS recovery_model_desc, false AS is_in_standby
FROM pg_database d WHERE NOT d.datistemplate AND d.datname <> 'postgres';

CREATE VIEW sys.schemas AS
SELECT n.nspname::varchar AS name, n.oid::int AS schema_id, NULL::int AS principal_id
FROM pg_namespace n WHERE n.nspname NOT IN ('information_schema','pg_catalog','tds') AND n.nspname NOT LIKE 'pg\_%';

CREATE VIEW sys.objects AS
SELECT c.relname::varchar AS name, c.oid::int AS object_id, NULL::int AS principal_id, c.relnamespace::int AS schema_id, 0 AS parent_object_id,
 (CASE WHEN c.relkind IN ('v','m') THEN 'V' ELSE 'U' END)::char(2) AS type,
 (CASE WHEN c.relkind IN ('v','m') THEN 'VIEW' ELSE 'USER_TABLE' END)::varchar AS type_desc,
 NULL::timestamp AS create_date, NULL::timestamp AS modify_date, false AS is_ms_shipped, false AS is_published, false AS is_schema_published
FROM pg_class c WHERE c.relkind IN ('r','p','v','m') AND sys.user_schema(c.relnamespace)
UNION ALL
SELECT k.conname::varchar, k.oid::int, NULL::int, k.connamespace::int, k.conrelid::int,
 (CASE k.contype WHEN 'p' THEN 'PK' WHEN 'u' THEN 'UQ' WHEN 'f' THEN 'F' ELSE 'C' END)::char(2),
 (CASE k.contype WHEN 'p' THEN 'PRIMARY_KEY_CONSTRAINT' WHEN 'u' THEN 'UNIQUE_CONSTRAINT' WHEN 'f' THEN 'FOREIGN_KEY_CONSTRAINT' ELSE 'CHECK_CONSTRAINT' END)::varchar,
 NULL::timestamp, NULL::timestamp, false, false, false
FROM pg_constraint k WHERE k.contype IN ('p','u','f','c') AND k.conrelid <> 0 AND sys.user_schema(k.connamespace)
UNION ALL
SELECT sys.default_name(d.adrelid, d.adnum)::varchar, d.oid::int, NULL::int, c.relnamespace::int, d.adrelid::int, 'D'::char(2),
 'DEFAULT_CONSTRAINT'::varchar, NULL::timestamp, NULL::timestamp, false, false, false
FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum
WHERE sys.user_schema(c.relnamespace) AND a.attgenerated = '' AND pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%';

CREATE VIEW sys.tables AS
SELECT o.*, 0 AS lob_data_space_id, false AS is_replicated, false AS is_tracked_by_cdc, 0::smallint AS lock_escalation,
 'TABLE'::varchar AS lock_escalation_desc, false AS is_filetable, false AS is_memory_optimized, 0::smallint AS temporal_type,
 'NON_TEMPORAL_TABLE'::varchar AS temporal_type_desc, NULL::int AS history_table_id, false AS is_external
FROM sys.objects o WHERE o.type = 'U';

CREATE VIEW sys.views AS
SELECT o.*, false AS is_replicated, false AS has_replication_filter, false AS has_opaque_metadata, false AS has_unchecked_assembly_data,
 false AS with_check_option, false AS is_date_correlation_view
FROM sys.objects o WHERE o.type = 'V';

CREATE VIEW sys.columns AS
SELECT c.oid::int AS object_id, a.attname::varchar AS name, a.attnum::int AS column_id, ty.system_type_id, ty.user_type_id,
 tt.max_length, tt.""precision"", tt.scale,
 (CASE WHEN tt.name IN ('nvarchar','nchar') THEN 'SQL_Latin1_General_CP1_CI_AS' END)::varchar AS collation_name,
 NOT a.attnotnull AS is_nullable, false AS is_ansi_padded, false AS is_rowguidcol,
 (a.attidentity <> '' OR COALESCE(pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%', false)) AS is_identity,
 (a.attgenerated <> '') AS is_computed, false AS is_filestream, false AS is_replicated, false AS is_xml_document,
 (CASE WHEN d.oid IS NOT NULL AND a.attgenerated = '' AND pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%' THEN d.oid::int ELSE 0 END) AS default_object_id,
 0 AS rule_object_id, false AS is_sparse, false AS is_column_set, 0::smallint AS generated_always_type,
 'NOT_APPLICABLE'::varchar AS generated_always_type_desc, false AS is_hidden, false AS is_masked
FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
LEFT JOIN pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
CROSS JOIN LATERAL sys.tsql_type(a.atttypid, a.atttypmod) tt
LEFT JOIN sys.types ty ON ty.name = tt.name
WHERE c.relkind IN ('r','p','v','m') AND sys.user_schema(c.relnamespace);

CREATE VIEW sys.tds_index AS
SELECT i.indexrelid, i.indrelid, i.indisprimary, i.indisunique, i.indkey, i.indoption, i.indnkeyatts, i.indpred,
 (CASE WHEN i.indisprimary THEN 1 ELSE 1 + row_number() OVER (PARTITION BY i.indrelid, i.indisprimary ORDER BY i.indexrelid) END)::int AS index_id
FROM pg_index i;

CREATE VIEW sys.indexes AS
SELECT c.oid::int AS object_id, NULL::varchar AS name, 0 AS index_id, 0::smallint AS type, 'HEAP'::varchar AS type_desc, false AS is_unique,
 1 AS data_space_id, false AS ignore_dup_key, false AS is_primary_key, false AS is_unique_constraint, 0::smallint AS fill_factor,
 false AS is_padded, false AS is_disabled, false AS is_hypothetical, true AS allow_row_locks, true AS allow_page_locks,
 false AS has_filter, NULL::varchar AS filter_definition
FROM pg_class c WHERE c.relkind IN ('r','p') AND sys.user_schema(c.relnamespace) AND NOT EXISTS (SELECT 1 FROM pg_index x WHERE x.indrelid = c.oid AND x.indisprimary)
UNION ALL
SELECT x.indrelid::int, ic.relname::varchar, x.index_id, (CASE WHEN x.indisprimary THEN 1 ELSE 2 END)::smallint,
 (CASE WHEN x.indisprimary THEN 'CLUSTERED' ELSE 'NONCLUSTERED' END)::varchar, x.indisunique, 1, false, x.indisprimary,
 EXISTS (SELECT 1 FROM pg_constraint k WHERE k.conindid = x.indexrelid AND k.contype = 'u'), 0::smallint, false, false, false, true, true,
 x.indpred IS NOT NULL, pg_get_expr(x.indpred, x.indrelid)::varchar
FROM sys.tds_index x JOIN pg_class ic ON ic.oid = x.indexrelid JOIN pg_class c ON c.oid = x.indrelid WHERE sys.user_schema(c.relnamespace);

CREATE VIEW sys.index_columns AS
SELECT x.indrelid::int AS object_id, x.index_id, k.n::int AS index_column_id, k.attnum::int AS column_id,
 (CASE WHEN k.n <= x.indnkeyatts THEN k.n ELSE 0 END)::smallint AS key_ordinal, 0::smallint AS partition_ordinal,
 COALESCE((x.indoption[k.n - 1] & 1) = 1, false) AS is_descending_key, k.n > x.indnkeyatts AS is_included_column
FROM sys.tds_index x CROSS JOIN LATERAL unnest(x.indkey::int2[]) WITH ORDINALITY AS k(attnum, n)
JOIN pg_class c ON c.oid = x.indrelid WHERE sys.user_schema(c.relnamespace) AND k.attnum > 0;

CREATE VIEW sys.key_constraints AS
SELECT k.conname::varchar AS name, k.oid::int AS object_id, NULL::int AS principal_id, k.connamespace::int AS schema_id, k.conrelid::int AS parent_object_id,
 (CASE k.contype WHEN 'p' THEN 'PK' ELSE 'UQ' END)::char(2) AS type,
 (CASE k.contype WHEN 'p' THEN 'PRIMARY_KEY_CONSTRAINT' ELSE 'UNIQUE_CONSTRAINT' END)::varchar AS type_desc,
 NULL::timestamp AS create_date, NULL::timestamp AS modify_date, false AS is_ms_shipped, false AS is_published, false AS is_schema_published,
 x.index_id AS unique_index_id, false AS is_system_named, true AS is_enforced
FROM pg_constraint k LEFT JOIN sys.tds_index x ON x.indexrelid = k.conindid WHERE k.contype IN ('p','u') AND sys.user_schema(k.connamespace);

CREATE VIEW sys.foreign_keys AS
SELECT k.conname::varchar AS name, k.oid::int AS object_id, NULL::int AS principal_id, k.connamespace::int AS schema_id, k.conrelid::int AS parent_object_id,
 'F'::char(2) AS type, 'FOREIGN_KEY_CONSTRAINT'::varchar AS type_desc, NULL::timestamp AS create_date, NULL::timestamp AS modify_date,
 false AS is_ms_shipped, false AS is_published, false AS is_schema_published, k.confrelid::int AS referenced_object_id, x.index_id AS key_index_id,
 false AS is_disabled, false AS is_not_for_replication, NOT k.convalidated AS is_not_trusted,
 (CASE k.confdeltype WHEN 'c' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 3 ELSE 0 END)::smallint AS delete_referential_action,
 (CASE k.confdeltype WHEN 'c' THEN 'CASCADE' WHEN 'n' THEN 'SET_NULL' WHEN 'd' THEN 'SET_DEFAULT' ELSE 'NO_ACTION' END)::varchar AS delete_referential_action_desc,
 (CASE k.confupdtype WHEN 'c' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 3 ELSE 0 END)::smallint AS update_referential_action,
 (CASE k.confupdtype WHEN 'c' THEN 'CASCADE' WHEN 'n' THEN 'SET_NULL' WHEN 'd' THEN 'SET_DEFAULT' ELSE 'NO_ACTION' END)::varchar AS update_referential_action_desc,
 false AS is_system_named
FROM pg_constraint k LEFT JOIN sys.tds_index x ON x.indexrelid = k.conindid WHERE k.contype = 'f' AND sys.user_schema(k.connamespace);

CREATE VIEW sys.foreign_key_columns AS
SELECT k.oid::int AS constraint_object_id, u.n::int AS constraint_column_id, k.conrelid::int AS parent_object_id, u.a::int AS parent_column_id,
 k.confrelid::int AS referenced_object_id, u.b::int AS referenced_column_id
FROM pg_constraint k CROSS JOIN LATERAL unnest(k.conkey, k.confkey) WITH ORDINALITY AS u(a, b, n)
WHERE k.contype = 'f' AND sys.user_schema(k.connamespace);

CREATE VIEW sys.default_constraints AS
SELECT o.name, o.object_id, o.principal_id, o.schema_id, o.parent_object_id, o.type, o.type_desc, o.create_date, o.modify_date,
 o.is_ms_shipped, o.is_published, o.is_schema_published, d.adnum::int AS parent_column_id,
 sys.tsql_default(pg_get_expr(d.adbin, d.adrelid))::varchar AS definition, false AS is_system_named
FROM sys.objects o JOIN pg_attrdef d ON d.oid = o.object_id WHERE o.type = 'D';

CREATE VIEW sys.check_constraints AS
SELECT o.name, o.object_id, o.principal_id, o.schema_id, o.parent_object_id, o.type, o.type_desc, o.create_date, o.modify_date,
 o.is_ms_shipped, o.is_published, o.is_schema_published, false AS is_disabled, false AS is_not_for_replication, NOT k.convalidated AS is_not_trusted,
 (CASE WHEN cardinality(k.conkey) = 1 THEN k.conkey[1] ELSE 0 END)::int AS parent_column_id,
 sys.tsql_check(pg_get_expr(k.conbin, k.conrelid), k.conrelid)::varchar AS definition, true AS uses_database_collation, false AS is_system_named
FROM sys.objects o JOIN pg_constraint k ON k.oid = o.object_id WHERE o.type = 'C';

-- Views only (the stand-in has no procedures, functions or triggers): CREATE VIEW over PostgreSQL's own text of the query.
CREATE VIEW sys.sql_modules AS
SELECT c.oid::int AS object_id,
 ('CREATE VIEW [' || replace(n.nspname, ']', ']]') || '].[' || replace(c.relname, ']', ']]') || '] AS' || chr(10)
  || sys.tsql_idents(sys.tsql_expr(regexp_replace(pg_get_viewdef(c.oid, true), ';\s*$', ''))))::varchar AS definition,
 true AS uses_ansi_nulls, true AS uses_quoted_identifier, false AS is_schema_bound, false AS uses_database_collation, false AS is_recompiled,
 false AS null_on_null_input, NULL::int AS execute_as_principal_id, false AS uses_native_compilation
FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind IN ('v','m') AND sys.user_schema(c.relnamespace);

CREATE VIEW sys.partitions AS
SELECT (i.object_id::bigint * 1000 + i.index_id) AS partition_id, i.object_id, i.index_id, 1 AS partition_number,
 (i.object_id::bigint * 1000 + i.index_id) AS hobt_id, sys.row_count(i.object_id) AS rows, 0::smallint AS filestream_filegroup_id,
 0::smallint AS data_compression, 'NONE'::varchar AS data_compression_desc
FROM sys.indexes i;

CREATE VIEW sys.extended_properties AS
SELECT 1::smallint AS class, 'OBJECT_OR_COLUMN'::varchar AS class_desc, d.objoid::int AS major_id, d.objsubid::int AS minor_id,
 'MS_Description'::varchar AS name, d.description::text AS value
FROM pg_description d JOIN pg_class c ON c.oid = d.objoid WHERE d.classoid = 'pg_class'::regclass AND sys.user_schema(c.relnamespace);

CREATE VIEW sys.extended_procedures AS
SELECT p.proname::varchar AS name, p.oid::int AS object_id FROM pg_proc p WHERE false;

CREATE VIEW sys.sysdatabases AS
SELECT d.name, d.database_id::smallint AS dbid, NULL::bytea AS sid, 0::smallint AS mode, 0 AS status, 0 AS status2, d.create_date AS crdate,
 NULL::timestamp AS reserved, 0 AS category, d.compatibility_level::smallint AS cmptlevel, NULL::varchar AS filename, 0::smallint AS version
FROM sys.databases d;

CREATE VIEW sys.sysobjects AS
SELECT o.name, o.object_id AS id, o.type AS xtype, o.schema_id::smallint AS uid, 0::smallint AS info, 0 AS status, o.parent_object_id AS parent_obj,
 o.create_date AS crdate, o.type, 0 AS userstat, 0 AS sysstat, 0 AS category
FROM sys.objects o;

CREATE VIEW sys.syscolumns AS
SELECT c.name, c.object_id AS id, c.system_type_id::smallint AS xtype, c.user_type_id::smallint AS xusertype, c.max_length AS length,
 c.""precision""::smallint AS xprec, c.scale::smallint AS xscale, c.column_id::smallint AS colid, c.column_id::smallint AS colorder,
 c.default_object_id AS cdefault, (CASE WHEN c.is_nullable THEN 1 ELSE 0 END) AS isnullable, (CASE WHEN c.is_computed THEN 1 ELSE 0 END) AS iscomputed,
 c.""precision""::int AS prec, c.scale::int AS scale, c.collation_name AS collation,
 (CASE WHEN c.is_nullable THEN 8 ELSE 0 END + CASE WHEN c.is_identity THEN 128 ELSE 0 END) AS status
FROM sys.columns c;

CREATE VIEW ""INFORMATION_SCHEMA"".""TABLES"" AS
SELECT current_database()::varchar AS ""TABLE_CATALOG"", n.nspname::varchar AS ""TABLE_SCHEMA"", c.relname::varchar AS ""TABLE_NAME"",
 (CASE WHEN c.relkind IN ('v','m') THEN 'VIEW' ELSE 'BASE TABLE' END)::varchar AS ""TABLE_TYPE""
FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind IN ('r','p','v','m') AND sys.user_schema(c.relnamespace);

CREATE VIEW ""INFORMATION_SCHEMA"".""COLUMNS"" AS
SELECT current_database()::varchar AS ""TABLE_CATALOG"", n.nspname::varchar AS ""TABLE_SCHEMA"", o.relname::varchar AS ""TABLE_NAME"",
 col.name AS ""COLUMN_NAME"", col.column_id AS ""ORDINAL_POSITION"", df.definition AS ""COLUMN_DEFAULT"",
 (CASE WHEN col.is_nullable THEN 'YES' ELSE 'NO' END)::varchar AS ""IS_NULLABLE"", tt.name AS ""DATA_TYPE"",
 (CASE WHEN tt.name IN ('nvarchar','nchar') THEN CASE WHEN col.max_length = -1 THEN -1 ELSE col.max_length / 2 END
       WHEN tt.name = 'varbinary' THEN col.max_length END)::int AS ""CHARACTER_MAXIMUM_LENGTH"",
 (CASE WHEN tt.name IN ('nvarchar','nchar','varbinary') THEN col.max_length END)::int AS ""CHARACTER_OCTET_LENGTH"",
 (CASE WHEN tt.name IN ('int','bigint','smallint','tinyint','decimal','money','smallmoney','float','real') THEN col.""precision"" END)::smallint AS ""NUMERIC_PRECISION"",
 (CASE WHEN tt.name IN ('int','bigint','smallint','tinyint','decimal','money','smallmoney') THEN 10 WHEN tt.name IN ('float','real') THEN 2 END)::smallint AS ""NUMERIC_PRECISION_RADIX"",
 (CASE WHEN tt.name IN ('int','bigint','smallint','tinyint','decimal','money','smallmoney') THEN col.scale END)::int AS ""NUMERIC_SCALE"",
 (CASE WHEN tt.name IN ('date','time','datetime2','datetime','datetimeoffset','smalldatetime') THEN col.scale END)::smallint AS ""DATETIME_PRECISION"",
 (CASE WHEN tt.name IN ('nvarchar','nchar') THEN 'UNICODE' END)::varchar AS ""CHARACTER_SET_NAME"", col.collation_name AS ""COLLATION_NAME""
FROM sys.columns col JOIN pg_class o ON o.oid = col.object_id JOIN pg_namespace n ON n.oid = o.relnamespace
JOIN sys.types tt ON tt.user_type_id = col.user_type_id LEFT JOIN sys.default_constraints df ON df.object_id = col.default_object_id;

CREATE VIEW ""INFORMATION_SCHEMA"".""TABLE_CONSTRAINTS"" AS
SELECT current_database()::varchar AS ""CONSTRAINT_CATALOG"", n.nspname::varchar AS ""CONSTRAINT_SCHEMA"", k.conname::varchar AS ""CONSTRAINT_NAME"",
 current_database()::varchar AS ""TABLE_CATALOG"", tn.nspname::varchar AS ""TABLE_SCHEMA"", c.relname::varchar AS ""TABLE_NAME"",
 (CASE k.contype WHEN 'p' THEN 'PRIMARY KEY' WHEN 'u' THEN 'UNIQUE' WHEN 'f' THEN 'FOREIGN KEY' ELSE 'CHECK' END)::varchar AS ""CONSTRAINT_TYPE"",
 'NO'::varchar AS ""IS_DEFERRABLE"", 'NO'::varchar AS ""INITIALLY_DEFERRED""
FROM pg_constraint k JOIN pg_namespace n ON n.oid = k.connamespace JOIN pg_class c ON c.oid = k.conrelid JOIN pg_namespace tn ON tn.oid = c.relnamespace
WHERE k.contype IN ('p','u','f','c') AND sys.user_schema(k.connamespace);

CREATE VIEW ""INFORMATION_SCHEMA"".""CONSTRAINT_COLUMN_USAGE"" AS
SELECT current_database()::varchar AS ""TABLE_CATALOG"", n.nspname::varchar AS ""TABLE_SCHEMA"", c.relname::varchar AS ""TABLE_NAME"",
 a.attname::varchar AS ""COLUMN_NAME"", current_database()::varchar AS ""CONSTRAINT_CATALOG"", n.nspname::varchar AS ""CONSTRAINT_SCHEMA"",
 k.conname::varchar AS ""CONSTRAINT_NAME""
FROM pg_constraint k CROSS JOIN LATERAL unnest(k.conkey) AS u(attnum)
JOIN pg_namespace n ON n.oid = k.connamespace JOIN pg_class c ON c.oid = k.conrelid JOIN pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = u.attnum
WHERE k.contype IN ('p','u','f','c') AND sys.user_schema(k.connamespace);

-- T-SQL built-in functions
CREATE FUNCTION sys.parse_name(s text) RETURNS text[] LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE r text[] := '{}'; cur text := ''; i int := 1; ch text; q text := NULL;
BEGIN
 WHILE i <= length(s) LOOP
  ch := substr(s, i, 1);
  IF q IS NOT NULL THEN
   IF ch = q THEN IF substr(s, i + 1, 1) = q THEN cur := cur || ch; i := i + 1; ELSE q := NULL; END IF;
   ELSE cur := cur || ch; END IF;
  ELSIF ch = '[' THEN q := ']';
  ELSIF ch = '""' THEN q := '""';
  ELSIF ch = '.' THEN r := r || cur; cur := '';
  ELSE cur := cur || ch; END IF;
  i := i + 1;
 END LOOP;
 RETURN r || cur;
END $$;

CREATE FUNCTION sys.object_id(name text, otype text DEFAULT NULL) RETURNS int LANGUAGE plpgsql STABLE AS $$
DECLARE p text[]; n int; r oid; s text; o text;
BEGIN
 IF name IS NULL THEN RETURN NULL; END IF;
 p := sys.parse_name(name); n := array_length(p, 1);
 o := p[n]; s := CASE WHEN n >= 2 THEN nullif(p[n - 1], '') END;
 IF left(o, 1) = '#' THEN RETURN to_regclass('pg_temp.' || quote_ident(o))::oid::int; END IF;
 IF n >= 3 AND nullif(p[n - 2], '') IS NOT NULL AND lower(p[n - 2]) <> lower(current_database()) THEN RETURN NULL; END IF;
 SELECT c.oid INTO r FROM pg_class c JOIN pg_namespace ns ON ns.oid = c.relnamespace
  WHERE lower(c.relname) = lower(o) AND c.relkind IN ('r','p','v','m','S')
   AND (CASE WHEN s IS NULL THEN ns.nspname = ANY (current_schemas(false)) ELSE lower(ns.nspname) = lower(s) END)
  ORDER BY (c.relname = o) DESC, array_position(current_schemas(false), ns.nspname) LIMIT 1;
 IF r IS NOT NULL THEN RETURN r::int; END IF;
 SELECT k.oid INTO r FROM pg_constraint k JOIN pg_namespace ns ON ns.oid = k.connamespace
  WHERE lower(k.conname) = lower(o) AND (s IS NULL OR lower(ns.nspname) = lower(s)) LIMIT 1;
 IF r IS NOT NULL THEN RETURN r::int; END IF;
 SELECT d.oid INTO r FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid JOIN pg_namespace ns ON ns.oid = c.relnamespace
  WHERE lower(sys.default_name(d.adrelid, d.adnum)) = lower(o) AND (s IS NULL OR lower(ns.nspname) = lower(s)) LIMIT 1;
 RETURN r::int;
END $$;

CREATE FUNCTION sys.object_name(id int, dbid int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT COALESCE((SELECT relname::varchar FROM pg_class WHERE oid = id::oid), (SELECT conname::varchar FROM pg_constraint WHERE oid = id::oid),
  (SELECT sys.default_name(adrelid, adnum)::varchar FROM pg_attrdef WHERE oid = id::oid)) $$;

CREATE FUNCTION sys.object_schema_name(id int, dbid int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT n.nspname::varchar FROM pg_namespace n WHERE n.oid = COALESCE((SELECT relnamespace FROM pg_class WHERE oid = id::oid),
  (SELECT connamespace FROM pg_constraint WHERE oid = id::oid)) $$;

CREATE FUNCTION sys.objectproperty(id int, prop text) RETURNS int LANGUAGE sql STABLE AS $$
 SELECT CASE lower(prop)
  WHEN 'isuqcnst' THEN (SELECT (contype = 'u')::int FROM pg_constraint WHERE oid = id::oid)
  WHEN 'isprimarykey' THEN (SELECT (contype = 'p')::int FROM pg_constraint WHERE oid = id::oid)
  WHEN 'isforeignkey' THEN (SELECT (contype = 'f')::int FROM pg_constraint WHERE oid = id::oid)
  WHEN 'ischeckcnst' THEN (SELECT (contype = 'c')::int FROM pg_constraint WHERE oid = id::oid)
  WHEN 'isconstraint' THEN (SELECT 1 FROM pg_constraint WHERE oid = id::oid)
  WHEN 'isdefaultcnst' THEN (SELECT 1 FROM pg_attrdef WHERE oid = id::oid)
  WHEN 'isusertable' THEN (SELECT (relkind IN ('r','p'))::int FROM pg_class WHERE oid = id::oid)
  WHEN 'istable' THEN (SELECT (relkind IN ('r','p'))::int FROM pg_class WHERE oid = id::oid)
  WHEN 'isview' THEN (SELECT (relkind IN ('v','m'))::int FROM pg_class WHERE oid = id::oid)
  WHEN 'tablehasidentity' THEN (SELECT EXISTS (SELECT 1 FROM pg_attribute WHERE attrelid = id::oid AND attidentity <> '')::int)
  WHEN 'tablehasprimarykey' THEN (SELECT EXISTS (SELECT 1 FROM pg_constraint WHERE conrelid = id::oid AND contype = 'p')::int)
  WHEN 'ismsshipped' THEN 0 END $$;

CREATE FUNCTION sys.columnproperty(id int, col text, prop text) RETURNS int LANGUAGE sql STABLE AS $$
 SELECT CASE lower(prop)
  WHEN 'isidentity' THEN (c.is_identity)::int WHEN 'allowsnull' THEN (c.is_nullable)::int WHEN 'iscomputed' THEN (c.is_computed)::int
  WHEN 'precision' THEN c.""precision""::int WHEN 'scale' THEN c.scale::int WHEN 'columnid' THEN c.column_id END
 FROM sys.columns c WHERE c.object_id = id AND lower(c.name) = lower(col) ORDER BY c.name = col DESC LIMIT 1 $$;

CREATE FUNCTION sys.col_name(id int, colid int) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT attname::varchar FROM pg_attribute WHERE attrelid = id::oid AND attnum = colid AND NOT attisdropped $$;

CREATE FUNCTION sys.schema_name(id int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT CASE WHEN id IS NULL THEN 'dbo'::varchar ELSE (SELECT nspname::varchar FROM pg_namespace WHERE oid = id::oid) END $$;

CREATE FUNCTION sys.schema_id(name text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $$
 SELECT oid::int FROM pg_namespace WHERE nspname = COALESCE(name, 'dbo') $$;

CREATE FUNCTION sys.db_id(name text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $$
 SELECT oid::int FROM pg_database WHERE lower(datname) = lower(COALESCE(name, current_database())) AND NOT datistemplate
 ORDER BY datname = COALESCE(name, current_database()) DESC LIMIT 1 $$;

CREATE FUNCTION sys.db_name(id int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT CASE WHEN id IS NULL THEN current_database()::varchar ELSE (SELECT datname::varchar FROM pg_database WHERE oid = id::oid) END $$;

CREATE FUNCTION sys.scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
BEGIN RETURN lastval(); EXCEPTION WHEN OTHERS THEN RETURN NULL; END $$;

CREATE FUNCTION sys.quotename(s text, q text DEFAULT '[') RETURNS varchar LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE WHEN q IN ('[', ']') THEN '[' || replace(s, ']', ']]') || ']' WHEN q = '""' THEN '""' || replace(s, '""', '""""') || '""'
  ELSE q || replace(s, q, q || q) || q END $$;

-- Collation names for CREATE DATABASE ... COLLATE: the server's own (SQL Server names) and PostgreSQL's, spelled as identifiers.
CREATE FUNCTION sys.fn_helpcollations() RETURNS TABLE(name varchar, description varchar) LANGUAGE sql STABLE AS $$
 SELECT v.n::varchar, v.d::varchar FROM (VALUES
  ('SQL_Latin1_General_CP1_CI_AS', 'Server default collation (the stand-in compares text as its PostgreSQL database does)'),
  ('Latin1_General_CI_AS', 'Latin1-General, case-insensitive, accent-sensitive (accepted by name; text compares as in PostgreSQL)'),
  ('Latin1_General_CI_AI', 'Latin1-General, case-insensitive, accent-insensitive (accepted by name; text compares as in PostgreSQL)')) v(n, d)
 UNION ALL
 SELECT regexp_replace(c.collname, '\W', '_', 'g')::varchar, ('PostgreSQL collation ' || min(c.collname::text))::varchar
 FROM pg_collation c WHERE c.collname <> 'default'
  AND c.collencoding IN (-1, (SELECT encoding FROM pg_database WHERE datname = current_database()))
 GROUP BY 1 $$;

CREATE FUNCTION sys.version() RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT ('Microsoft SQL Server 2019 (stand-in: TDS front end over ' || pg_catalog.version() || ')')::varchar $$;

CREATE FUNCTION sys.serverproperty(prop text) RETURNS varchar LANGUAGE sql STABLE AS $$
 SELECT (CASE lower(prop) WHEN 'productversion' THEN '15.0.2000.5' WHEN 'productmajorversion' THEN '15' WHEN 'productlevel' THEN 'RTM'
  WHEN 'edition' THEN 'Developer Edition (64-bit)' WHEN 'engineedition' THEN '3' WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS'
  WHEN 'servername' THEN COALESCE(host(inet_server_addr()), 'localhost') WHEN 'machinename' THEN COALESCE(host(inet_server_addr()), 'localhost')
  WHEN 'isintegratedsecurityonly' THEN '0' WHEN 'isclustered' THEN '0' WHEN 'ishadrenabled' THEN '0' END)::varchar $$;

CREATE FUNCTION sys.part(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE lower(p) WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter'
  WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear' WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day'
  WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday' WHEN 'hh' THEN 'hour'
  WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute' WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond'
  WHEN 'mcs' THEN 'microsecond' ELSE lower(p) END $$;

CREATE FUNCTION sys.datediff(part text, a timestamp, b timestamp) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE sys.part(part)
  WHEN 'year' THEN extract(year FROM b) - extract(year FROM a)
  WHEN 'quarter' THEN (extract(year FROM b) - extract(year FROM a)) * 4 + extract(quarter FROM b) - extract(quarter FROM a)
  WHEN 'month' THEN (extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a)
  WHEN 'day' THEN b::date - a::date WHEN 'dayofyear' THEN b::date - a::date WHEN 'weekday' THEN b::date - a::date
  WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
  WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)
  WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)
  WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a)))
  WHEN 'millisecond' THEN floor(extract(epoch FROM date_trunc('milliseconds', b) - date_trunc('milliseconds', a)) * 1000)
  WHEN 'microsecond' THEN floor(extract(epoch FROM b - a) * 1000000) END::bigint $$;

CREATE FUNCTION sys.dateadd(part text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
 SELECT d + CASE sys.part(part) WHEN 'year' THEN make_interval(years => n::int) WHEN 'quarter' THEN make_interval(months => 3 * n::int)
  WHEN 'month' THEN make_interval(months => n::int) WHEN 'week' THEN make_interval(weeks => n::int)
  WHEN 'hour' THEN make_interval(hours => n::int) WHEN 'minute' THEN make_interval(mins => n::int)
  WHEN 'second' THEN make_interval(secs => n) WHEN 'millisecond' THEN make_interval(secs => n / 1000)
  WHEN 'microsecond' THEN make_interval(secs => n / 1000000) ELSE make_interval(days => n::int) END $$;

CREATE FUNCTION sys.datepart(part text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE sys.part(part) WHEN 'weekday' THEN extract(dow FROM d) + 1 WHEN 'dayofyear' THEN extract(doy FROM d)
  WHEN 'millisecond' THEN extract(milliseconds FROM d)::int % 1000 WHEN 'second' THEN floor(extract(second FROM d))
  ELSE date_part(sys.part(part), d) END::int $$;

CREATE FUNCTION sys.year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM d)::int $$;
CREATE FUNCTION sys.month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM d)::int $$;
CREATE FUNCTION sys.day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM d)::int $$;
CREATE FUNCTION sys.len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT length(regexp_replace(s, ' +$', '')) $$;
CREATE FUNCTION sys.charindex(needle text, hay text, start int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS $$
 SELECT CASE WHEN strpos(substr(hay, greatest(start, 1)), needle) = 0 THEN 0 ELSE strpos(substr(hay, greatest(start, 1)), needle) + greatest(start, 1) - 1 END $$;
CREATE FUNCTION sys.convert_style(v anyelement, style int) RETURNS varchar LANGUAGE plpgsql STABLE AS $$
DECLARE t timestamp;
BEGIN
 IF pg_typeof(v)::text NOT IN ('timestamp without time zone', 'timestamp with time zone', 'date', 'tds.datetime', 'tds.smalldatetime')
    AND pg_typeof(v)::text NOT LIKE 'timestamp%' THEN RETURN v::text; END IF;
 t := v::text::timestamp;
 RETURN CASE style WHEN 120 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS') WHEN 20 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS')
  WHEN 121 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 21 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS.MS')
  WHEN 126 THEN to_char(t, 'YYYY-MM-DD""T""HH24:MI:SS.MS') WHEN 23 THEN to_char(t, 'YYYY-MM-DD') WHEN 112 THEN to_char(t, 'YYYYMMDD')
  WHEN 101 THEN to_char(t, 'MM/DD/YYYY') WHEN 103 THEN to_char(t, 'DD/MM/YYYY') WHEN 104 THEN to_char(t, 'DD.MM.YYYY')
  WHEN 108 THEN to_char(t, 'HH24:MI:SS') ELSE t::text END;
END $$;
";
}
