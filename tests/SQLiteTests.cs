/*
 * Exercises TSQLite32 through IDataBase: creating a database file, running SQL with parameters,
 * reading rows through delegates, transactions, and splicing parameter values into the text. Each
 * test opens its own connection from TestDb, and the Insert and Count helpers run on it between
 * steps. The calls follow one order: set SelectText or UpDateText first, since assigning text
 * drops earlier parameters, then SetParameter, then an Execute or GetDataReader call. Failures
 * come back as return values such as -1, null or false, not as exceptions.
 */
using BriraTor;
using System.Collections;
using System.Data;
using Xunit;

namespace BriraTor.Tests
{
    public class SQLiteTests
    {
        /// <summary>
        /// Flags takes the same value as Id so the helper needs no extra argument; the assert
        /// expects exactly one affected row, so a duplicate or failed insert stops the test here.
        /// </summary>
        static void Insert(IDataBase DBBase, int Id, string Name)
        {
            DBBase.UpDateText = "insert into Item(Id, Name, Flags) values(@Id, @Name, @Flags)";
            DBBase.SetParameter("@Id", DbType.Int32, Id);
            DBBase.SetParameter("@Name", DbType.String, Name);
            DBBase.SetParameter("@Flags", DbType.Int32, Id);
            Assert.Equal(1, DBBase.ExecuteNonQuery());
        }

        /// <summary>
        /// SQLite returns count(*) as a 64-bit integer, hence the cast to long; a failed query
        /// gives null, and the cast would then throw.
        /// </summary>
        static long Count(IDataBase DBBase)
        {
            DBBase.SelectText = "select count(*) from Item";
            return (long)DBBase.ExecuteScalar();
        }

        // Job 1
        [Fact]
        public void NewFileMakesFoldersAndRunsOnCreateOnceWithTheConnectionOpen()
        {
            string FilePath = TestDb.NewPath();
            int Calls = 0;
            // Counts how often the create hook runs and makes a table through it; a DDL statement
            // affects no rows, so ExecuteNonQuery returning 0 is the success case and the hook
            // reports true.
            TSQLite32.onCreateDelegate OnCreate = DBBase =>
            {
                Calls++;
                DBBase.UpDateText = "create table T(A int)";
                return DBBase.ExecuteNonQuery() == 0;
            };

            using (TSQLite32 DBBase = new TSQLite32(FilePath, OnCreate))
            {
                // The first open of a new path sets IsCreate and calls the hook with the
                // connection already open, since the hook runs SQL on it.
                Assert.True(DBBase.IsCreate);
            }
            using (TSQLite32 DBBase = new TSQLite32(FilePath, OnCreate))
            {
                // Reopening the same file leaves IsCreate false, and the table the hook made is
                // still there with no rows.
                Assert.False(DBBase.IsCreate);
                DBBase.SelectText = "select count(*) from T";
                Assert.Equal(0L, DBBase.ExecuteScalar());
            }
            // One call over two opens: the hook runs only when the file is new.
            Assert.Equal(1, Calls);
        }

        // Job 2
        [Fact]
        public void RunsSqlWithParameters()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            Insert(DBBase, 1, "apple");
            // Parameters stay readable after the statement runs, until new text is assigned.
            Assert.Equal("apple", DBBase.GetParameter("@Name"));

            DBBase.SelectText = "select Id, Name from Item where Name = @Name";
            DBBase.SetParameter("@Name", DbType.String, "apple");
            // ExecuteScalar gives the first column of the first row, here the Id 1 as a long.
            Assert.Equal(1L, DBBase.ExecuteScalar());
            // IsHaveData is true when the current select, with its parameters, yields at least one
            // row.
            Assert.True(DBBase.IsHaveData());
            DataTable Rows = DBBase.ExecuteQuery();
            Assert.Equal("apple", Assert.Single(Rows.Rows.Cast<DataRow>())["Name"]);
            // ExecuteQueryNonData returns the result's columns in select order; only their names
            // are checked here.
            DataTable Columns = DBBase.ExecuteQueryNonData();
            Assert.Equal(new[] { "Id", "Name" }, Columns.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            DBBase.SetParameter("@Name", DbType.String, "pear");
            // Changing only the parameter value keeps the select text, so the same query now finds
            // no row.
            Assert.False(DBBase.IsHaveData());
        }

