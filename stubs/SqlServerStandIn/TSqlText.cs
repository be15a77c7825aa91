// Part of the SQL Server stand-in (see TdsServer.cs), for machines without SQL Server: not the real server.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Splits T-SQL batches into statements and rewrites what SQLite spells otherwise.
    /// </summary>
    static class TSqlText
    {
        /// <summary>
        /// The statements of a batch: split at semicolons outside quotes, and around the SET
        /// options that SqlClient puts before and after a statement with no semicolon between.
        /// </summary>
        public static IEnumerable<string> Split(string Batch)
        {
            List<string> Pieces = new List<string>();
            StringBuilder Current = new StringBuilder();
            char Quote = '\0';
            foreach (char c in Batch + ";")
            {
                if (Quote != '\0')
                {
                    if (c == Quote) Quote = '\0';
                }
                else if (c == '\'' || c == '"') Quote = c;
                else if (c == '[') Quote = ']';
                else if (c == ';')
                {
                    Pieces.AddRange(Regex.Split(Current.ToString(), @"(\bSET\s+(?:FMTONLY|NO_BROWSETABLE)\s+(?:ON|OFF)\b)", RegexOptions.IgnoreCase));
                    Current.Clear();
                    continue;
                }
                Current.Append(c);
            }
            return Pieces.Select(p => p.Trim()).Where(p => p.Length > 0);
        }

        /// <summary>
        /// INFORMATION_SCHEMA.TABLES becomes SQLite's catalogue, and a + beside a string literal
        /// joins strings.
        /// </summary>
        public static string Translate(string Statement, string Catalog)
        {
            string Tables = "(select '" + Catalog.Replace("'", "''") + "' as TABLE_CATALOG, 'dbo' as TABLE_SCHEMA, name as TABLE_NAME,"
                + " case type when 'view' then 'VIEW' else 'BASE TABLE' end as TABLE_TYPE"
                + " from sqlite_master where type in ('table', 'view') and name not like 'sqlite%')";
            return Regex.Replace(Statement, @"'(?:[^']|'')*'|\bINFORMATION_SCHEMA\.TABLES\b|\+", m =>
            {
                if (m.Value.StartsWith('\''))
                    return m.Value;
                if (m.Value != "+")
                    return Tables;
                bool AfterLiteral = Statement.Substring(0, m.Index).TrimEnd().EndsWith('\'');
                bool BeforeLiteral = Statement.Substring(m.Index + 1).TrimStart().StartsWith('\'');
                return AfterLiteral || BeforeLiteral ? "||" : "+";
            }, RegexOptions.IgnoreCase);
        }
    }
}
