/*
 * Runs the same IDataBase calls against TMSDataBase, connected to a TdsServer on a loopback port.
 * xUnit builds a new instance for each test, so each test gets its own server, its own connection
 * and a fresh Item table, made from ItemDataAccess.CreateTableText in the constructor. Dispose
 * closes the connection before it stops the server. Insert and Count wrap the usual order of
 * setting text, setting parameters and executing, and the tests cover reading, transactions,
 * output parameters, schema listing and the ItemDataAccess mapper.
 */
using BriraTor;
using BriraTor.DataAccessLayer;
using BriraTor.Example;
using SqlServerStandIn;
using System.Data;
using System.Net;
using Xunit;

namespace BriraTor.Tests
{
    /// <summary>
    /// TMSDataBase against the SQL Server stand-in (stubs/SqlServerStandIn) on a free loopback port.
    /// </summary>
    public class SqlServerTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, which Server.Port reports once the server has
        /// started.
        /// </summary>
        private readonly TdsServer Server = new TdsServer(IPAddress.Loopback, 0);

        private readonly TMSDataBase DBBase;

        public SqlServerTests()
        {
            Server.Start();
            // Pooling=False keeps no pooled connection alive after DBBase.Dispose, and
            // Encrypt=False turns off TLS for this connection.
            DBBase = new TMSDataBase($"Server=127.0.0.1,{Server.Port};Database=Shop;User ID=sa;Password=any;Encrypt=False;Pooling=False");
            DBBase.UpDateText = ItemDataAccess.CreateTableText;
            DBBase.ExecuteNonQuery();
        }

        public void Dispose()
        {
            // Disposal runs in the reverse of the constructor's order, so the connection goes
            // before the server it talks to.
            DBBase.Dispose();
            Server.Dispose();
        }

        private void Insert(int Id, string Name)
        {
            DBBase.UpDateText = "insert into Item(Id, Name, Flags, Created) values(@Id, @Name, @Flags, @Created)";
            DBBase.SetParameter("@Id", DbType.Int32, Id);
            DBBase.SetParameter("@Name", DbType.String, Name);
            DBBase.SetParameter("@Flags", DbType.Int32, Id * 2);
            // A fixed whole-second time lets the read test compare Created exactly.
            DBBase.SetParameter("@Created", DbType.DateTime, new DateTime(2024, 3, 5, 10, 15, 30));
            Assert.Equal(1, DBBase.ExecuteNonQuery());
        }

        private object Count()
        {
            DBBase.SelectText = "select count(*) from Item";
            // SQL Server returns count(*) as an int, so callers compare it with int values, not
            // the long that SQLite gives.
            return DBBase.ExecuteScalar();
        }