        [Fact]
        public void SqlErrorsAreLoggedAndReportedAsFailureValues()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            // A fresh Guid gives a table name that does not exist, so every statement below fails.
            string Missing = "Missing" + Guid.NewGuid().ToString("N");
            DBBase.UpDateText = "delete from " + Missing;
            // Each call reports failure by value: -1 for ExecuteNonQuery, null for the scalar and
            // both table calls, and false for IsHaveData.
            Assert.Equal(-1, DBBase.ExecuteNonQuery());
            DBBase.SelectText = "select * from " + Missing;
            Assert.Null(DBBase.ExecuteScalar());
            Assert.Null(DBBase.ExecuteQuery());
            Assert.Null(DBBase.ExecuteQueryNonData());
            Assert.False(DBBase.IsHaveData());
            // Failures are written to the IDataBase log with the method name and the SQL text.
            Assert.Contains("ExecuteNonQuery _# SQL : delete from " + Missing, TestDb.LogText("IDataBase"));
            Assert.Contains("ExecuteQuery _# SQL : select * from " + Missing, TestDb.LogText("IDataBase"));
        }

        [Fact]
        public void ParameterRules()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            DBBase.SelectText = "select @A";
            var First = DBBase.SetParameter("@A", DbType.Int32, 1);
            var Again = DBBase.SetParameter("@A", DbType.String, "2");
            // Setting a name that is already set returns the same parameter object, now holding
            // the new type and value, so no second @A is added.
            Assert.Same(First, Again);
            // The later string value wins, so the select returns "2" as text.
            Assert.Equal("2", DBBase.ExecuteScalar());

            // New text clears the parameters.
            DBBase.SelectText = "select 1";
            // An unknown name reads back as DBNull.Value rather than null.
            Assert.Equal(DBNull.Value, DBBase.GetParameter("@A"));
            DBBase.SetParameter("@A", DbType.Int32, 1);
            DBBase.UpDateText = "delete from Item";
            // UpDateText clears the parameters the same way SelectText does.
            Assert.Equal(DBNull.Value, DBBase.GetParameter("@A"));

