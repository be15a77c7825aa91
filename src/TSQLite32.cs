namespace BriraTor
{
	using System.Data.Common;
	using System.Data;
	using Microsoft.Data.Sqlite;
	using System.IO;
	/// <summary>
	/// SQLite3 for c#.
	/// </summary>
	public class TSQLite32 : IDataBase
	{
		/// <summary>
		/// 委派方法 On Create File
		/// </summary>
		public delegate bool onCreateDelegate(TSQLite32 DbBase);

		/// <summary>
		/// 設定委派方法
		/// </summary>
		private onCreateDelegate Createdelegate { get; set; }

		/// <summary>
		/// 是否為建立檔案時
		/// </summary>
		public bool IsCreate { get; private set; }

		/// <summary>
		/// construct the new SQLite3 for c#.
		/// </summary>
		/// <param name="FilePath">SQLite3 Database Path. </param>
		/// <param name="Createdelegate"> 委派模式，當檔案不存在時產生與處理事件。</param>
		public TSQLite32(string FilePath, onCreateDelegate Createdelegate)
			: base(FilePath)
		{
			// IsCreate was set by CreateConnection during the base constructor, before this body
			// runs.
			this.Createdelegate = Createdelegate;
			if (this.IsCreate)
			{
				if (this.Createdelegate != null)
				{
					// The callback runs with the connection already open, so it can create the
					// initial tables.
					this.Createdelegate(this);
				}
			}
		}

		/// <summary>
		/// construct the new SQLite3 for c#.
		/// </summary>
		/// <param name="FilePath">SQLite3 Database Path. </param>
		public TSQLite32(string FilePath)
			: base(FilePath)
		{

		}

		/// <summary>
		/// Create Connection
		/// </summary>
		/// <returns> SqliteConnection</returns>
		protected override DbConnection CreateConnection()
		{
			// Here ConnectionString holds a file path, not a connection string; it is wrapped as
			// Data Source below.
			if (!File.Exists(ConnectionString))
			{
				FileInfo f = new FileInfo(ConnectionString);
				// A bare file name gives an empty DirectoryName, for which these directory calls
				// throw.
				if (!Directory.Exists(f.DirectoryName))
				{
					Directory.CreateDirectory(f.DirectoryName);
				}
				IsCreate = true;
			}
			return new SqliteConnection("Data Source = " + ConnectionString);
		}

		/// <summary>
		/// Creat Command
		/// </summary>
		/// <returns>SqliteCommand</returns>
		protected override DbCommand CreateCommand()
		{
			return dbConnection.CreateCommand();
		}

		/// <summary>
		/// SQLite 不支援此方法
		/// </summary>
		/// <returns>NULL</returns>
		protected override DbDataAdapter CreateDataAdapter()
		{
			// Returning null makes the query methods fall back to loading through a data reader.
			return null;
		}

		/// <summary>
		/// Create Parameter
		/// </summary>
		/// <param name="ParameterName">Paramter Name</param>
		/// <param name="dbType">Parameter Type</param>
		/// <returns>SqliteParameter</returns>
		protected override DbParameter CreateParameter(string ParameterName, DbType dbType)
		{
			return new SqliteParameter(ParameterName, dbType);
		}
	}
}
