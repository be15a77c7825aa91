/*
 * Generic base for table-level access: it turns a set of conditions (TStint) into SQL through the
 * builders and runs it on the IDataBase passed into each call. A subclass names the table and
 * supplies the abstract pieces: which conditions become WHERE text, which fields are written, and
 * how parameters and rows map to objects. The helpers here build condition text and parameters for
 * those pieces. Each public method copies the connection's ParamCharacter first, builds one
 * statement into SelectText or UpDateText, sets its parameters and only then executes.
 */
using BriraTor.Data.SqlBuilder;
using System;
using System.Data;

using System.Runtime;

namespace BriraTor.DataAccessLayer.Schema
{
    public abstract class DataAccess<TStint, TField, TObject> : InteSqlBuilder, IDbDataAccess<TStint, TObject>, IDisposable
        where TStint : IStint<TField>
        where TObject : new()
    {

        public int ResultCount { get; set; } = -1;

        /// <summary>
        /// Used as the table for every statement built here, so a subclass must set it before any
        /// call.
        /// </summary>
        protected string TableName { get; set; }

        protected DataAccess() { }
        public bool SaveObject(TObject obj, TStint stint, IDataBase DBBase)
        {
            // Copied before any builder is created, so the text built below uses the connection's
            // parameter character.
            ParamCharacter = DBBase.ParamCharacter;

            #region 判断是否已经存在
            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);
            AddConds(SqlBuilder, stint);
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");
            SetParameter(DBBase, stint);

            // Existence is judged by the conditions in stint, while the write is keyed by
            // AddUpdateKeyField and the object's values, so both must pick out the same row.
            bool IsExist = DBBase.IsHaveData();
            #endregion

            UpdateSqlBuilder KSqlBuilder = CreateUpdateSqlBuilder(TableName);
            AddUpdateKeyField(KSqlBuilder);
            AddDataField(KSqlBuilder);

            if (IsExist)
            {
                DBBase.UpDateText = KSqlBuilder.GetUpdateSqlText();
            }
            else
            {
                DBBase.UpDateText = KSqlBuilder.GetInsertSqlText();
            }

            SetUpdateKeyParameter(DBBase, obj);
            SetParameter(DBBase, obj);

            int ret = DBBase.ExecuteNonQuery();

            // Success means exactly one row changed; zero or several affected rows return false.
            return ret == 1;
        }

        public bool CheckObject(TStint stint, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;

            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);
            AddConds(SqlBuilder, stint);
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");
            SetParameter(DBBase, stint);