        // Job 7
        [Fact]
        public void RunsTheSameCallsOnSqlServer()
        {
            Insert(1, "apple");
            DBBase.SelectText = "select Name from Item where Id = @Id";
            DBBase.SetParameter("@Id", DbType.Int32, 1);
            Assert.Equal("apple", DBBase.ExecuteScalar());
            Assert.True(DBBase.IsHaveData());

            DBBase.SelectText = "select Id, Name, Created, Note from Item where Name = @Name";
            DBBase.SetParameter("@Name", DbType.String, "apple");
            DataTable Rows = DBBase.ExecuteQuery();
            // Column types follow the table's SQL types, and the null Note comes back as
            // DBNull.Value in the row.
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(DateTime), typeof(string) }, Rows.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new object[] { 1, "apple", new DateTime(2024, 3, 5, 10, 15, 30), DBNull.Value }, Assert.Single(Rows.Rows.Cast<DataRow>()).ItemArray);
            DataTable Columns = DBBase.ExecuteQueryNonData();
            Assert.Equal(new[] { "Id", "Name", "Created", "Note" }, Columns.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // ExecuteQueryNonData gives the columns with no rows.
            Assert.Empty(Columns.Rows);

            Assert.True(DBBase.BeginTransaction());
            Insert(2, "pear");
            DBBase.Rollback();
            // Rollback drops the second insert and leaves one row; after the commit below there
            // are two.
            Assert.Equal(1, Count());
            Assert.True(DBBase.BeginTransaction());
            Insert(2, "pear");
            DBBase.Commit();
            Assert.Equal(2, Count());

            DBBase.UpDateText = "delete from Missing";
            // A failing statement returns -1.
            Assert.Equal(-1, DBBase.ExecuteNonQuery());
            // A failed read leaves the next reads their rows.
            DBBase.SelectText = "select * from Missing";
            Assert.Null(DBBase.ExecuteQuery());
            Assert.Equal(2, Count());
        }

        // Job 2 on SQL Server
        [Fact]
        public void OutputParametersGetTheValuesTheSqlSets()
        {
            Insert(1, "apple");
            Insert(2, "pear");
            DBBase.UpDateText = "set @Total = (select count(*) from Item); select @Total = @Total * 10 + Id from Item where Id = 1";
            // SetOutParameter declares @Total for the SQL to assign; no input value is passed.
            DBBase.SetOutParameter("@Total", DbType.Int32);
            DBBase.ExecuteNonQuery();
            // Traced: with two rows @Total is first 2, then 2 * 10 + 1 for the row with Id 1 gives
            // 21, which is read back after the statement runs.
            Assert.Equal(21, DBBase.GetParameter("@Total"));
        }

        [Fact]
        public void ConnectsByServerCatalogUserAndPasswordOverTls()
        {
            using TMSDataBase Encrypted = new TMSDataBase("localhost," + Server.Port, "Shop", "sa", "any");
            // This connection is built from server, catalog, user and password instead of a full
            // connection string, and without the shared connection's Encrypt=False; the test
            // expects it to reach the same Item table.
            Encrypted.UpDateText = "insert into Item(Id, Name) values(@Id, @Name)";
            Encrypted.SetParameter("@Id", DbType.Int32, 7);
            Encrypted.SetParameter("@Name", DbType.String, "plum");
            Assert.Equal(1, Encrypted.ExecuteNonQuery());
            Encrypted.SelectText = "select Name from Item";
            Assert.Equal("plum", Encrypted.ExecuteQuery().Rows[0]["Name"]);
        }

        // Job 6
        [Fact]
        public void ListsTheTables()
        {
            // GetSchema lists the tables one per row, with each name in TABLE_NAME.
            Assert.Contains("Item", DBBase.GetSchema().Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"]));
            Assert.True(DBBase.IsTableExist("Item"));
            // IsTableExist answers false for a table that is not there.
            Assert.False(DBBase.IsTableExist("Missing"));
        }

        // Job 10 on SQL Server
        [Fact]
        public void MapperSavesReadsWithLikeAndDeletes()
        {
            using ItemDataAccess Da = new ItemDataAccess();
            // A TStint holds conditions keyed by ItemField; with Id = 1 it serves as the key for
            // the save and the delete.
            TStint<ItemField> Key = new TStint<ItemField>();
            Key.AddStint(ItemField.Id, 1);
            // SaveObject gets the key of the row it stores, while InserObject gets none.
            Assert.True(Da.SaveObject(new Item { Id = 1, Name = "banana", Flags = 1, Created = DateTime.Today }, Key, DBBase));
            Assert.True(Da.InserObject(new Item { Id = 2, Name = "cherry", Flags = 2, Created = DateTime.Today }, DBBase));
            TStint<ItemField> Like = new TStint<ItemField>();
            Like.AddStint(ItemField.Name, "nan", StintType.Like);
            // StintType.Like matches the value anywhere in Name, so "nan" picks banana and not
            // cherry.
            Assert.Equal(new[] { "banana" }, Da.GetObjects(Like, DBBase).Select(i => i.Name));
            Assert.True(Da.DeleteObject(Key, DBBase));
            // An empty TStint has no conditions and returns every row; only Id 2 remains.
            Assert.Equal(new[] { 2 }, Da.GetObjects(new TStint<ItemField>(), DBBase).Select(i => i.Id));
        }
    }
}
