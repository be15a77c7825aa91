using System.Data;

namespace BriraTor.DataAccessLayer.Schema
{
    /// <summary>
    /// T is the condition type and C the row object type. C needs a parameterless constructor so
    /// rows can be built while reading.
    /// </summary>
    public interface IDbDataAccess<T, C> : IDisposable
        where C : new()
    {
        /// <summary>
        /// テーブルにデータが存在するか検証
        /// </summary>
        /// <param name="DBBase"></param>
        /// <param name="stint"></param>
        /// <returns></returns>
        bool CheckObject(T stint, IDataBase DBBase);
        /// <summary>
        /// テーブルにobjectを挿入
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="DBBase"></param>
        /// <returns></returns>
        bool InserObject(C obj, IDataBase DBBase);
        /// <summary>
        /// テーブルのobjectを更新
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="DBBase"></param>
        /// <returns></returns>
        bool UpdateObject(C obj, IDataBase DBBase);
        /// <summary>
        /// テーブルのobjectを削除
        /// </summary>
        /// <param name="DBBase"></param>
        /// <param name="stint"></param>
        /// <returns></returns>
        bool DeleteObject(T stint, IDataBase DBBase);
        /// <summary>
        /// テーブルからobjectを取得
        /// </summary>
        /// <param name="DBBase"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        C GetObject(T where, IDataBase DBBase);
        /// <summary>
        /// テーブルから条件でobject取得
        /// </summary>
        /// <param name="DBBase"></param>
        /// <param name="stint"></param>
        /// <returns></returns>
        System.Collections.ObjectModel.Collection<C> GetObjects(T stint, IDataBase DBBase);
        /// <summary>
        /// Reads rows from a reader that is already open; the caller owns the reader and disposes
        /// it.
        /// </summary>
        System.Collections.ObjectModel.Collection<C> ExtractObjectFromReader(IDataReader Reader);
    }
}
