// A stand-in for SQL Server (none can be had here) that hands the work to MariaDB: one MariaDB session per
// client connection; runs batches, procedure calls (CALL with the MariaDB procedure's own parameter order, OUT
// values through session variables), sp_executesql, DeriveParameters' query and table-valued parameters.
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn;

sealed class RpcParam { public string Name; public bool Out; public TdsType Type; public object Value; public int Ordinal; }
sealed class ProcParam { public string Name, Mode, DataType, Dtd; public long? CharLen; public int? Prec, Scale; }

sealed class Session(string cs) : IDisposable
{
    MySqlConnection db; bool stop;
    static readonly ConcurrentDictionary<string, (DateTime at, List<ProcParam> ps)> Procs = new(StringComparer.OrdinalIgnoreCase);
    // Table types whose columns an empty TVP does not describe (SqlClient sends it without metadata).
    static readonly Dictionary<string, string> KnownTvp = new(StringComparer.OrdinalIgnoreCase) { ["ProductIdListType"] = "ProductId INT, Quantity INT" };
    static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";
    const int DoneTok = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;

    public void Dispose() { try { db?.Dispose(); } catch { } }
    public string Database => Db.Database;
    public void Open() => _ = Db;

    MySqlConnection Db
    {
        get
        {
            if (db?.State == ConnectionState.Open) return db;
            Dispose();
            db = new MySqlConnection(cs); db.Open();
            NonQuery("SET SESSION sql_mode = 'MSSQL,NO_ENGINE_SUBSTITUTION', SESSION group_concat_max_len = 1048576");
            return db;
        }
    }

    MySqlCommand Cmd(string sql, IEnumerable<(string, object)> ps)
    {
        if (Trace) Console.Error.WriteLine("SQL: " + sql);
        var c = new MySqlCommand(sql, Db) { CommandTimeout = 0 };
        foreach (var (n, v) in ps ?? []) c.Parameters.AddWithValue(n, v ?? DBNull.Value);
        return c;
    }
    void NonQuery(string sql, IEnumerable<(string, object)> ps = null) { using var c = Cmd(sql, ps); c.ExecuteNonQuery(); }
    object Scalar(string sql, IEnumerable<(string, object)> ps = null) { using var c = Cmd(sql, ps); return c.ExecuteScalar(); }

    static void Error(TdsOut o, Exception e)
    {
        if (e is not MySqlException) Console.Error.WriteLine(e);
        o.Err(e is MySqlException { Number: > 0 } m ? m.Number : 50000, e.Message);
    }

    public void Reset() { try { if (db?.State == ConnectionState.Open) NonQuery("ROLLBACK"); } catch { } }

    // ---------------- batches ----------------

    public void Batch(string sql, TdsOut o) => o.Done(DoneTok, Run(sql, null, o, DoneTok) ? 0 : TdsOut.Error, 0, 0);

    // Runs T-SQL text with parameters; false (ERROR token written) when a statement failed.
    bool Run(string sql, List<(string name, object value)> ps, TdsOut o, int done)
    {
        Func<string, string> param = ps is { Count: > 0 } ? n => ps.FirstOrDefault(p => string.Equals(p.name, n, StringComparison.OrdinalIgnoreCase)).name : null;
        stop = false;
        try { return Run(TSql.Parse(sql), ps, param, o, done); }
        catch (Exception e) { Error(o, e); return false; }
    }

    bool Run(List<Node> nodes, List<(string, object)> ps, Func<string, string> param, TdsOut o, int done)
    {
        foreach (var node in nodes)
        {
            if (stop) return true;
            try
            {
                if (node is IfNode f)
                {
                    if (!Run(Convert.ToInt64(Scalar(TSql.Cond(f.Cond, param), ps)) == 1 ? f.Then : f.Else, ps, param, o, done)) return false;
                    continue;
                }
                var (sql, cmd) = TSql.Rewrite(((Stmt)node).T, param);
                if (sql == null) continue;
                if (sql == "RETURN") { stop = true; return true; }
                long rows = Results(Cmd(sql, ps), o, done);
                if (cmd != TSql.CmdSelect && rows >= 0) o.Done(done, TdsOut.More | TdsOut.Count, cmd, rows);
            }
            catch (Exception e) { Error(o, e); return false; }
        }
        return true;
    }

