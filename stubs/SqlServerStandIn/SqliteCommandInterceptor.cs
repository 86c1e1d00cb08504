// SQL Server stand-in (see README): SQLite through System.Data.SQLite.EF6 runs the T-SQL and the SQL Server functions
// that the program sends. This EF6 interceptor, registered in Web.config, rewrites each command before it runs, and
// registers the SQL Server functions the queries call as SQLite functions.
using System;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace SolneLia.Stubs
{
    public class SqliteCommandInterceptor : IDbCommandInterceptor
    {
        static SqliteCommandInterceptor()
        {
            SQLiteFunction.RegisterFunction(typeof(CharIndex2));
            SQLiteFunction.RegisterFunction(typeof(CharIndex3));
            SQLiteFunction.RegisterFunction(typeof(DateDiff));
        }

        /// <summary>T-SQL and EF SQL Server idioms in, SQLite out.</summary>
        public static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;", "PRAGMA read_uncommitted = 1;", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SET TRANSACTION ISOLATION LEVEL READ COMMITTED;", "PRAGMA read_uncommitted = 0;", RegexOptions.IgnoreCase);
            // SQLite has no row locks, so a locked row cannot be skipped: the lock query becomes the plain join.
            sql = Regex.Replace(sql, @"\s+WITH\s*\((NOLOCK|READPAST)\)", "", RegexOptions.IgnoreCase);
            // SQLite takes OFFSET ($skip without $top) only after a LIMIT.
            sql = Regex.Replace(sql, @"(?<!LIMIT\s+\S+\s+)(?<![\[""])\bOFFSET\b(?![\]""])", "LIMIT -1 OFFSET");
            sql = sql.Replace("last_rows_affected()", "changes()");
            return sql.Replace("BigCount(", "COUNT(");
        }

        private static void Rewrite(DbCommand command)
        {
            command.CommandText = Rewrite(command.CommandText);
            // System.Data.SQLite binds a decimal as text, which SQLite sorts after every number where no column affinity
            // converts it (COALESCE, SUM): SQL Server compares it as a number, so bind it as one.
            foreach (DbParameter parameter in command.Parameters)
            {
                if (parameter.Value is decimal value) { parameter.DbType = System.Data.DbType.Double; parameter.Value = (double)value; }
            }
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { Rewrite(command); }
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { Rewrite(command); }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { Rewrite(command); }
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }

    /// <summary>CHARINDEX(find, text): the 1-based position of find in text, 0 when absent (EF's string Contains/IndexOf).</summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class CharIndex2 : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return CharIndex3.Position(args[0], args[1], 1);
        }
    }

    /// <summary>CHARINDEX(find, text, start).</summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class CharIndex3 : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return Position(args[0], args[1], args[2] is DBNull ? 1 : Convert.ToInt64(args[2]));
        }

        internal static object Position(object find, object text, long start)
        {
            if (find is DBNull || text is DBNull) { return DBNull.Value; }
            string value = Convert.ToString(text);
            int from = (int)Math.Max(0, Math.Min(start - 1, value.Length));
            return (long)(value.IndexOf(Convert.ToString(find), from, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    /// <summary>DATEDIFF(datepart, start, end): the count of datepart boundaries crossed, as SQL Server counts them.</summary>
    [SQLiteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
    public class DateDiff : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[1] is DBNull || args[2] is DBNull) { return DBNull.Value; }
            DateTime start = Convert.ToDateTime(args[1]), end = Convert.ToDateTime(args[2]);
            switch (Convert.ToString(args[0]).ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return (long)(end.Year - start.Year);
                case "month": case "mm": case "m": return (long)((end.Year - start.Year) * 12 + end.Month - start.Month);
                case "day": case "dd": case "d": return (long)(end.Date - start.Date).TotalDays;
                case "hour": case "hh": return (long)Math.Floor((end - start.Date).TotalHours) - (long)Math.Floor((start - start.Date).TotalHours);
                case "minute": case "mi": case "n": return (long)(Trim(end, TimeSpan.TicksPerMinute) - Trim(start, TimeSpan.TicksPerMinute)).TotalMinutes;
                default: return (long)(Trim(end, TimeSpan.TicksPerSecond) - Trim(start, TimeSpan.TicksPerSecond)).TotalSeconds;
            }
        }

        private static DateTime Trim(DateTime value, long ticks)
        {
            return new DateTime(value.Ticks - value.Ticks % ticks);
        }
    }
}
