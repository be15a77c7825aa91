using System;
using System.Data;

namespace BriraTor.DbSchemaReader
{
    /// <summary>
    /// Reads the schema of a SQLite database from SQLite's own catalogue. It does not own the
    /// database: Dispose leaves it open for the caller.
    /// </summary>
    public class TSQLiteSchemaReader : IDisposable
    {
        private TSQLite32 DBBase { get; set; }

        public TSQLiteSchemaReader(TSQLite32 DBBase)
        {
            this.DBBase = DBBase;
        }

        /// <summary>
        /// Whether a table of this name exists in the database.
        /// </summary>
        public bool IsHaveTable(string TableName)
        {
            DBBase.SelectText = "select name from sqlite_master where type = 'table' and name = @TableName";
            DBBase.SetParameter("@TableName", DbType.String, TableName);
            return DBBase.IsHaveData();
        }

        public void Dispose()
        {
        }
    }
}
