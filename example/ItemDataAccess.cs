/*
 * Maps the Item table for the DataAccess base class, which builds the SQL and calls the overrides
 * here for each step. They add conditions, bind condition and row parameters, name the update key
 * and the data columns, and set the sort order. ExtractObjectFromReader then turns the returned
 * rows into Item objects. ItemField, Item, CreateTableText and both SetParameter overloads must
 * all list the same five columns.
 */
using BriraTor.DataAccessLayer;
using BriraTor.DataAccessLayer.Schema;
using System.Collections.ObjectModel;
using System.Data;

namespace BriraTor.Example
{
    /// <summary>
    /// The columns of the Item table; each member is spelled as its column.
    /// </summary>
    public enum ItemField { Id, Name, Flags, Created, Note }

    /// <summary>
    /// One row of the Item table.
    /// </summary>
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Flags { get; set; }
        public DateTime Created { get; set; }
        public string? Note { get; set; }
    }

    /// <summary>
    /// The caller's table mapper for the Item table, keyed by Id.
    /// </summary>
    public class ItemDataAccess : DataAccess<TStint<ItemField>, ItemField, Item>
    {
        /// <summary>
        /// Id is the primary key, so inserting an Id that is already stored fails; the tests rely
        /// on this when SaveObject or InserObject meet a taken Id.
        /// </summary>
        public const string CreateTableText = "create table Item(Id int not null primary key, Name nvarchar(50), Flags int, Created datetime, Note nvarchar(50))";

        public ItemDataAccess()
        {
            // The base class builds its select, insert, update and delete text against this table
            // name.
            TableName = "Item";
        }

        protected override void AddConds(BaseSqlBuilder SqlBuilder, TStint<ItemField> stint)
        {
            // Hands every condition to the base class's AddCond; this mapper adds no conditions of
            // its own.
            AddCond(SqlBuilder, stint);
        }

        protected override void SetParameter(IDataBase DBBase, TStint<ItemField> stint)
        {
            // Each field's conditions get their DbType before SetAllParameter binds them.
            // SetLikeParameter then binds the value of an AddStintLike condition, which is matched
            // against several fields.
            SetStintDbType(stint, ItemField.Id, DbType.Int32);
            SetStintDbType(stint, ItemField.Name, DbType.String);
            SetStintDbType(stint, ItemField.Flags, DbType.Int32);
            SetStintDbType(stint, ItemField.Created, DbType.DateTime);
            SetStintDbType(stint, ItemField.Note, DbType.String);
            SetAllParameter(DBBase, stint);
            SetLikeParameter(DBBase, stint);
        }

        protected override void SetParameter(IDataBase DBBase, Item obj)
        {
            DBBase.SetParameter(GetParamName(ItemField.Id), DbType.Int32, obj.Id);
            DBBase.SetParameter(GetParamName(ItemField.Name), DbType.String, obj.Name);
            DBBase.SetParameter(GetParamName(ItemField.Flags), DbType.Int32, obj.Flags);
            DBBase.SetParameter(GetParamName(ItemField.Created), DbType.DateTime, obj.Created);
            // A null Note is sent as DBNull.Value, because ADO.NET parameters take DBNull, not
            // null, for SQL NULL.
            DBBase.SetParameter(GetParamName(ItemField.Note), DbType.String, (object?)obj.Note ?? DBNull.Value);
        }

        protected override void AddUpdateKeyField(UpdateSqlBuilder SqlBuilder)
        {
            // The key goes into the where clause as Id = @old_Id, the form the builder test shows
            // for a key field.
            SqlBuilder.AddKeyField(GetFieldName(ItemField.Id));
        }

        protected override void SetUpdateKeyParameter(IDataBase DBBase, Item obj)
        {
            // The key parameter is bound from obj.Id. Id is also a data field, so an update sets
            // Id to the value it matched on and cannot change an item's Id.
            DBBase.SetParameter(GetKeyParamName(ItemField.Id), DbType.Int32, obj.Id);
        }

        protected override void AddDataField(UpdateSqlBuilder SqlBuilder)
        {
            // Every ItemField member, in declared order, becomes a data column. A new member
            // therefore needs a table column and a binding in SetParameter(Item).
            foreach (ItemField Field in Enum.GetValues<ItemField>())
            {
                SqlBuilder.AddDataField(GetFieldName(Field));
            }
        }

        protected override void AddOrderField(SelectSqlBuilder SqlBuilder)
        {
            // Rows come back ordered by Id; the tests compare lists in that order.
            SqlBuilder.AddOrder(GetFieldName(ItemField.Id));
        }

        public override Collection<Item> ExtractObjectFromReader(IDataReader Reader)
        {
            // Columns are read by name, not position. With no rows the result is an empty
            // collection, never null.
            Collection<Item> Items = new Collection<Item>();
            while (Reader.Read())
            {
                Items.Add(new Item
                {
                    Id = ToInt32(Reader["Id"]),
                    Name = ToString(Reader["Name"]),
                    Flags = ToInt32(Reader["Flags"]),
                    Created = ToDateTime(Reader["Created"]),
                    Note = ToString(Reader["Note"]),
                });
            }
            return Items;
        }
    }
}
