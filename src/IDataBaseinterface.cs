/*
 * Declares the members of a database connection class: a parameter prefix, select and update SQL
 * text, transaction calls, schema and table lookups, parameter creation and several ways to run a
 * query. The GetDataReader overloads differ in which IDataBase delegate they accept, whether they
 * take a context object and whether they take a start row index. Only the ExtractFromReader forms
 * return a collection.
 */
namespace BriraTor
{
    /// <summary>
    /// データベース接続クラスのインターフェイス
    /// </summary>
    public interface IDataBaseinterface : IDisposable
    {
        /// <summary>
        /// SQL文のパラメータ接頭語を取得または設定する
        /// </summary>
        string ParamCharacter { get; set; }
        /// <summary>
        /// 抽出SQL文を取得または設定する
        /// </summary>
        string SelectText { get; set; }
        /// <summary>
        /// 更新SQL文を取得または設定する
        /// </summary>
        string UpDateText { get; set; }
        bool BeginTransaction();
        void Commit();
        void Rollback();
        /// <summary>
        /// データベースのスキーマを取得する
        /// </summary>
        /// <returns></returns>
        System.Data.DataTable GetSchema();
        /// <summary>
        /// テーブルの存在を確認する
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        bool IsTableExist(string TableName);
        /// <summary>
        /// Which SQL text these run, and how the start row index is applied, is decided by the
        /// implementing class.
        /// </summary>
        void GetDataReader(IDataBase.ProcessLogicFromReader Extractor, object context);
        void GetDataReader(IDataBase.ProcessLogicFromReader Extractor, object context, int StartRowIndex);
        void GetDataReader(IDataBase.FillObjectFromReader Extractor, object context);
        void GetDataReader(IDataBase.FillObjectFromReader Extractor, object context, int StartRowIndex);
        System.Collections.ICollection GetDataReader(IDataBase.ExtractFromReader Extractor);
        System.Collections.ICollection GetDataReader(IDataBase.ExtractFromReader Extractor, int StartRowIndex);
        System.Data.DataTable ExecuteQueryNonData();
        System.Data.DataTable ExecuteQuery();
        object ExecuteScalar();
        int ExecuteNonQuery();
        bool IsHaveData();
        /// <summary>
        /// SQL文のパラメータを設定する
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="DataType"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        System.Data.Common.DbParameter SetParameter(string ParameterName, System.Data.DbType DataType, object Value);
    }
}