    // Runs a command and sends each result set (COLMETADATA, ROWs, DONE with MORE and the row count); gives rows affected.
    static long Results(MySqlCommand c, TdsOut o, int done)
    {
        using var _ = c;
        using var r = c.ExecuteReader();
        do
        {
            if (r.FieldCount == 0) continue;
            var cols = r.GetColumnSchema();
            var types = cols.Select(x => Map((MySqlDbColumn)x)).ToList();
            o.ColMetadata(cols.Select(x => x.ColumnName).ToList(), types);
            var vals = new object[types.Count]; long n = 0;
            for (; r.Read(); n++)
            {
                for (int i = 0; i < vals.Length; i++)
                    vals[i] = r.IsDBNull(i) || r.GetValue(i) is DateTime { Ticks: 0 } ? null : r.GetValue(i);   // zero date as NULL
                long mark = o.Mark;
                try { o.Row(types, vals); } catch { o.Rewind(mark); throw; }
            }
            o.Done(done, TdsOut.More | TdsOut.Count, TSql.CmdSelect, n);
        } while (r.NextResult());
        r.Close();
        return r.RecordsAffected;
    }

    static TdsType Map(MySqlDbColumn c)
    {
        long size = c.ColumnSize ?? 0;
        return c.ProviderType switch
        {
            MySqlDbType.Bool => TdsType.Bit(),
            MySqlDbType.Bit => size == 1 ? TdsType.Bit() : TdsType.Int(8),
            MySqlDbType.Byte or MySqlDbType.Int16 => TdsType.Int(2),
            MySqlDbType.UByte => TdsType.Int(1),
            MySqlDbType.UInt16 or MySqlDbType.Int24 or MySqlDbType.UInt24 or MySqlDbType.Int32 or MySqlDbType.Year => TdsType.Int(4),
            MySqlDbType.UInt32 or MySqlDbType.Int64 => TdsType.Int(8),
            MySqlDbType.UInt64 => TdsType.Dec(20, 0),
            MySqlDbType.Decimal or MySqlDbType.NewDecimal => TdsType.Dec(38, Math.Min(c.NumericScale ?? 0, 38)),
            MySqlDbType.Float or MySqlDbType.Double => TdsType.Float(),
            MySqlDbType.Date or MySqlDbType.DateTime or MySqlDbType.Timestamp or MySqlDbType.Newdate => TdsType.DateTime(),
            MySqlDbType.TinyBlob or MySqlDbType.Blob or MySqlDbType.MediumBlob or MySqlDbType.LongBlob or MySqlDbType.Geometry => TdsType.VarBinary(0),
            MySqlDbType.Binary or MySqlDbType.VarBinary => TdsType.VarBinary(size),
            MySqlDbType.Text or MySqlDbType.MediumText or MySqlDbType.LongText or MySqlDbType.JSON => TdsType.NVarChar(0),
            _ => TdsType.NVarChar(size == 0 ? 1 : size),
        };
    }

    // ---------------- RPC ----------------

    public void Rpc(byte[] msg, TdsOut o)
    {
        var r = new TdsIn(msg); r.SkipAllHeaders();
        while (!r.Eof)
        {
            int len = r.U16(), procId = len == 0xFFFF ? r.U16() : 0;
            string name = len == 0xFFFF ? null : r.Str(len);
            r.U16();                                                           // option flags
            var ps = new List<RpcParam>();
            while (!r.Eof && r.Peek is not (0x80 or 0xFF))
            {
                var p = new RpcParam { Name = r.BVarChar(), Ordinal = ps.Count, Out = (r.U8() & 1) != 0 };
                p.Type = r.TypeInfo(); p.Value = r.Value(p.Type);
                ps.Add(p);
            }
            OneRpc(name, procId, ps, o);
            if (!r.Eof) r.U8();                                                 // 0x80 / 0xFF between batched RPCs
        }
    }

