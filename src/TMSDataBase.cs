namespace BriraTor
{
	using Microsoft.Data.SqlClient;
	using System.Data.Common;
	using System.Data;
	/// <summary>
	/// Microsoft SQL Server Command
	/// </summary>
	public class TMSDataBase : IDataBase
	{
		/// <summary>
		/// 透過連線字串依照 Microsoft SQL Server 方式連線
		/// </summary>
		/// <param name="MSConnectionString">連線字串</param>
		public TMSDataBase(string MSConnectionString)
			: base(MSConnectionString)
		{

		}

		/// <summary>
		/// 透過連線字串依照 Microsoft SQL Server 方式連線
		/// </summary>
		/// <param name="ServerName">遠端連線伺服器的主機名稱或 IP。<br/>
		/// 語法：主機名稱、本機\實體名稱、IP 位置、tcp:網址、IP 位置\實體名稱 等約同，本機使用 "." 或 "(local)"。</param>		
		/// <param name="Catalog">登入後預設資料庫</param>
		/// <param name="UserID">登入名稱</param>
		/// <param name="Password">登入密碼</param>
		public TMSDataBase(string ServerName, string Catalog, string UserID, string Password) 			
		{
			// This constructor calls no base constructor with a string, so it repeats the base
			// setup itself.
			SqlConnectionStringBuilder Connection = new SqlConnectionStringBuilder();
			Connection.DataSource = ServerName;
			Connection.InitialCatalog = Catalog;
			Connection.UserID = UserID;
			Connection.Password = Password;

			ConnectionString = Connection.ConnectionString;
			dbConnection = CreateConnection();
			dbCommand = dbConnection.CreateCommand();
			dbParameters = dbCommand.Parameters;
			// The connection is opened at construction, so a wrong server or login throws from the
			// constructor.
			dbConnection.Open();
		}

		/// <summary>
		/// 建立關聯的資料庫連線物件
		/// </summary>
		/// <returns></returns>
		protected override DbConnection CreateConnection()
		{
			// ConnectionString must already be assigned, since both constructors call this after
			// setting it.
			return new SqlConnection(ConnectionString);
		}

		/// <summary>
		/// 建立關聯的資料庫指令物件
		/// </summary>
		/// <returns></returns>
		protected override DbCommand CreateCommand()
		{
			return dbConnection.CreateCommand();
		}

		/// <summary>
		/// 建立關聯的資料庫對應物件
		/// </summary>
		/// <returns></returns>
		protected override DbDataAdapter CreateDataAdapter()
		{
			// The adapter reuses the shared command, so it runs the CommandText already placed on
			// it.
			return new SqlDataAdapter((SqlCommand)dbCommand);
		}

		/// <summary>
		/// 建立關聯的資料庫參數物件
		/// </summary>
		/// <param name="ParameterName">參數名稱</param>
		/// <param name="dbType">參數型態</param>
		/// <returns></returns>
		protected override DbParameter CreateParameter(string ParameterName, DbType dbType)
		{
			return new SqlParameter(ParameterName, dbType);
		}
	}
}
