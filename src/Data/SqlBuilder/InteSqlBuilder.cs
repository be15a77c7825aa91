/*
 * Builds SQL text for select, count, insert, update and delete statements from a table name,
 * column names, key columns and condition strings, prefixing each parameter with a configurable
 * character. The outer class turns enum column values into parameter names and copies its prefix
 * into every nested builder it creates, so names made on both sides agree. Each nested builder
 * collects its parts in arrays that grow by one per call, then formats them into one statement.
 * The text reflects only the parts added before it is requested.
 */
namespace BriraTor.Data.SqlBuilder
{
    /// <summary>
    /// サポートするデータベースSQLクラス生成クラス
    /// MS_SQLSERVER POSTGRESQL SQLITE ORACLE
    /// </summary>
    public class InteSqlBuilder : ParentSys
    {
        protected IDataBase DBBase { get; set; }
        /// <summary>
        /// 取得SQL文のパラメータ接頭語を取得または設定する
        /// 既定値はMSSQL型の&quot; @ &quot;です。
        /// </summary>
        public string ParamCharacter { get; set; } = "@";
        public InteSqlBuilder()
        {

        }
        /// <summary>
        /// Enum.GetName returns the member name, so a member Code gives "Code". A value the enum
        /// does not define has no name, and the parameter names below are then just the prefix.
        /// </summary>
        protected string GetFieldName<TField>(TField Field)
        {
            return Enum.GetName(typeof(TField), Field);
        }
        /// <summary>
        /// 更新・削除SQLのキー比較に変数名（ParameterName）を設定する
        /// 既定値は"old_"+FieldName
        /// </summary>
        /// <typeparam name="TField">テーブル列のEnum</typeparam>
        /// <param name="Field"></param>
        /// <returns></returns>
        protected string GetKeyParamName<TField>(TField Field)
        {
            // With the default prefix, field Code gives "@old_Code". That is the name
            // BaseSqlBuilder.AddKeyField(string) stores for key column Code, so it matches the
            // WHERE clause.
            return ParamCharacter + "old_" + GetFieldName(Field);
        }
        /// <summary>
        /// 登録・更新用のパラメータ変数名を作成する
        /// </summary>
        /// <typeparam name="TField">テーブル列のEnum</typeparam>
        /// <param name="Field"></param>
        /// <returns>パラメータ変数名（&quot;@xxxxxxx&quot;)</returns>
        protected string GetParamName<TField>(TField Field)
        {
            // Field Code gives "@Code", the parameter that insert and update text expect for
            // column Code.
            return ParamCharacter + GetFieldName(Field);
        }
        /// <summary>
        /// DataAccessLayer.TStintValueからパラメータ変数名を作成する
        /// </summary>
        /// <typeparam name="TField">テーブル列のEnum</typeparam>
        /// <param name="StintVal"></param>
        /// <returns>パラメータ"@xxxxxxx"</returns>
        protected string GetParamName<TField>(DataAccessLayer.TStintValue<TField> StintVal)
        {
            // The name comes from the condition's StintID rather than from an enum member name.
            return ParamCharacter + StintVal.StintID;
        }
        /// <summary>
        /// SelectSqlBuilderのインスタンスを作成する
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        protected SelectSqlBuilder CreateSelectBuilder(string TableName) { return new(TableName) { ParamCharacter = this.ParamCharacter }; }
        /// <summary>
        /// UpdateSqlBuilderのインスタンスを作成する
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        protected UpdateSqlBuilder CreateUpdateSqlBuilder(string TableName) { return new(TableName) { ParamCharacter = this.ParamCharacter }; }
        /// <summary>
        /// SQL文の基本的構文を作るクラス
        /// </summary>
        protected class BaseSqlBuilder
        {
            /// <summary>
            /// Inserted verbatim into every statement this builder produces.
            /// </summary>
            protected string TableName;
            /// <summary>
            /// 取得SQL文のパラメータ接頭語を取得または設定する
            /// 初期値はMSSQL型の&quot;@&quot;です。
            /// </summary>
            public string ParamCharacter { get; set; } = "@";
            /// <summary>
            /// Columns for the select list, the insert column and value lists, and the update set
            /// list.
            /// </summary>
            protected string[] Fields = Array.Empty<string>();
            /// <summary>
            /// Raw condition strings, each wrapped in parentheses and joined with "and".
            /// </summary>
            protected string[] Conds = Array.Empty<string>();
            /// <summary>
            /// Keys and Params are parallel arrays: Keys[i] is compared with the parameter named
            /// Params[i], which is stored without the prefix.
            /// </summary>
            protected string[] Keys = Array.Empty<string>();
            protected string[] Params = Array.Empty<string>();
            public BaseSqlBuilder(string TableName)
            {
                this.TableName = TableName;
            }
            public int AddDataField(string Field)
            {
                // Returns the zero-based index of the column just added.
                Array.Resize(ref Fields, Fields.Length + 1);
                Fields[Fields.Length - 1] = Field;
                return Fields.Length - 1;
            }
            public int AddCond(string Cond)
            {
                bool BoolCond = false;
                // BoolCond takes the result of each comparison, and the loop stops at the first
                // exact, case-sensitive match.
                foreach (string s in Conds) { if (BoolCond = s.Equals(Cond)) break; }
                // A repeated condition is not stored again and returns -1, so it appears only once
                // in the WHERE clause.
                if (BoolCond == false)
                {
                    Array.Resize(ref Conds, Conds.Length + 1);
                    Conds[Conds.Length - 1] = Cond;
                    return Conds.Length - 1;
                }
                else return -1;
            }
            public void AddKeyField(string FieldName)
            {
                // Key column Code gets parameter name "old_Code", the same name GetKeyParamName
                // produces without its prefix.
                AddKeyField(FieldName, "old_" + FieldName);
            }
            public void AddKeyField(string FieldName, string ParameterName)
            {
                // Keys and Params grow together so that index i still pairs a column with its
                // parameter.
                Array.Resize(ref Keys, Keys.Length + 1);
                Keys[Keys.Length - 1] = FieldName;
                Array.Resize(ref Params, Params.Length + 1);
                Params[Params.Length - 1] = ParameterName;
            }
            /// <summary>
            /// DBフィールドにキーのWHERE文をを生成
            /// </summary>
            /// <returns></returns>
            protected string GetWHEREString()
            {
                // Example: Keys {"Code"}, Params {"old_Code"}, Conds {"Qty > 0"} and prefix "@"
                // give "where (Code = @old_Code) and (Qty > 0)". With no keys and no conditions
                // the result is "".
                string WHERE = "";
                if (Keys.Length > 0)
                {
                    for (int i = 0; i < Keys.Length; i++)
                    {
                        if (WHERE != "") WHERE += " and ";
                        // Placeholder order puts the column first, then the prefix joined to the
                        // parameter name.
                        WHERE += string.Format("({1} = {0}{2})",
                            ParamCharacter,
                            Keys[i],
                            Params[i]);
                    }
                }
                if (Conds.Length > 0)
                {
                    if (WHERE != "") WHERE += " and ";
                    WHERE += "(" + string.Join(") and (", Conds) + ")";
                }
                if (WHERE != "") WHERE = "where " + WHERE;
                return WHERE;
            }
            /// <summary>
            /// パラメータ文字列（@付き）返し
            /// </summary>
            /// <param name="ParamterName"></param>
            /// <returns></returns>
            public string GetParamter(string ParamterName)
            {
                // Looks for an exact parameter name first, then for the "old_" form, so "Code"
                // finds "@old_Code" when only the key form exists. Returns "" when neither is
                // present.
                string Parameter = "";
                foreach (string param in this.Params)
                {
                    if (param == ParamterName)
                    {
                        Parameter = ParamCharacter + param;
                        break;
                    }
                }
                if (Parameter == "")
                {
                    foreach (string param in this.Params)
                    {
                        if (param == "old_" + ParamterName)
                        {
                            Parameter = ParamCharacter + param;
                            break;
                        }
                    }
                }
                return Parameter;
            }
        }
        protected class SelectSqlBuilder : BaseSqlBuilder
        {
            string[] Groups = Array.Empty<string>();
            string[] Orders = Array.Empty<string>();
            internal SelectSqlBuilder(string TableName) : base(TableName)
            {
            }
            /// <summary>
            /// 集計フィールドを追加
            /// </summary>
            /// <param name="Field"></param>
            public int AddGroup(string Field)
            {
                Array.Resize(ref Groups, Groups.Length + 1);
                Groups[Groups.Length - 1] = Field;
                return Groups.Length - 1;
            }
            /// <summary>
            /// ソートフィールドを追加
            /// </summary>
            /// <param name="Field"></param>
            public int AddOrder(string Field)
            {
                Array.Resize(ref Orders, Orders.Length + 1);
                Orders[Orders.Length - 1] = Field;
                return Orders.Length - 1;
            }
            /// <summary>
            /// データ抽出用のSQL文を作成する
            /// </summary>
            /// <returns>SQL文字列</returns>
            public string GetSelectSqlText(string Prefix)
            {
                // With no columns added, the select list is "*".
                string Field_Str = "*";
                if (Fields.Length > 0) Field_Str = string.Join(",", Fields);
                string SqlText = "select {3}{1} from {0} {2}";
                // A non-empty Prefix goes before the column list, so "distinct" on table T gives
                // "select distinct * from T ". The trailing space comes from the empty WHERE text.
                SqlText = string.Format(SqlText, TableName, Field_Str, GetWHEREString(), Prefix != "" ? Prefix + " " : "");
                //データをグループ化する
                if (Groups.Length > 0) SqlText += " group by " + string.Join(",", Groups);
                //データをソートする
                if (Orders.Length > 0) SqlText += " order by " + string.Join(",", Orders);
                return SqlText;
            }
            /// <summary>
            /// データ数をカウントするSQL文を作成する
            /// </summary>
            /// <returns>SQL文字列</returns>
            public string GetQueryCountSqlText()
            {
                // Sort columns are left out here because they do not change the count.
                string Field_Str = "*";
                if (Fields.Length > 0) Field_Str = string.Join(",", Fields);

                // The key fields and the conditions, as the select query has them.
                string Cond_Str = "";
                // The leading space is added only when a WHERE clause exists, so an unfiltered
                // query has no trailing space.
                if (Keys.Length > 0 || Conds.Length > 0)
                {
                    Cond_Str = " " + GetWHEREString();

                }
                string SqlText = "select {1} from {0}{2}";
                SqlText = string.Format(SqlText, TableName, Field_Str, Cond_Str);
                //データをグループ化する
                if (Groups.Length > 0) SqlText += " group by " + string.Join(",", Groups);
                // Counting over a subquery aliased QueryCount counts result rows. With "group by
                // Code" that is the number of distinct groups, not the number of table rows.
                return "select count(*) from (" + SqlText + ") QueryCount";
            }
        }
        protected class UpdateSqlBuilder : BaseSqlBuilder
        {
            internal UpdateSqlBuilder(string TableName) : base(TableName)
            {
            }
            public string GetInsertSqlText()
            {
                // Each column appears once in the column list and once as a prefixed parameter:
                // Fields {"A","B"} give "insert into T(A,B)values(@A,@B)".
                return string.Format("insert into {0}({1})values({2})",
                    TableName,
                    string.Join(",", Fields),
                    ParamCharacter + string.Join("," + ParamCharacter, Fields));
            }
            public string GetUpdateSqlText()
            {
                string Expression = "";
                if (Fields.Length > 0)
                {
                    foreach (string Field in Fields)
                    {
                        if (Expression != "") Expression += ",";
                        // Set values use "@A", while keys in the WHERE clause use "old_"
                        // parameters. A key column can therefore take a new value while the row is
                        // still found by its old one.
                        Expression += string.Format("{1} = {0}{1}", ParamCharacter, Field);
                    }
                }
                // Without keys or conditions the WHERE text is empty, so the statement applies to
                // every row of the table.
                return string.Format("update {0} set {1} {2}", TableName, Expression, GetWHEREString());
            }
            public string GetDeleteSqlText()
            {
                // As with update, an empty WHERE text means every row of the table is deleted.
                return string.Format("Delete from {0} {1}", TableName, GetWHEREString());
            }
        }

    }
}