    static string Last(string name)
    {
        var n = new string((name ?? "").Where(c => c is not ('[' or ']' or '"' or '`')).ToArray()).Trim();
        return n[(n.LastIndexOf('.') + 1)..];
    }
    static bool Same(string a, string b) => string.Equals(a?.TrimStart('@'), b?.TrimStart('@'), StringComparison.OrdinalIgnoreCase);
    static bool Is(string a, string b) => a.StartsWith(b, StringComparison.OrdinalIgnoreCase);

    void OneRpc(string name, int procId, List<RpcParam> ps, TdsOut o)
    {
        string n = Last(name);
        bool ok;
        stop = false;
        if (procId == 10 || n.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            ok = ps.Count > 0 && Run(ps[0].Value as string ?? "", ps.Skip(2).Select(p => (p.Name, p.Value)).ToList(), o, DoneInProc);
            if (ok) Status(o, ps.Skip(2).Where(p => p.Out).Select(p => (p, p.Value)));
        }
        else if (Is(n, "sp_procedure_params")) ok = ProcParams(ps, o);
        else if (procId != 0 || Is(n, "sp_prep") || Is(n, "sp_execute") || Is(n, "sp_unprepare"))
        {
            o.Err(50000, $"The stand-in for SQL Server does not support {(procId != 0 ? "procedure id " + procId : n)} (do not call SqlCommand.Prepare)."); ok = false;
        }
        else if (name.Any(char.IsWhiteSpace)) { ok = Run(name, null, o, DoneInProc); if (ok) Status(o, []); }   // SQL text sent as a procedure name
        else ok = Call(n, ps, o);
        o.Done(DoneProc, ok ? 0 : TdsOut.Error, 0, 0);
    }

    // RETURNSTATUS 0, then a RETURNVALUE for each output parameter, with the caller's name and type.
    static void Status(TdsOut o, IEnumerable<(RpcParam p, object v)> outs)
    {
        o.U8(0x79); o.U32(0);
        foreach (var (p, v) in outs)
        {
            var t = p.Type;
            if (t.Id is not (0x26 or 0x68 or 0x6A or 0x6C) && !t.IsChar && !t.IsBin)   // other types come back as their nearest kin
                t = t.Id switch
                {
                    0x30 or 0x34 or 0x38 or 0x7F => TdsType.Int(t.MaxLen), 0x32 => TdsType.Bit(), 0x3B or 0x3E or 0x6D => TdsType.Float(),
                    0x3D or 0x3A or 0x6F or 0x28 or 0x29 or 0x2A or 0x2B => TdsType.DateTime(), 0x3C or 0x7A or 0x6E => TdsType.Dec(19, 4),
                    0x22 => TdsType.VarBinary(0), _ => TdsType.NVarChar(0),
                };
            if (t.Id is 0x6A or 0x6C && v != null && v is not string)          // keep the value's own scale
                try { t = TdsType.Dec(38, Math.Max((decimal.GetBits(Convert.ToDecimal(v))[3] >> 16) & 0xFF, t.Scale)); } catch { }
            o.U8(0xAC); o.U16(p.Ordinal); o.BVarChar(p.Name); o.U8(1); o.U32(0); o.U16(0); o.TypeInfo(t);
            long mark = o.Mark;
            try { o.Value(t, v); } catch { o.Rewind(mark); o.Value(t, null); }
            o.MaybeFlush();
        }
    }

