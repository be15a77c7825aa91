using BriraTor.DataAccessLayer;

namespace BriraTor.Example
{
    /// <summary>
    /// The caller's local store: version 1 of its schema holds the Item table.
    /// </summary>
    public class ItemStore : SQLiteDataAccess
    {
        public ItemStore(IDataBase DBBase) : base(DBBase)
        {
        }

        public string Version => DataBaseVersion;

        protected override void CheckDbVersion(IDataBase DBBase)
        {
            if (DataBaseVersion == "0")
            {
                DBBase.UpDateText = ItemDataAccess.CreateTableText;
                DBBase.ExecuteNonQuery();
                UpgradeDataBaseVersion("1");
            }
        }
    }
}
