// Stand-in for SQL Server: rewrites the few T-SQL forms that the callers send and PostgreSQL does not
// take. Everything else goes to PostgreSQL as it is; tsql.sql adds ISNULL, STUFF and + on text.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class TSql
{
    const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

    public static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\s+WITH\s*\(\s*NOLOCK\s*\)", "", Options);
        sql = Regex.Replace(sql, @"(?:(?:\[[^\]]*\]|\w+)\.)?\bdbo\.", "", Options);
        sql = ConvertToCast(sql);
        return Regex.Replace(sql,
            @"\(\s*SELECT\s+DISTINCT\s+(.+?)\s+FROM\s+(.+?)\s+FOR\s+XML\s+PATH\s*\(\s*''\s*\)\s*,\s*TYPE\s*\)\s*\.value\s*\(\s*'\.'\s*,\s*'Nvarchar\(MAX\)'\s*\)",
            "(SELECT string_agg(DISTINCT $1, '') FROM $2)", Options);
    }

    /// <summary>CONVERT(type, expr) becomes CAST(expr AS type).</summary>
    static string ConvertToCast(string sql)
    {
        var match = Regex.Match(sql, @"\bCONVERT\s*\(", Options);
        while (match.Success)
        {
            int start = match.Index + match.Length, depth = 0, comma = -1, end = start;
            for (; end < sql.Length; end++)
            {
                char c = sql[end];
                if (c == '\'') end = sql.IndexOf('\'', end + 1);
                else if (c == '(') depth++;
                else if (c == ')' && depth-- == 0) break;
                else if (c == ',' && depth == 0 && comma < 0) comma = end;
            }
            if (comma < 0 || end >= sql.Length) break;
            string cast = "CAST(" + sql[(comma + 1)..end].Trim() + " AS " + sql[start..comma].Trim() + ")";
            sql = sql[..match.Index] + cast + sql[(end + 1)..];
            match = Regex.Match(sql, @"\bCONVERT\s*\(", Options);
        }
        return sql;
    }
}