    // The parameters of a MariaDB procedure in order (null if there is no such procedure), cached a few seconds.
    List<ProcParam> Proc(string name)
    {
        if (Procs.TryGetValue(name, out var hit) && DateTime.UtcNow - hit.at < TimeSpan.FromSeconds(10)) return hit.ps;
        using var c = Cmd(@"SELECT p.PARAMETER_NAME, p.PARAMETER_MODE, p.DATA_TYPE, p.CHARACTER_MAXIMUM_LENGTH, p.NUMERIC_PRECISION, p.NUMERIC_SCALE, p.DTD_IDENTIFIER
            FROM information_schema.ROUTINES r LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA
                AND p.SPECIFIC_NAME = r.ROUTINE_NAME AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0
            WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_TYPE = 'PROCEDURE' AND LOWER(r.ROUTINE_NAME) = LOWER(@__n)
            ORDER BY p.ORDINAL_POSITION", [("@__n", name)]);
        using var r = c.ExecuteReader();
        List<ProcParam> l = null;
        while (r.Read())
        {
            l ??= new();
            if (r.IsDBNull(0)) continue;
            int? I(int i) => r.IsDBNull(i) ? null : Convert.ToInt32(r.GetValue(i));
            l.Add(new ProcParam
            {
                Name = r.GetString(0), Mode = r.GetString(1).ToUpperInvariant(), DataType = r.GetString(2).ToLowerInvariant(),
                CharLen = r.IsDBNull(3) ? null : Convert.ToInt64(r.GetValue(3)), Prec = I(4), Scale = I(5), Dtd = r.GetString(6).ToLowerInvariant(),
            });
        }
        Procs[name] = (DateTime.UtcNow, l);
        return l;
    }

    // A named procedure: CALL name(args in the MariaDB procedure's order, NULL for those not sent), OUT values via session variables.
    bool Call(string name, List<RpcParam> ps, TdsOut o)
    {
        try
        {
            var pp = Proc(name);
            if (pp == null) { o.Err(2812, $"Could not find stored procedure '{name}'."); return false; }
            foreach (var p in ps.Where(p => p.Type.Id == 0xF3)) TvpTable(p);
            var args = new List<string>(); var vals = new List<(string, object)>(); var sets = new List<string>(); var outs = new List<(ProcParam p, string v)>();
            for (int k = 0; k < pp.Count; k++)
            {
                var mp = pp[k]; var cp = ps.FirstOrDefault(x => Same(x.Name, mp.Name) && x.Type.Id != 0xF3);
                if (cp != null) vals.Add(("@__a" + k, cp.Value));
                if (mp.Mode == "IN") { args.Add(cp == null ? "NULL" : "@__a" + k); continue; }
                outs.Add((mp, "@__o" + k)); args.Add("@__o" + k);
                sets.Add($"@__o{k} = " + (cp != null && mp.Mode == "INOUT" ? "@__a" + k : "NULL"));
            }
            if (sets.Count > 0) NonQuery("SET " + string.Join(", ", sets), vals);
            long rows = Results(Cmd($"CALL `{name.Replace("`", "")}`({string.Join(", ", args)})", vals), o, DoneInProc);
            var got = new List<(string name, object v)>();
            if (outs.Count > 0)
            {
                using var c = Cmd("SELECT " + string.Join(", ", outs.Select(x => x.v)), null);
                using var r = c.ExecuteReader();
                if (r.Read()) for (int i = 0; i < outs.Count; i++) got.Add((outs[i].p.Name, r.IsDBNull(i) ? null : r.GetValue(i)));
            }
            if (rows > 0) o.Done(DoneInProc, TdsOut.More | TdsOut.Count, 0xE0, rows);
            Status(o, ps.Where(p => p.Out).Select(p => (p, got.Any(g => Same(g.name, p.Name)) ? got.First(g => Same(g.name, p.Name)).v : p.Value)));
            return true;
        }
        catch (Exception e)
        {
            if (e is MySqlException { Number: 1305 or 1318 }) Procs.TryRemove(name, out _);   // procedure changed since it was cached
            Error(o, e); return false;
        }
    }

    // A table-valued parameter becomes a TEMPORARY TABLE named after the parameter (without the @), made anew per call.
    void TvpTable(RpcParam p)
    {
        string tbl = "`" + p.Name.TrimStart('@').Replace("`", "") + "`", type = Last(p.Type.TvpName).Replace("`", "");
        NonQuery($"DROP TEMPORARY TABLE IF EXISTS {tbl}");
        var known = KnownTvp.TryGetValue(type, out var def) ? def.Split(',').Select(x => x.Trim().Split(' ')[0]).ToList() : null;
        var cols = p.Type.Cols;
        if (cols.Count > 0)
            NonQuery($"CREATE TEMPORARY TABLE {tbl} (" + string.Join(", ", cols.Select((t, i) =>
            {
                string n = p.Type.ColNames[i];
                if (string.IsNullOrEmpty(n)) n = known?.Count == cols.Count ? known[i] : "Column" + (i + 1);
                return $"`{n.Replace("`", "")}` {Decl(t)}";
            })) + ")");
        else if (def != null) NonQuery($"CREATE TEMPORARY TABLE {tbl} ({def})");
        else throw new InvalidOperationException($"Table type '{type}' of parameter {p.Name} is unknown.");
        var rows = p.Value as List<object[]> ?? [];
        for (int s = 0; s < rows.Count; s += 500)
        {
            var vals = new List<(string, object)>();
            var tuples = rows.Skip(s).Take(500).Select((row, i) => "(" + string.Join(", ", row.Select((v, j) =>
            {
                vals.Add(($"@__t{i}_{j}", v)); return $"@__t{i}_{j}";
            })) + ")").ToList();
            NonQuery($"INSERT INTO {tbl} VALUES {string.Join(", ", tuples)}", vals);
        }
    }

    static string Decl(TdsType t) => t.Id switch
    {
        0x26 or 0x30 or 0x34 or 0x38 or 0x7F => t.MaxLen switch { 1 => "TINYINT UNSIGNED", 2 => "SMALLINT", 4 => "INT", _ => "BIGINT" },
        0x68 or 0x32 => "TINYINT(1)",
        0x6A or 0x6C => $"DECIMAL({Math.Min((int)t.Prec, 65)},{t.Scale})",
        0x6D or 0x3B or 0x3E => "DOUBLE",
        0x6E or 0x3C or 0x7A => "DECIMAL(19,4)",
        0x28 => "DATE", 0x29 => "TIME",
        0x6F or 0x3D or 0x3A or 0x2A or 0x2B => "DATETIME(6)",
        _ when t.IsChar => t.Plp ? "LONGTEXT" : $"VARCHAR({Math.Max(1, t.Unicode ? t.MaxLen / 2 : t.MaxLen)})",
        _ when t.IsBin && !t.Plp => $"VARBINARY({Math.Max(1, t.MaxLen)})",
        0x22 or 0xA5 or 0xAD => "LONGBLOB",
        _ => "LONGTEXT",
    };

    // sys.sp_procedure_params_100_managed, answered with the columns SqlCommandBuilder.DeriveParameters reads.
    bool ProcParams(List<RpcParam> ps, TdsOut o)
    {
        try
        {
            string proc = Last(ps.FirstOrDefault(p => Same(p.Name, "procedure_name"))?.Value as string);
            string only = ps.FirstOrDefault(p => Same(p.Name, "parameter_name"))?.Value as string;
            var pp = Proc(proc);
            TdsType S = TdsType.NVarChar(128), I2 = TdsType.Int(2), I4 = TdsType.Int(4);
            (string, TdsType)[] cols = [("PROCEDURE_NAME", S), ("PARAMETER_NAME", S), ("ORDINAL_POSITION", I2), ("PARAMETER_TYPE", I2), ("DATA_TYPE", I2),
                ("CHARACTER_MAXIMUM_LENGTH", I4), ("NUMERIC_PRECISION", I2), ("NUMERIC_SCALE", I2), ("TYPE_NAME", S), ("MANAGED_DATA_TYPE", I2)];
            var types = cols.Select(c => c.Item2).ToList();
            o.ColMetadata(cols.Select(c => c.Item1).ToList(), types);
            // PARAMETER_TYPE: 1 in, 2 in/out (SQL Server's OUTPUT), 4 return value; MANAGED_DATA_TYPE is the SqlDbType
            object[] Row(string pname, int ord, int dir, (int managed, int ole, string type, int? len, int? prec, int? scale) t) =>
                [proc, pname, ord, dir, t.ole, t.len, t.prec, t.scale, t.type, t.managed];
            var rows = pp == null ? [] : pp.Select((p, i) => Row("@" + p.Name, i + 1, p.Mode == "IN" ? 1 : 2, SqlTypeOf(p))).Prepend(Row("@RETURN_VALUE", 0, 4, (8, 3, "int", null, 10, 0))).ToList();
            rows = rows.Where(r => only == null || Same((string)r[1], only)).ToList();
            foreach (var r in rows) o.Row(types, r);
            o.Done(DoneInProc, TdsOut.More | TdsOut.Count, TSql.CmdSelect, rows.Count);
            Status(o, []);
            return true;
        }
        catch (Exception e) { Error(o, e); return false; }
    }

    static (int, int, string, int?, int?, int?) SqlTypeOf(ProcParam p)
    {
        int? len = p.CharLen is long l ? (int)Math.Min(l, int.MaxValue) : null;
        return p.DataType switch
        {
            "int" or "integer" or "mediumint" => (8, 3, "int", null, 10, 0),
            "bigint" => (0, 20, "bigint", null, 19, 0),
            "tinyint" when p.Dtd.StartsWith("tinyint(1)") => (2, 11, "bit", null, 1, 0),
            "smallint" or "tinyint" => (16, 2, "smallint", null, 5, 0),
            "bit" or "boolean" or "bool" => (2, 11, "bit", null, 1, 0),
            "decimal" or "numeric" => (5, 131, "decimal", null, Math.Min(p.Prec ?? 18, 38), Math.Min(p.Scale ?? 0, 38)),
            "float" or "double" or "real" => (6, 5, "float", null, 53, null),
            "date" or "datetime" or "timestamp" => (4, 135, "datetime", null, 23, 3),
            "binary" or "varbinary" => (21, 128, "varbinary", len > 8000 ? -1 : len, null, null),
            "tinyblob" or "blob" or "mediumblob" or "longblob" => (21, 128, "varbinary", -1, null, null),
            "char" or "varchar" => (12, 130, "nvarchar", len > 4000 ? -1 : len, null, null),
            _ => (12, 130, "nvarchar", -1, null, null),
        };
    }

    // ---------------- transaction manager requests (SqlConnection.BeginTransaction) ----------------

    public void Tm(byte[] msg, TdsOut o)
    {
        var r = new TdsIn(msg); r.SkipAllHeaders();
        int type = r.U16(); byte[] desc = TdsOut.BBytes(BitConverter.GetBytes(1L)), none = [0];
        try
        {
            if (type == 5) { NonQuery("START TRANSACTION"); o.EnvChange(8, desc, none); }
            else if (type == 6) NonQuery($"SAVEPOINT `{r.BVarChar()}`");
            else if (type is 7 or 8)
            {
                string name = r.BVarChar(); int flags = r.Eof ? 0 : r.U8();
                if (type == 8 && name != "") NonQuery($"ROLLBACK TO SAVEPOINT `{name}`");
                else
                {
                    NonQuery(type == 7 ? "COMMIT" : "ROLLBACK");
                    o.EnvChange(type == 7 ? 9 : 10, none, desc);
                    if ((flags & 1) != 0) { NonQuery("START TRANSACTION"); o.EnvChange(8, desc, none); }
                }
            }
            else throw new NotSupportedException($"Transaction request {type} is not supported.");
            o.Done(DoneTok, 0, 0, 0);
        }
        catch (Exception e) { Error(o, e); o.Done(DoneTok, TdsOut.Error, 0, 0); }
    }
}
