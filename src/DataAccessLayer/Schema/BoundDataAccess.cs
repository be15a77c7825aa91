/*
 * Binds one access-class instance to one connection, so callers pass only objects and conditions.
 * Every method forwards to that instance together with the stored connection. SaveObjects adds a
 * batch save that builds each item's match conditions from field/value mappings.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace BriraTor.DataAccessLayer.Schema
{
    public class DataAccess<TObjectDataAccess, TStint, TField, TObject> : IDisposable
       where TObjectDataAccess : DataAccess<TStint, TField, TObject>, new()
       where TStint : TStint<TField>, new()
       where TObject : new()

    {
        private IDataBase DBBase { get; set; } 

        private TObjectDataAccess Da { get; set; }

        public DataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;
            // Each wrapper gets a fresh access instance; it is disposed along with the wrapper,
            // but the connection is not.
            Da = new TObjectDataAccess();
        }

        public bool SaveObjects(Collection<TObject> objs,params (TField Field, Func<TObject, object> mapper)[] fieldMappings)
        {
            return SaveObjects(objs, null, fieldMappings);
        }
        public bool SaveObjects(Collection<TObject> objs, Func<TObject, bool, bool> Saved, params (TField Field, Func<TObject, object> mapper)[] fieldMappings)
        {
            // A null collection or no mappings returns false without touching the database; an
            // empty collection returns true.
            if (objs == null || fieldMappings == null || fieldMappings.Length == 0) return false;
            var ret = true;

            Action<TObject, bool> savedCallback = Saved == null
                ? delegate { }
                : delegate (TObject item, bool res) { ret &= Saved(item, res); };

            // One condition set serves every item. AddStint replaces the value of an existing
            // Equal condition on the same field, so each item overwrites the previous item's
            // values. DbType.Object leaves the type for the access class to settle.
            var stint = new TStint();

            foreach (var item in objs)
            {
                foreach (var fieldMapping in fieldMappings)
                {
                    stint.AddStint(fieldMapping.Field, fieldMapping.mapper(item), System.Data.DbType.Object);
                }
                var itemRet = Da.SaveObject(item, stint, DBBase);
                ret &= itemRet;

                // The callback receives this item's own result, and what it returns is also folded
                // into the result.
                savedCallback(item, itemRet);
            }
           
            // True only when every item saved and every callback returned true.
            return ret;
        }

        public bool SaveObject(TStint stint, TObject obj)
        {
            return Da.SaveObject(obj, stint, DBBase);
        }
        public bool CheckObject(TStint stint)
        {
            return Da.CheckObject(stint, DBBase);
        }
        public bool InserObject(TObject obj)
        {
            return Da.InserObject(obj, DBBase);
        }
        public bool UpdateObject(TObject obj)
        {
            return Da.UpdateObject(obj, DBBase);
        }
        public bool DeleteObject(TStint stint)
        {
            return Da.DeleteObject(stint, DBBase);
        }
        public TObject GetObject(TStint stint)
        {

            return Da.GetObject(stint, DBBase);
        }

        public Collection<TObject> GetObjects(TStint stint)
        {
            return Da.GetObjects(stint, DBBase);
        }

        public void Dispose()
        {
            Da.Dispose();
        }
    }
}
