using System.Data;

namespace BriraTor.DbMaintain
{
    /// <summary>
    /// Every operation runs through DBBase, so it must be set before any call.
    /// </summary>
    public interface IDbMaintaininterface : IDisposable
    {
        /// <summary>
        /// DatabaseClassのインスタンスを取得設定する
        /// </summary>
        IDataBase DBBase { get; set; }
        //データベースの情報取得

        /// <summary>
        /// テーブルのスキーマを取得する
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        DataTable? GetTableSchema(string TableName);
        /// <summary>
        /// 指定したdatatableのスキーマを元に新規テーブルを作成
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        bool CreateTable(DataTable table);
        /// <summary>
        /// The bool result gives success or failure; errors are not reported any other way.
        /// </summary>
        bool DropTable(string TableName);
        //テーブルの情報取得
        /// <summary>
        /// フィールドのスキーマを取得する
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>

        string? GetColumnType(string TableName, string ColumnName);
        /// <summary>
        /// IsNotNull sets the nullability of the column after the change; NewColumnType is the
        /// engine's own type text.
        /// </summary>
        bool AlterColumn(string TableName, string ColumnName, string NewColumnType, bool IsNotNull);
        bool AddColumn(string TableName, string ColumnName, string ColumnType, bool IsNotNull);
        bool DropColumn(string TableName, string ColumnName);

    }
}