            return DBBase.IsHaveData();
        }

        public bool InserObject(TObject obj, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);
            AddDataField(SqlBuilder);

            // Virtual so a subclass can replace the insert text; by default it is the builder's
            // plain insert.
            GetInsertSqlText(SqlBuilder, DBBase);
            SetParameter(DBBase, obj);

            int ret = DBBase.ExecuteNonQuery();

            // Runs after the insert whatever the row count, letting a subclass copy values back
            // into obj; the base does nothing.
            SetOutProperties(DBBase, obj);

            return ret == 1;
        }

        protected virtual void GetInsertSqlText(UpdateSqlBuilder SqlBuilder, IDataBase DBBase)
        {
            DBBase.UpDateText = SqlBuilder.GetInsertSqlText();
        }

        public bool UpdateObject(TObject obj, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);
            AddUpdateKeyField(SqlBuilder);
            AddDataField(SqlBuilder);

            DBBase.UpDateText = SqlBuilder.GetUpdateSqlText();
            SetUpdateKeyParameter(DBBase, obj);
            SetParameter(DBBase, obj);

            int ret = DBBase.ExecuteNonQuery();

            return ret == 1;
        }

        public bool DeleteObject(TStint stint, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;
            UpdateSqlBuilder SqlBuilder = CreateUpdateSqlBuilder(TableName);
            AddConds(SqlBuilder, stint);
            DBBase.UpDateText = SqlBuilder.GetDeleteSqlText();
            SetParameter(DBBase, stint);

            // Any non-negative count counts as success, so a delete that matches no row still
            // returns true.
            return DBBase.ExecuteNonQuery() >= 0;
        }

        public TObject GetObject(TStint stint, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;

            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);
            AddConds(SqlBuilder, stint);
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");
            SetParameter(DBBase, stint);
            var ret = (System.Collections.ObjectModel.Collection<TObject>)DBBase.GetDataReader(ExtractObjectFromReader);

            // Unlike GetObjects, no ordering is added here, so with several matches the database
            // decides which one comes first; no match gives default(TObject).
            if (ret == null || ret.Count<1) return default;

            return ret[0];
        }
        public System.Collections.ObjectModel.Collection<TObject> GetObjects(TStint stint, IDataBase DBBase)
        {
            ParamCharacter = DBBase.ParamCharacter;

            SelectSqlBuilder SqlBuilder = CreateSelectBuilder(TableName);
            AddConds(SqlBuilder, stint);
            AddOrderField(SqlBuilder);
            DBBase.SelectText = SqlBuilder.GetSelectSqlText("");
            SetParameter(DBBase, stint);

            return (System.Collections.ObjectModel.Collection<TObject>)DBBase.GetDataReader(ExtractObjectFromReader);
        }

        /// <summary>
        /// Returns a format string in which {0} is the column and {1} the parameter. Only
        /// DBNull.Value counts as null; a C# null goes through the switch like any other value. For
        /// example, Equal with an ignorecase other than none, column Name and parameter p gives
        /// "lower(Name) = lower(p)".
        /// </summary>
        protected string GetStintTypeString(TStintValue<TField> StintVal)
        {
            string Stintstring = " = ";

            if (StintVal.SValue != DBNull.Value)
            {
                switch (StintVal.SType)
                {
                    case StintType.Equal:
                        Stintstring= (StintVal.ignorecase == IgnoreCase.none) ? "{0} = {1}" : "lower({0}) = lower({1})";
                        break;

                    case StintType.Not:
                        Stintstring = "{0} != {1}";
                        break;

                    case StintType.More:
                        Stintstring = "{0} > {1}";
                        break;

                    case StintType.Less:
                        Stintstring = "{0} < {1}";
                        break;

                    case StintType.MoreEqual:
                        Stintstring = "{0} >= {1}";
                        break;

                    case StintType.LessEqual:
                        Stintstring = "{0} <= {1}";
                        break;

                    case StintType.Contain:
                        // A bit-mask test: a column value of 6 and a parameter of 4 give 6 & 4 =
                        // 4, which is above 0, so the row matches; notContain needs 0.
                        Stintstring = "({0} & {1}) > 0";
                        break;

                    case StintType.notContain:
                        Stintstring = "({0} & {1}) = 0";
                        break;

                    case StintType.Like:
                        Stintstring = (StintVal.ignorecase == IgnoreCase.none)
                            ? "{0} like '%'+{1}+'%'"
                            : "lower({0}) like '%' + lower({1}) + '%'";
                        break;

                }
            }
            else
            {
                // These forms contain no {1}, so no parameter value takes part in the condition.
                if (StintVal.SType == StintType.Equal)
                    Stintstring = "{0} is null";
                else if (StintVal.SType == StintType.Not)
                    Stintstring = "{0} is not null";
            }
            return Stintstring;
        }

        /// <summary>
        /// Adds one condition per entry. A like entry becomes one condition that ORs its fields
        /// against a single shared parameter: fields Name and Code with parameter p give "Name like
        /// p or Code like p". The % wildcards come from the parameter value, as SetLikeParameter
        /// builds it. Like entries with no fields add nothing.
        /// </summary>
        protected void AddCond(BaseSqlBuilder SqlBuilder, TStint stint)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                if (!StintVal.isLike)
                {
                    string FieldName = GetFieldName(StintVal.Field);
                    string ParamName = GetParamName(StintVal);
                    string Stintstring = GetStintTypeString(StintVal);

                    SqlBuilder.AddCond(string.Format(Stintstring, FieldName, ParamName));
                }
                else
                {
                    if (StintVal.LikeFields == null || StintVal.LikeFields.Length == 0) continue;
                    string[] conds = new string[StintVal.LikeFields.Length];

                    var ParamName = GetParamName(StintVal);

                    for (int i = 0; i < StintVal.LikeFields.Length; i++)
                    {
                        var FieldName = GetFieldName(StintVal.LikeFields[i]);
                        conds[i] = $"{FieldName} like {ParamName}";
                    }

                    SqlBuilder.AddCond(string.Join(" or ", (conds)));
                }
            }
        }

        /// <summary>
        /// Works like the AddCond above but only for entries on Field, of any condition type; like
        /// entries are always skipped.
        /// </summary>
        protected void AddCond(BaseSqlBuilder SqlBuilder, TStint stint, TField Field)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                if (!StintVal.isLike)
                {
                    if (StintVal.Field.Equals(Field))
                    {
                        string FieldName = GetFieldName(StintVal.Field);
                        string ParamName = GetParamName(StintVal);
                        string Stintstring = GetStintTypeString(StintVal);

                        SqlBuilder.AddCond(string.Format(Stintstring, FieldName, ParamName));
                    }
                }
            }
        }

        /// <summary>
        /// Fills in a type only where the entry still has DbType.Object, so a type the caller set
        /// explicitly is kept.
        /// </summary>
        protected void SetStintDbType(TStint stint, TField Key, DbType DataType)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                if (StintVal != null)
                {
                    if (StintVal.Field.Equals(Key) && StintVal.DataType == DbType.Object)
                        StintVal.DataType = DataType;
                }
            }
        }

        /// <summary>
        /// The subclass picks which entries become WHERE text, for example through the AddCond
        /// helpers; SetParameter(DBBase, stint) must then set a parameter for each name this text
        /// uses.
        /// </summary>
        protected abstract void AddConds(BaseSqlBuilder SqlBuilder, TStint stint);

        #region 参数设置
        /// <summary>
        /// Sets a parameter for every entry, like entries included, with the entry's stored type
        /// and its raw value.
        /// </summary>
        protected void SetAllParameter(IDataBase DBBase, TStint stint)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                DBBase.SetParameter(GetParamName(StintVal), StintVal.DataType, StintVal.SValue);
            }
        }

        protected void SetLikeParameter(IDataBase DBBase, TStint stint)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                // Non-like entries keep the empty LikeFields array from TStintValue and are
                // skipped here.
                if (StintVal.LikeFields == null || StintVal.LikeFields.Length == 0) continue;
                // Wraps the value for a contains match, so "ab" becomes "%ab%"; a null value gives
                // "%%".
                DBBase.SetParameter(GetParamName(StintVal), StintVal.DataType, "%" + StintVal?.SValue + "%");
            }
        }

        /// <summary>
        /// Sets every entry on Key, of any condition type, with DataType replacing the entry's own
        /// type.
        /// </summary>
        protected void SetParameter(IDataBase DBBase, TStint stint, TField Key, DbType DataType)
        {
            foreach (TStintValue<TField> StintVal in stint)
            {
                if (StintVal != null)
                {
                    if (StintVal.Field.Equals(Key))
                        DBBase.SetParameter(GetParamName(StintVal), DataType, StintVal.SValue);
                }
            }
        }

        protected void SetParameter(IDataBase DBBase, TField Key, DbType DataType, object DbValue, StintType stintting = StintType.Equal)
        {
            DBBase.SetParameter(GetParamName(Key), DataType, DbValue);
        }

        protected abstract void SetParameter(IDataBase DBBase, TStint stint);
        #endregion

        protected abstract void SetParameter(IDataBase DBBase, TObject obj);
        protected abstract void AddUpdateKeyField(UpdateSqlBuilder SqlBuilder);

        /// <summary>
        /// Orders by Key only when stint holds an Equal condition on it.
        /// </summary>
        protected void AddOrder(SelectSqlBuilder SqlBuilder, TStint stint, TField Key)
        {
            if (stint.HasStint(Key, StintType.Equal))
                SqlBuilder.AddOrder(GetFieldName(Key));
        }

        protected abstract void SetUpdateKeyParameter(IDataBase DBBase, TObject obj);

        protected abstract void AddDataField(UpdateSqlBuilder SqlBuilder);

        /// <summary>
        /// Public because it is passed to GetDataReader as the row callback; it must return a
        /// Collection&lt;TObject&gt;, since GetObject and GetObjects cast the result to that type.
        /// </summary>
        public abstract System.Collections.ObjectModel.Collection<TObject> ExtractObjectFromReader(System.Data.IDataReader Reader);

        protected virtual void SetOutProperties(IDataBase DBBase, TObject obj) { }

        /// <summary>
        /// Only GetObjects calls this hook; the base adds no ordering.
        /// </summary>
        protected virtual void AddOrderField(SelectSqlBuilder SqlBuilder) { }

        public void Dispose()
        {
        }
    }
}
