/*
 * Tests the data access layer from three sides. The first checks the SQL text the select and
 * update builders produce. The second checks how a TStint adds, names, replaces and removes
 * conditions. The third uses databases from TestDb.WithItems to run the Item mapper and the
 * database-bound DataAccess wrapper as they save, read, check and delete rows. Each fact opens its
 * own database and disposes of it when done.
 */
using BriraTor;
using BriraTor.Data.SqlBuilder;
using BriraTor.DataAccessLayer;
using BriraTor.DataAccessLayer.Schema;
using BriraTor.Example;
using System.Collections.ObjectModel;
using System.Data;
using Xunit;

namespace BriraTor.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// Reaches the builders that InteSqlBuilder keeps for its subclasses.
        /// </summary>
        class Builder : InteSqlBuilder
        {
            public string[] Texts()
            {
                SelectSqlBuilder Select = CreateSelectBuilder("T");
                Select.AddDataField("A");
                // AddCond gives 0 for a new condition and -1 for the same text again, and the
                // duplicate does not appear twice in the SQL.
                Assert.Equal(0, Select.AddCond("A > 1"));
                Assert.Equal(-1, Select.AddCond("A > 1"));
                // A key field becomes the condition K = @old_K, which comes before the other
                // conditions in the where clause.
                Select.AddKeyField("K");
                Select.AddGroup("A");
                Select.AddOrder("A");
                UpdateSqlBuilder Update = CreateUpdateSqlBuilder("T");
                Update.AddDataField("A");
                Update.AddDataField("B");
                Update.AddKeyField("K");
                // The order matters: the text from GetParamName is at index 6, which the
                // ParamCharacter check reads.
                return new[]
                {
                    Select.GetSelectSqlText("distinct"), Select.GetQueryCountSqlText(), Update.GetInsertSqlText(),
                    Update.GetUpdateSqlText(), Update.GetDeleteSqlText(), Update.GetParamter("K"),
                    GetParamName(ItemField.Name), GetKeyParamName(ItemField.Name),
                };
            }
        }

        static Item NewItem(int Id, string Name, int Flags, string? Note = null)
        {
            // Created's day of the month is the Id, so Id must lie between 1 and 31, or the
            // DateTime constructor throws.
            return new Item { Id = Id, Name = Name, Flags = Flags, Created = new DateTime(2024, 3, Id, 8, 0, 0), Note = Note };
        }

        /// <summary>
        /// One condition, by default an equality that is case-sensitive.
        /// </summary>
        static TStint<ItemField> Stint(ItemField Field, object Value, StintType SType = StintType.Equal, IgnoreCase Case = IgnoreCase.none)
        {
            TStint<ItemField> Stints = new TStint<ItemField>();
            Stints.AddStint(Field, Value, SType, Case);
            return Stints;
        }

        // Job 8
        [Fact]
        public void BuildsSqlText()
        {
            // The count query wraps the select without its order by, as a subquery named
            // QueryCount. Update and delete match on the key's old_ parameter, while the new
            // values use the plain names.
            Assert.Equal(new[]
            {
                "select distinct A from T where (K = @old_K) and (A > 1) group by A order by A",
                "select count(*) from (select A from T where (K = @old_K) and (A > 1) group by A) QueryCount",
                "insert into T(A,B)values(@A,@B)",
                "update T set A = @A,B = @B where (K = @old_K)",
                "Delete from T where (K = @old_K)",
                "@old_K", "@Name", "@old_Name",
            }, new Builder().Texts());
            // ParamCharacter replaces the @ that starts each parameter name.
            Assert.Equal(":Name", new Builder { ParamCharacter = ":" }.Texts()[6]);
        }

        // Job 9
        [Fact]
        public void StintAddsFindsReplacesAndRemovesConditions()
        {
            TStint<ItemField> Stints = new TStint<ItemField>();
            Stints.AddStint(ItemField.Name, "a", DbType.String);
            // Adding the same field and condition type again keeps one condition. It takes the new
            // value but keeps the first DbType, so the stint holds "b" as a String.
            Stints.AddStint(ItemField.Name, "b", DbType.Int32);
            TStintValue<ItemField> Found = Stints[ItemField.Name, StintType.Equal];
            Assert.Single(Stints);
            Assert.Equal(("Name", "b", DbType.String), (Found.StintID, Found.SValue, Found.DataType));

            // A second condition on the same field gets its own ID, so its own parameter.
            Stints.AddStint(ItemField.Name, "c", StintType.Not);
            Assert.Equal("Stint1", Stints[ItemField.Name, StintType.Not].StintID);
            Assert.True(Stints.HasStint(ItemField.Name, StintType.Not));
            Assert.False(Stints.HasStint(ItemField.Flags));

            Stints.AddStintLike("x", ItemField.Name, ItemField.Note);
            TStintValue<ItemField> Like = (TStintValue<ItemField>)((System.Collections.IList)Stints)[2];
            Assert.Equal(("Stint2", true, StintType.Like), (Like.StintID, Like.isLike, Like.SType));
            Assert.Equal(new[] { ItemField.Name, ItemField.Note }, Like.LikeFields);

            // Setting the indexer adds a condition when none matches; setting it to null removes
            // one.
            Stints[ItemField.Flags, StintType.More] = new TStintValue<ItemField>("F", ItemField.Flags, StintType.More, 1, DbType.Int32, IgnoreCase.none);
            Stints[ItemField.Name, StintType.Equal] = null;
            // Three remain: Name with Not, the Like condition, and Flags with More.
            Assert.Equal(3, Stints.Count);
            Assert.Null(Stints[ItemField.Name, StintType.Equal]);
            Stints.EmptyStint();
            Assert.Empty(Stints);

            // After a removal, a further condition type on a field still gets an ID no other holds.
            Stints.AddStint(ItemField.Name, "a");
            Stints.AddStint(ItemField.Flags, 1);
            Stints.AddStint(ItemField.Name, "b", StintType.Not);
            Stints[ItemField.Flags, StintType.Equal] = null;
            Stints.AddStint(ItemField.Name, "c", StintType.Less);
            // Name keeps its own name as ID, and Name with Not takes Stint2. When Flags is removed
            // the count falls to 2, yet Name with Less gets Stint3, not the Stint2 already held.
            Assert.Equal(new[] { "Name", "Stint2", "Stint3" }, Stints.Cast<TStintValue<ItemField>>().Select(Value => Value.StintID));
        }

        // Job 10
        [Fact]
        public void MapperSavesChecksReadsAndDeletes()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            using ItemDataAccess Da = new ItemDataAccess();
            Assert.True(Da.InserObject(NewItem(1, "apple", 1), DBBase));
            // No row has Id 2, so SaveObject inserts it.
            Assert.True(Da.SaveObject(NewItem(2, "pear", 2), Stint(ItemField.Id, 2), DBBase));
            Assert.True(Da.UpdateObject(NewItem(1, "plum", 1, "ripe"), DBBase));
            Assert.True(Da.CheckObject(Stint(ItemField.Name, "plum"), DBBase));

            Item One = Da.GetObject(Stint(ItemField.Id, 1), DBBase);
            Assert.Equal(("plum", "ripe", new DateTime(2024, 3, 1, 8, 0, 0)), (One.Name, One.Note, One.Created));
            // An empty stint returns every row, in Id order.
            Assert.Equal(new[] { 1, 2 }, Da.GetObjects(new TStint<ItemField>(), DBBase).Select(i => i.Id));

            Assert.True(Da.DeleteObject(Stint(ItemField.Id, 1), DBBase));
            // GetObject gives null when no row matches.
            Assert.Null(Da.GetObject(Stint(ItemField.Id, 1), DBBase));
            Assert.False(Da.CheckObject(Stint(ItemField.Name, "plum"), DBBase));
        }

        [Fact]
        public void SaveObjectUpdatesAMatchAndInsertsOtherwise()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            using ItemDataAccess Da = new ItemDataAccess();
            Assert.True(Da.SaveObject(NewItem(1, "apple", 1), Stint(ItemField.Id, 1), DBBase));
            Assert.True(Da.SaveObject(NewItem(1, "plum", 1), Stint(ItemField.Id, 1), DBBase));
            Assert.Equal("plum", Assert.Single(Da.GetObjects(new TStint<ItemField>(), DBBase)).Name);
            // A duplicate key fails the insert: false, not an exception.
            Assert.False(Da.InserObject(NewItem(1, "fig", 1), DBBase));
        }

        [Fact]
        public void EveryConditionTypeSelectsItsRows()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            using ItemDataAccess Da = new ItemDataAccess();
            Da.InserObject(NewItem(1, "Apple", 6), DBBase);
            Da.InserObject(NewItem(2, "banana", 1, "ripe"), DBBase);
            Da.InserObject(NewItem(3, "cherry", 8, "Apple pie"), DBBase);
            int[] Ids(TStint<ItemField> Stints) => Da.GetObjects(Stints, DBBase).Select(i => i.Id).ToArray();

            Assert.Equal(new[] { 2 }, Ids(Stint(ItemField.Name, "banana")));
            Assert.Equal(new[] { 1, 3 }, Ids(Stint(ItemField.Name, "banana", StintType.Not)));
            // With items holding Flags 6, 1 and 8, More than 6 matches only 8, and Less matches
            // only 1.
            Assert.Equal(new[] { 3 }, Ids(Stint(ItemField.Flags, 6, StintType.More)));
            Assert.Equal(new[] { 2 }, Ids(Stint(ItemField.Flags, 6, StintType.Less)));
            Assert.Equal(new[] { 1, 3 }, Ids(Stint(ItemField.Flags, 6, StintType.MoreEqual)));
            Assert.Equal(new[] { 1, 2 }, Ids(Stint(ItemField.Flags, 6, StintType.LessEqual)));
            // Contain tests shared bits: 6 AND 2 is nonzero, while 1 AND 2 and 8 AND 2 are zero.
            Assert.Equal(new[] { 1 }, Ids(Stint(ItemField.Flags, 2, StintType.Contain)));
            Assert.Equal(new[] { 2, 3 }, Ids(Stint(ItemField.Flags, 2, StintType.notContain)));
            Assert.Equal(new[] { 1 }, Ids(Stint(ItemField.Name, "APPLE", StintType.Equal, IgnoreCase.Ignore)));
            // Without IgnoreCase, Equal is case-sensitive, so "APPLE" does not match "Apple".
            Assert.Empty(Ids(Stint(ItemField.Name, "APPLE")));
            // A DBNull value matches the row whose Note is NULL, and with Not it matches the other
            // rows.
            Assert.Equal(new[] { 1 }, Ids(Stint(ItemField.Note, DBNull.Value)));
            Assert.Equal(new[] { 2, 3 }, Ids(Stint(ItemField.Note, DBNull.Value, StintType.Not)));

            TStint<ItemField> Like = new TStint<ItemField>();
            Like.AddStintLike("ppl", ItemField.Name, ItemField.Note);
            // "ppl" is found in item 1's Name and in item 3's Note.
            Assert.Equal(new[] { 1, 3 }, Ids(Like));
            Like.AddStint(ItemField.Flags, 4, StintType.Contain);
            // The added Contain holds together with the Like: 6 AND 4 is nonzero, while 8 AND 4 is
            // zero.
            Assert.Equal(new[] { 1 }, Ids(Like));

            // After a removal, a new condition still gets a parameter of its own.
            TStint<ItemField> Removed = Stint(ItemField.Name, "fig");
            Removed.AddStint(ItemField.Name, "Apple", StintType.Not);
            Removed[ItemField.Name, StintType.Equal] = null;
            Removed.AddStintLike("e", ItemField.Name);
            // The Equal on "fig" is removed. What remains is Name not "Apple" and Name containing
            // "e", which leaves only "cherry".
            Assert.Equal(new[] { 3 }, Ids(Removed));
        }

        // Job 11
        [Fact]
        public void BoundMapperSavesAListByKeyAndReportsEachItem()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            using var Items = new DataAccess<ItemDataAccess, TStint<ItemField>, ItemField, Item>(DBBase);
            List<(int, bool)> Reported = new List<(int, bool)>();
            Collection<Item> List = new Collection<Item> { NewItem(1, "apple", 1), NewItem(2, "pear", 2) };
            // The callback runs once for each item with that item's result; keyed by Id, both
            // items are new and inserted.
            Assert.True(Items.SaveObjects(List, (item, ok) => { Reported.Add((item.Id, ok)); return true; }, (ItemField.Id, item => item.Id)));
            List[0].Name = "plum";
            // With the same key, item 1 is now updated to "plum". This call has no callback, so
            // Reported keeps its two entries.
            Assert.True(Items.SaveObjects(List, (ItemField.Id, item => item.Id)));
            Assert.Equal(new[] { (1, true), (2, true) }, Reported);
            Assert.Equal(new[] { "plum", "pear" }, Items.GetObjects(new TStint<ItemField>()).Select(i => i.Name));
            // Given no key, saving items whose Ids are already stored returns false.
            Assert.False(Items.SaveObjects(List));

            Assert.True(Items.InserObject(NewItem(3, "fig", 3)));
            Assert.True(Items.UpdateObject(NewItem(3, "kiwi", 3)));
            // The bound SaveObject takes the stint first and then the item, the reverse of the
            // mapper's SaveObject.
            Assert.True(Items.SaveObject(Stint(ItemField.Id, 4), NewItem(4, "lime", 4)));
            Assert.True(Items.CheckObject(Stint(ItemField.Name, "kiwi")));
            Assert.True(Items.DeleteObject(Stint(ItemField.Id, 3)));
            Assert.Null(Items.GetObject(Stint(ItemField.Id, 3)));
            Assert.Equal("lime", Items.GetObject(Stint(ItemField.Id, 4)).Name);
        }

        [Fact]
        public void SaveObjectsReportsEachItemsOwnResult()
        {
            using TSQLite32 DBBase = TestDb.WithItems();
            using var Items = new DataAccess<ItemDataAccess, TStint<ItemField>, ItemField, Item>(DBBase);
            Items.InserObject(NewItem(1, "apple", 1));
            List<(int, bool)> Reported = new List<(int, bool)>();
            // Keyed by name, the first item is inserted again under a taken Id and fails.
            Collection<Item> List = new Collection<Item> { NewItem(1, "plum", 1), NewItem(2, "pear", 2) };
            // Keyed by Name, no row holds "plum", so item 1 is inserted under the taken Id and
            // fails, while "pear" succeeds. The call returns false even though the callback
            // returns true.
            Assert.False(Items.SaveObjects(List, (item, ok) => { Reported.Add((item.Id, ok)); return true; }, (ItemField.Name, item => item.Name)));
            Assert.Equal(new[] { (1, false), (2, true) }, Reported);
        }
    }
}
