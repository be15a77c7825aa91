namespace BriraTor.DataAccessLayer
{
    /// <summary>
    /// データ抽出条件管理のインターフェイス
    /// データベースの抽出条件クラスで実装する
    /// </summary>
    /// <typeparam name="E">フィールド番号の列挙クラス</typeparam>
    public interface IStint<E> : System.Collections.IList
    {
        /// <summary>
        /// 条件インデックス化
        /// S["FIELD_NAME"] 抽出フィールド名で検索   一致
        /// S["FIELD_NAME",stinttype] 抽出フィールド名で検索　一致
        /// S[no] 条件式のインデックス番号で検索
        /// </summary>
        /// <param name="e"></param>
        /// <param name="stinttype"></param>
        /// <returns></returns>
        TStintValue<E>? this[E e, StintType stinttype = StintType.Equal] { get; set; }

        /// <summary>
        /// データ抽出条件を追加する
        /// </summary>
        /// <param name="Field"></param>
        /// <param name="value"></param>
        /// <param name="DataType"></param>
        void AddStint(E Field, object value, System.Data.DbType DataType = System.Data.DbType.String);
        /// <summary>
        /// データ抽出条件を追加する
        /// </summary>
        /// <param name="Field"></param>
        /// <param name="value"></param>
        /// <param name="stinttype"></param>
        /// <param name="ignorecase"></param>
        void AddStint(E Field, object value, StintType stinttype, IgnoreCase ignorecase = IgnoreCase.none);

        /// <summary>
        /// データ抽出条件を追加する
        /// </summary>
        /// <param name="Field"></param>
        /// <param name="value"></param>
        /// <param name="DataType"></param>
        /// <param name="stinttype"></param>
        /// <param name="ignorecase"></param>
        void AddStint(E Field, object value, System.Data.DbType DataType = System.Data.DbType.Object, StintType stinttype = StintType.Equal, IgnoreCase ignorecase = IgnoreCase.none);

        /// <summary>
        /// 条件式のにeの比較方法のの存在を確認
        /// </summary>
        /// <param name="e"></param>
        /// <param name="stinttype"></param>
        /// <returns></returns>
        bool HasStint(E e, StintType stinttype = StintType.Equal);
    }
    /// <summary>
    /// SQLによる抽出条件文字列
    /// </summary>
    public enum StintType
    {
        /// <summary>
        /// Each comment shows the SQL comparison the member stands for. The member order is the
        /// enum value, so appending is safer than inserting.
        /// </summary>
        Equal,      //FIELD_NAME=@FIELD_NAME
        Not,        //NOT FIELD_NAME=@FIELD_NAME
        More,       //FIELD_NAME > @FIELD_NAME
        Less,       //FIELD_NAME < @ FIELD_NAME
        MoreEqual,  //FIELD_NAME >= @FIELD_NAME
        LessEqual,  //FIELD_NAME <= @FIELD_NAME
        /// <summary>
        /// The CHARINDEX forms come from SQL Server; other engines need their own position
        /// function.
        /// </summary>
        Contain,    //CHARINDEX(@FIELD_NAME,FIELD_NAME) > 0   FIELD_NAME contains FIELD_NAME
        notContain, //CHARINDEX(@FIELD_NAME,FIELD_NAME) = 0   FIELD_NAME NOT contains FIELD_NAME
        Like        //FIELD_NAME LIKE @FIELD_NAME   FIELD_NAME LIKE FIELD_NAME

    }
    /// <summary>
    /// 抽出文字列の比較で大文字小文字を区別する方法
    /// </summary>
    public enum IgnoreCase
    {
        /// <summary>
        /// none is the default argument in the AddStint overloads, so it must stay the zero value.
        /// </summary>
        none,
        Ignore      //大文字小文字を区別しない
    }

}
