/*
 * Checks the DBInfo table in which SQLiteDataAccess stores keep their version values. The first
 * ItemStore on a new file writes Version=1 and makes the Item table, and later opens read that
 * version back. UpgradingStore overrides CheckDbVersion so that opening a version 1 file moves it
 * to version 2 and sets the default data version. The tests then read both the DBInfo rows and the
 * store's version fields.
 */
using BriraTor;
using BriraTor.DataAccessLayer;
using BriraTor.Example;
using Xunit;

namespace BriraTor.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// A store whose upgrade to version 2 also stores default data version 7.
        /// </summary>
        class UpgradingStore : SQLiteDataAccess
        {
            public UpgradingStore(IDataBase DBBase) : base(DBBase)
            {
            }

            /// <summary>
            /// Exposes the protected version fields so a test can compare both at once.
            /// </summary>
            public (string, string) Versions => (DataBaseVersion, DataDefaultVersion);

            /// <summary>
            /// The tests see the upgrade right after construction, so the base runs this while the
            /// store is being built.
            /// </summary>
            protected override void CheckDbVersion(IDataBase DBBase)
            {
                // Only a version 1 database is upgraded, so once the version is 2 this changes
                // nothing.
                if (DataBaseVersion == "1")
                {
                    UpgradeDataBaseVersion("2");
                    UpgradeDefaultDataVersion("7");
                }
            }
        }

        static string[] InfoRows(IDataBase DBBase)
        {
            DBBase.SelectText = "select InfoName, InfoValue from DBInfo order by InfoName";
            // Each row becomes name=value, ordered by InfoName, so the expected arrays are sorted.
            return DBBase.ExecuteQuery().Rows.Cast<System.Data.DataRow>().Select(r => r[0] + "=" + r[1]).ToArray();
        }

        // Job 12
        [Fact]
        public void StoreMakesDBInfoOnFirstOpenAndReadsItsVersionAfter()
        {
            string FilePath = TestDb.NewPath();
            using (TSQLite32 DBBase = new TSQLite32(FilePath))
            using (ItemStore Store = new ItemStore(DBBase))
            {
                Assert.Equal("1", Store.Version);
                // The first open leaves a single DBInfo row.
                Assert.Equal(new[] { "Version=1" }, InfoRows(DBBase));
            }
            using (TSQLite32 DBBase = new TSQLite32(FilePath))
            using (ItemStore Store = new ItemStore(DBBase))
            {
                Assert.Equal("1", Store.Version);
                DBBase.SelectText = "select count(*) from Item";
                // The Item table made on the first open is still there and empty.
                Assert.Equal(0L, DBBase.ExecuteScalar());
            }
        }

        [Fact]
        public void UpgradesUpdateTheDBInfoRowsOnceTheyExist()
        {
            using TSQLite32 DBBase = new TSQLite32(TestDb.NewPath());
            // This store sets up a version 1 file to upgrade; DBBase stays usable after the store
            // is disposed, because the next store reuses it.
            new ItemStore(DBBase).Dispose();
            using UpgradingStore Store = new UpgradingStore(DBBase);
            // Both rows are stored, and DEFAULTDATA sorts before Version in the query's order.
            Assert.Equal(new[] { "DEFAULTDATA=7", "Version=2" }, InfoRows(DBBase));
        }

        [Fact]
        public void EachUpgradeSetsItsOwnVersion()
        {
            using TSQLite32 DBBase = new TSQLite32(TestDb.NewPath());
            new ItemStore(DBBase).Dispose();
            using UpgradingStore Store = new UpgradingStore(DBBase);
            // The fields hold the new values too, each set by its own upgrade call.
            Assert.Equal(("2", "7"), Store.Versions);
        }
    }
}
