/*
 * Opens or creates the SQLite file named on the command line, or one under the temp folder, and
 * prints ItemStore's version. It then saves two items keyed by Id and prints each item's result.
 * It reads back the items whose Flags share a bit with 1, deletes Id 2 and prints how many rows
 * remain.
 */
using BriraTor;
using BriraTor.DataAccessLayer;
using BriraTor.DataAccessLayer.Schema;
using BriraTor.Example;
using System.Collections.ObjectModel;

// Usage: dotnet run --project example -- PATH_TO_DATABASE_FILE
string FilePath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "briratorexample", "example.db");

using TSQLite32 DBBase = new TSQLite32(FilePath);
using ItemStore Store = new ItemStore(DBBase);
Console.WriteLine("store version: " + Store.Version);

using var Items = new DataAccess<ItemDataAccess, TStint<ItemField>, ItemField, Item>(DBBase);
Collection<Item> NewItems = new Collection<Item>
{
    new Item { Id = 1, Name = "apple", Flags = 3, Created = DateTime.Now },
    new Item { Id = 2, Name = "banana", Flags = 4, Created = DateTime.Now, Note = "ripe" },
};
// Keyed by Id, each item is updated if its Id is already stored, else inserted, so running the
// program again on the same file succeeds.
bool Saved = Items.SaveObjects(NewItems, (item, ok) => { Console.WriteLine($"saved {item.Id} {item.Name}: {ok}"); return ok; }, (ItemField.Id, item => item.Id));
Console.WriteLine("all saved: " + Saved);

TStint<ItemField> Stint = new TStint<ItemField>();
// Contain tests shared bits: apple's Flags 3 has bit 1 set and is read, while banana's 4 does not
// and is skipped.
Stint.AddStint(ItemField.Flags, 1, StintType.Contain);
foreach (Item item in Items.GetObjects(Stint))
{
    Console.WriteLine($"read {item.Id} {item.Name} flags {item.Flags} note {item.Note ?? "(null)"}");
}

TStint<ItemField> Key = new TStint<ItemField>();
Key.AddStint(ItemField.Id, 2);
Console.WriteLine("deleted 2: " + Items.DeleteObject(Key));
// An empty stint selects every row.
Console.WriteLine("rows left: " + Items.GetObjects(new TStint<ItemField>()).Count);