            // DateTime parameters keep whole seconds only.
            var When = DBBase.SetParameter("@When", DbType.DateTime, new DateTime(2024, 3, 5, 10, 15, 30, 750));
            // The 750 milliseconds are dropped, leaving 10:15:30.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 30), When.Value);
            // DBNull.Value passes through unchanged.
            Assert.Equal(DBNull.Value, DBBase.SetParameter("@None", DbType.DateTime, DBNull.Value).Value);
        }

        // Job 3
        [Fact]
        public void GetDataReaderHandsRowsToTheDelegateSkippingTheFirstRows()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            Insert(DBBase, 1, "a");
            Insert(DBBase, 2, "b");
            Insert(DBBase, 3, "c");
            DBBase.SelectText = "select Name from Item order by Id";

            IDataBase.ExtractFromReader Extract = Reader =>
            {
                List<string> Names = new List<string>();
                while (Reader.Read()) Names.Add(Reader.GetString(0));
                return Names;
            };
            // With no skip count every row reaches the delegate, and the list it returns becomes
            // the result.
            Assert.Equal(new[] { "a", "b", "c" }, DBBase.GetDataReader(Extract).Cast<string>());
            // A skip count of 2 moves past the first two rows before the delegate reads, so of
            // three rows only the last remains.
            Assert.Equal(new[] { "c" }, DBBase.GetDataReader(Extract, 2).Cast<string>());

            void Collect(IDataReader Reader, object Context)
            {
                while (Reader.Read()) ((List<string>)Context).Add(Reader.GetString(0));
            }
            List<string> Filled = new List<string>();
            DBBase.GetDataReader(new IDataBase.FillObjectFromReader(Collect), Filled);
            // The fill form writes into the context object; called twice on one list, it first
            // adds all three names, then the two left after skipping one.
            DBBase.GetDataReader(new IDataBase.FillObjectFromReader(Collect), Filled, 1);
            Assert.Equal(new[] { "a", "b", "c", "b", "c" }, Filled);

            List<string> Processed = new List<string>();
            DBBase.GetDataReader(new IDataBase.ProcessLogicFromReader(Collect), Processed);
            // Skipping 3 of the 3 rows leaves the delegate nothing to read, so the second call
            // adds nothing.
            DBBase.GetDataReader(new IDataBase.ProcessLogicFromReader(Collect), Processed, 3);
            Assert.Equal(new[] { "a", "b", "c" }, Processed);
        }

        [Fact]
        public void AFailedReadLeavesTheNextReadWorking()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            IDataBase.ExtractFromReader Extract = Reader => new[] { Reader.Read() };
            bool Filled = false;
            IDataBase.FillObjectFromReader Fill = (Reader, Context) => Filled = Reader.Read();
            DBBase.SelectText = "select * from Missing";
            // On a failing select the extract form returns null.
            Assert.Null(DBBase.GetDataReader(Extract));
            DBBase.SelectText = "select 1";
            DBBase.GetDataReader(Fill, null);
            // The fill form returns nothing; the flag shows that the delegate ran and got a row.
            Assert.True(Filled);
            DBBase.SelectText = "select * from Missing";
            // A failing fill call gives no result to check; the point is that the next call still
            // reads its row.
            DBBase.GetDataReader(Fill, null);
            DBBase.SelectText = "select 1";
            Assert.Equal(new[] { true }, DBBase.GetDataReader(Extract));
        }

        // Job 4
        [Fact]
        public void TransactionsRollBackAndCommit()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            Assert.True(DBBase.BeginTransaction());
            Assert.True(DBBase.TransactionIsOpen);
            // A second BeginTransaction while one is open returns false and leaves the first one
            // open.
            Assert.False(DBBase.BeginTransaction());
            Insert(DBBase, 1, "a");
            DBBase.Rollback();
            Assert.False(DBBase.TransactionIsOpen);
            // The rolled-back insert is gone and TransactionIsOpen is cleared.
            Assert.Equal(0, Count(DBBase));

            Assert.True(DBBase.BeginTransaction());
            Insert(DBBase, 2, "b");
            DBBase.Commit();
            Assert.Equal(1, Count(DBBase));
        }

        [Fact]
        public void EveryCallAfterBeginTransactionRunsInsideIt()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            DBBase.BeginTransaction();
            DBBase.SelectText = "select Name from Item";
            // Reads after BeginTransaction run on the open transaction, so ExecuteQuery,
            // ExecuteQueryNonData and GetDataReader all work while it is open.
            Assert.Empty(DBBase.ExecuteQuery().Rows);
            Assert.NotNull(DBBase.ExecuteQueryNonData());
            int Rows = 0;
            DBBase.GetDataReader(new IDataBase.ProcessLogicFromReader((Reader, Context) => { while (Reader.Read()) Rows++; }), null);
            Assert.Equal(0, Rows);
            Insert(DBBase, 1, "a");
            DBBase.Rollback();
            // The insert made after the reads is undone with the rest, which shows they all shared
            // the transaction.
            Assert.Equal(0, Count(DBBase));
        }

        // Job 5
        [Fact]
        public void ReplaceCommandParamTextSplicesQuotedValues()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            Insert(DBBase, 1, "O'Brien");
            // With ReplaceCommandParamText on, each SetParameter writes its value into SelectText
            // in place of the name.
            DBBase.ReplaceCommandParamText = true;
            DBBase.SelectText = "select count(*) from Item where Name = @Name and (Id = @Id or Note = @Note )";
            DBBase.SetParameter("@Name", DbType.String, "O'Brien");
            DBBase.SetParameter("@Id", DbType.Int32, 1);
            DBBase.SetParameter("@Note", DbType.String, null);
            // Values are wrapped in single quotes with inner quotes doubled, the Int32 1 is quoted
            // as text too, and a null value becomes the bare word null.
            Assert.Equal("select count(*) from Item where Name = 'O''Brien' and (Id = '1' or Note = null )", DBBase.SelectText);
            // The spliced text still finds the single row through the name condition.
            Assert.Equal(1L, DBBase.ExecuteScalar());

            // A name at the very end of the text is spliced too, and not inside a longer name.
            DBBase.SelectText = "select count(*) from Item where Note = @N or Name = @Name";
            DBBase.SetParameter("@N", DbType.String, "x");
            DBBase.SetParameter("@Name", DbType.String, "O'Brien");
            // @N is replaced as a whole name without touching the start of @Name, and @Name is
            // replaced at the very end of the text.
            Assert.Equal("select count(*) from Item where Note = 'x' or Name = 'O''Brien'", DBBase.SelectText);

            // A value that holds another parameter's name is not searched again.
            DBBase.SelectText = "select count(*) from Item where Name = @A or Name = @B";
            DBBase.SetParameter("@A", DbType.String, "x @B y");
            DBBase.SetParameter("@B", DbType.String, "O'Brien");
            // The @B inside the value spliced for @A stays as written; only the @B that was
            // already in the text is replaced.
            Assert.Equal("select count(*) from Item where Name = 'x @B y' or Name = 'O''Brien'", DBBase.SelectText);
            // Only the second condition matches a row, so the count is 1.
            Assert.Equal(1L, DBBase.ExecuteScalar());
        }

        [Fact]
        public void ReplaceCommandParamTextWritesDBNullAsNull()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            DBBase.ReplaceCommandParamText = true;
            DBBase.SelectText = "select count(*) from Item where Note is @Note ";
            DBBase.SetParameter("@Note", DbType.String, DBNull.Value);
            // DBNull.Value is also written as the bare word null, which gives an "is null" test.
            Assert.Equal("select count(*) from Item where Note is null ", DBBase.SelectText);
        }
    }
}
