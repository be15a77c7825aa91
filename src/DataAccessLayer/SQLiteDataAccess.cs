/*
 * Keeps a DBInfo key/value table in an SQLite database and uses it to track a schema version and a
 * default-data version. The constructor makes sure the table exists, loads both stored versions
 * into properties, then hands control to the subclass's CheckDbVersion. CheckDbVersion can record
 * new versions through the upgrade methods, which write through SaveDBInfo; that updates the row,
 * or inserts it when missing.
 */
using BriraTor.Data.SqlBuilder;
using BriraTor.DbSchemaReader;
using System;
using System.Data;

namespace BriraTor.DataAccessLayer
{
    public abstract class SQLiteDataAccess : InteSqlBuilder, IDisposable
    {
        /// <summary>
        /// Opens the file as a TSQLite32 and then runs the same startup sequence as the IDataBase
        /// constructor.
        /// </summary>
        public SQLiteDataAccess(string FilePath, TSQLite32.onCreateDelegate onCreate) : this(new TSQLite32(FilePath, onCreate))
        {
        }

        /// <summary>
        /// Called last in the constructor, after both stored versions are loaded, and before the
        /// derived class's constructor body has run.
        /// </summary>
        protected abstract void CheckDbVersion(IDataBase DBBase);


        protected string DataBaseVersion { get; set; } = "0";
        protected string CurrDBVersion { get; set; } = "0";
        protected string DataDefaultVersion { get; set; } = "0";
        protected string CurrDefaultVersion { get; set; } = "0";
        public void Dispose()
        {
        }

        /// <summary>
        /// The order matters: the DBInfo table must exist before either version is read, and
        /// CheckDbVersion then sees the values just read.
        /// </summary>
        public SQLiteDataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;

            CheckDBinfo();
            GetVersion();
            GetDefaultDataVersion();
            CheckDbVersion(DBBase);
        }

        protected bool CheckDBinfo()
        {
            bool ret = false;

            string strCreateDBInfo = "Create table[DBInfo]([InfoName] Varchar(100) NOT NULL,[InfoValue] Nvarchar(100) NOT NULL,Primary Key([InfoName]))";

            // The cast means DBBase must be a TSQLite32; any other IDataBase throws
            // InvalidCastException here.
            using (TSQLiteSchemaReader SReader = new TSQLiteSchemaReader((TSQLite32)DBBase))
            {
                if (!SReader.IsHaveTable("DBInfo"))
                {
                    DBBase.UpDateText = strCreateDBInfo;
                    DBBase.ExecuteNonQuery();
                }
                // Checked again after the create, so the result reports whether the table really
                // exists now.
                ret = SReader.IsHaveTable("DBInfo");
            }

            return ret;
        }

        protected void GetVersion()
        {
            SelectSqlBuilder SqlBuilder = new SelectSqlBuilder("DBInfo");
            SqlBuilder.AddCond("InfoName = 'Version'");
            SqlBuilder.AddDataField("InfoValue");
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");

            // Reads the InfoValue of the row whose InfoName is 'Version' as a single scalar.
            DataBaseVersion = ParentSys.ToString(DBBase.ExecuteScalar(), "0");
        }

        protected void GetDefaultDataVersion()
        {
            SelectSqlBuilder SqlBuilder = new SelectSqlBuilder("DBInfo");
            SqlBuilder.AddCond("InfoName = 'DEFAULTDATA'");
            SqlBuilder.AddDataField("InfoValue");
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");

            DataDefaultVersion = ParentSys.ToString(DBBase.ExecuteScalar(), "0");
        }

        protected void SaveDBInfo(string InfoName, string InfoValue)
        {
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder("DBInfo");
            SqlBuilder.AddKeyField("InfoName");
            SqlBuilder.AddDataField("InfoValue");
            DBBase.UpDateText = SqlBuilder.GetUpdateSqlText();
            DBBase.SetParameter("@old_InfoName", DbType.String, InfoName);
            DBBase.SetParameter("@InfoValue", DbType.String, InfoValue);

            if (DBBase.ExecuteNonQuery() > 0)
            {
                // Only the property of the saved name takes the new value.
                if (InfoName == "Version") DataBaseVersion = InfoValue;
                else if (InfoName == "DEFAULTDATA") DataDefaultVersion = InfoValue;
            }
            else
            {
                // Added after the update text was built, so the insert text carries both InfoName
                // and InfoValue.
                SqlBuilder.AddDataField("InfoName");

                DBBase.UpDateText = SqlBuilder.GetInsertSqlText();
                DBBase.SetParameter("@InfoName", DbType.String, InfoName);
                DBBase.SetParameter("@InfoValue", DbType.String, InfoValue);

                if (DBBase.ExecuteNonQuery() > 0)
                {
                    if (InfoName == "Version") DataBaseVersion = InfoValue;
                    else if (InfoName == "DEFAULTDATA") DataDefaultVersion = InfoValue;
                }
            }
        }

        /// <summary>
        /// Stores sVersion under 'Version' and, when the write succeeds, also in DataBaseVersion.
        /// </summary>
        protected void UpgradeDataBaseVersion(string sVersion)
        {
            SaveDBInfo("Version", sVersion);
        }

        protected void UpgradeDefaultDataVersion(string sVersion)
        {
            SaveDBInfo("DEFAULTDATA", sVersion);
        }

    }
}
