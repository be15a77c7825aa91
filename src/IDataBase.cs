namespace BriraTor
{
	using System;
	using System.Collections;
	using System.Data.Common;
	using System.Data;
	using System.Text.RegularExpressions;

	using BriraTor.UtilityLayer;

	/// <summary>
	/// 資料庫共用承載物
	/// </summary>
	public abstract class IDataBase : IDataBaseinterface, IDisposable
	{
		#region Properties

		/// <summary>
		/// 資料庫連線物件
		/// </summary>
		protected DbConnection dbConnection;

		/// <summary>
		/// 資料庫指令物件
		/// </summary>
		protected DbCommand dbCommand;

		/// <summary>
		/// 資料庫轉換者物件
		/// </summary>
		protected DbDataAdapter dbDataAdapter;

		/// <summary>
		/// 資料庫參數物件
		/// </summary>
		protected DbParameterCollection dbParameters;

		/// <summary>
		/// 資料庫交易緩衝物件
		/// </summary>
		protected DbTransaction dbTransaction;

		/// <summary>
		/// 資料庫 SQL SELECT 字串
		/// </summary>
		private string _SelectText;

		/// <summary>
		/// 資料庫 SQL INSERT、UPDATE、DELETE 字串
		/// </summary>
		private string _UpDateText;
		#endregion


		#region Virtual Method
		/// <summary>
		/// 建立關聯的資料庫連線物件
		/// </summary>
		/// <returns></returns>
		protected abstract DbConnection CreateConnection();

		/// <summary>
		/// 建立關聯的資料庫指令物件
		/// </summary>
		/// <returns></returns>
		protected abstract DbCommand CreateCommand();

		/// <summary>
		/// 建立關聯的資料庫對應物件
		/// </summary>
		/// <returns></returns>
		protected abstract DbDataAdapter CreateDataAdapter();

		/// <summary>
		/// 建立關聯的資料庫參數物件
		/// </summary>
		/// <returns></returns>
		protected abstract DbParameter CreateParameter(string ParameterName, DbType dbType);
		#endregion

		#region Property

		/// <summary>
		/// 設定或讀取啟用是否由資料庫引擎或程式替換參數內容
		/// </summary>
		public bool ReplaceCommandParamText { get; set; }

		/// <summary>
		/// 是否其它緒正在對資料做存取動作
		/// </summary>
		protected bool isLock { get; set; }

		/// <summary>
		/// 是否釋放過資源資料
		/// </summary>
		public bool IsDisposable { get; private set; }

		/// <summary>
		/// 資料庫連線字串
		/// </summary>
		public string ConnectionString { get; protected set; }

		/// <summary>
		/// 資料庫 SQL SELECT 字串
		/// </summary>
		public string SelectText
		{
			get
			{
				// With ReplaceCommandParamText on, the current parameter values are spliced into
				// the text as quoted literals, so the command sent to the engine carries no
				// placeholders.
				if (!ReplaceCommandParamText)
				{
					return _SelectText;
				}
				else
				{
					return ReplaceParamValue(_SelectText);
				}
			}
			set
			{
				// Assigning new SQL clears every parameter, so parameters must be set after the
				// text, never before.
				if (dbParameters != null)
				{
					dbParameters.Clear();
				}

				_SelectText = value;
			}
		}

		/// <summary>
		/// 資料庫 SQL INSERT、UPDATE、DELETE 字串
		/// </summary>
		public string UpDateText
		{
			get
			{
				if (!ReplaceCommandParamText)
				{
					return _UpDateText;
				}
				else
				{
					return ReplaceParamValue(_UpDateText);
				}
			}
			set
			{
				// Same rule as SelectText: set UpDateText first, then its parameters, or they are
				// dropped.
				if (dbParameters != null)
				{
					dbParameters.Clear();
				}
				_UpDateText = value;
			}
		}

		/// <summary>
		/// 資料庫變數前綴
		/// </summary>
		public string ParamCharacter { get; set; } = "@";
		#endregion

		#region Constructor

		/// <summary>
		/// SQL Base Connect
		/// </summary>
		public IDataBase()
		{
			IsDisposable = false;
			// Running through the setters here is harmless because dbParameters is still null at
			// this point.
			SelectText = null;
			UpDateText = null;
		}

		/// <summary>
		/// Init and Open SQL Connect
		/// </summary>
		/// <param name="ConnectionString"> Connection String </param>
		public IDataBase(string ConnectionString)
			:this()
		{
			this.ConnectionString = ConnectionString;
			// The connection must exist before CreateCommand, since the derived classes build the
			// command from dbConnection.
			dbConnection = CreateConnection();
			dbCommand = CreateCommand();
			// dbParameters aliases the command's own collection, so adding to it binds directly to
			// every later execution.
			dbParameters = dbCommand.Parameters;
			dbConnection.Open();
		}
		#endregion


		#region Open Connection

		/// <summary>
		/// 開啟與資料庫的連線連結
		/// </summary>
		private void OpenConnection()
		{
			if (dbConnection.State != ConnectionState.Open)
			{
				// Reassigning the connection string is only allowed while the connection is
				// closed, which this branch guarantees.
				dbConnection.ConnectionString = ConnectionString;
				dbConnection.Open();
			}
		}
		#endregion

		#region Table GetSchema

		/// <summary>
		/// 取得資料庫架構
		/// </summary>
		public DataTable GetSchema()
		{
			DataTable dt = null;
			try
			{
				OpenConnection();
				dt = dbConnection.GetSchema("Tables");
			}
			catch (DbException ex)
			{
				dt = null;
				// Failures are logged and reported as null, so callers must check the result
				// instead of catching.
				utilLogs.WriterMessage("IDataBase", "GetSchema" + ex.Message.ToString());
			}

			return dt;
		}

		/// <summary>
		/// 判定資料表是否存在
		/// </summary>
		/// <param name="TableName">資料表名稱</param>
		/// <returns>是否存在</returns>
		public bool IsTableExist(string TableName)
		{
			// Single quotes are doubled so the name stays inside the DataTable filter literal; a
			// null GetSchema result throws here.
			return GetSchema().Select("Table_Name = '" + TableName?.Replace("'", "''") + "'").Length == 0 ? false : true;
		}
		#endregion

		#region GetReadData
		/// <summary>
		/// 將讀取到的每一步驟都以委派者自行處理
		/// </summary>
		/// <param name="Extractor">處理讀取資料的邏輯物件</param>
		/// <param name="context">內容結構</param>
		public void GetDataReader(ProcessLogicFromReader Extractor, object context)
		{
			GetDataReader(Extractor, context, 0);
		}

		/// <summary>
		/// 將讀取到的每一步驟都以委派者自行處理
		/// </summary>
		/// <param name="Extractor">處理讀取資料的邏輯物件</param>
		/// <param name="context">內容結構</param>
		/// <param name="StartRowIndex">繞過前幾筆資料</param>
		public void GetDataReader(ProcessLogicFromReader Extractor, object context, int StartRowIndex)
		{
			OpenConnection();

			dbCommand.CommandText = SelectText;

			using (DbDataReader reader = dbCommand.ExecuteReader())
			{
				// Rows are skipped by reading past them; if StartRowIndex exceeds the row count,
				// Read simply returns false and the extractor sees an exhausted reader.
				for (int i = 0; i < StartRowIndex; i++)
				{
					reader.Read();
				}

				Extractor(reader, context);
			}
		}


		/// <summary>
		/// 自訂傳回值為呼叫函式決定型態
		/// </summary>
		/// <param name="Extractor">資料攫取</param>
		/// <returns>ICollection 與 ListObjects</returns>
		public ICollection GetDataReader(ExtractFromReader Extractor)
		{
			return GetDataReader(Extractor, 0);
		}

		/// <summary>
		/// 自訂傳回值為呼叫函式決定型態
		/// </summary>
		/// <param name="Extractor">資料攫取</param>
		/// <param name="StartRowIndex">從第幾筆資料開始</param>
		/// <returns>ICollection 與 ListObjects</returns>
		public ICollection GetDataReader(ExtractFromReader Extractor, int StartRowIndex)
		{
			try
			{
				OpenConnection();
				if (dbTransaction != null)
				{
					dbCommand.Transaction = dbTransaction;
				}

				dbCommand.CommandText = SelectText;
				ICollection Collections = null;
				// The loop body runs at most once: isLock is set before the read, so a second pass
				// never happens; if isLock was already true, nothing runs and null is returned.
				while(!isLock)
				{
					isLock = true;
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
						for (int i = 0; i < StartRowIndex; i++)
						{
							reader.Read();
						}

						Collections = Extractor(reader);
					}
				}

				isLock = false;
				return Collections;
			}
			catch (DbException ex)
			{
				// A failed read releases the lock too, so the next read runs.
				isLock = false;
				utilLogs.WriterMessage("IDataBase", "GetDataReader _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
				return null;
			}
		}

		/// <summary>
		/// 填充物件資料
		/// </summary>
		/// <param name="Extractor">負責填充對應物件</param>
		/// <param name="context">內容結構</param>
		public void GetDataReader(FillObjectFromReader Extractor, object context)
		{
			GetDataReader(Extractor, context, 0);
		}

		/// <summary>
		/// 填充物件資料
		/// </summary>
		/// <param name="Extractor">負責填充對應物件</param>
		/// <param name="context">內容結構</param>
		/// <param name="StartRowIndex">從第幾筆資料開始</param>
		public void GetDataReader(FillObjectFromReader Extractor, object context, int StartRowIndex)
		{
			try
			{
				OpenConnection();
				if (dbTransaction != null)
				{
					dbCommand.Transaction = dbTransaction;
				}

				dbCommand.CommandText = SelectText;
				while (!isLock)
				{
					isLock = true;
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
						for (int i = 0; i < StartRowIndex; i++)
						{
							reader.Read();
						}

						Extractor(reader, context);
					}
				}

				isLock = false;
			}
			catch (DbException ex)
			{
				// A failed read releases the lock too, so the next read runs.
				isLock = false;
				utilLogs.WriterMessage("IDataBase", "GetDataReader _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}
		}
		#endregion

		#region ExecuteQuery
		/// <summary>
		/// 執行 SELECT 後傳回 DataTable 結果
		/// </summary>
		/// <returns>DataTable 物件(不含內容)</returns>
		public DataTable ExecuteQueryNonData()
		{
			DataTable dt = null;
			try
			{
				OpenConnection();
				dbCommand.CommandText = SelectText;
				// The adapter is disposed at the end of this block, yet the field still holds it
				// and Dispose will dispose it again.
				using (dbDataAdapter = CreateDataAdapter())
				{
					dt = new DataTable();
					// SQLite returns no adapter, so the schema comes from a schema-only reader
					// instead.
					if (dbDataAdapter != null)
					{
						dbDataAdapter.FillSchema(dt, SchemaType.Source);
					}
					else
					{
						using (DbDataReader reader = dbCommand.ExecuteReader(CommandBehavior.SchemaOnly))
						{
							dt.Load(reader);
						}
					}
				}
			}
			catch (DbException ex)
			{
				dt = null;
				utilLogs.WriterMessage("IDataBase", "ExecuteQueryNonData _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}

			return dt;
		}

		/// <summary>
		/// 執行 SELECT 後傳回 DataTable 結果
		/// </summary>
		/// <returns>DataTable 物件</returns>
		public DataTable ExecuteQuery()
		{
			DataTable dt = null;
			try
			{
				OpenConnection();
				dbCommand.CommandText = SelectText;
				using (dbDataAdapter = CreateDataAdapter())
				{
					dt = new DataTable();
					if (dbDataAdapter != null)
					{
						// Loading the schema first gives the table its key and column constraints
						// before rows are filled.
						dbDataAdapter.FillSchema(dt, SchemaType.Source);
						dbDataAdapter.Fill(dt);
					}
					else
					{
						using (DbDataReader reader = dbCommand.ExecuteReader())
						{
							dt.Load(reader);
						}
					}
				}
			}
			catch (DbException ex)
			{
				dt = null;
				utilLogs.WriterMessage("IDataBase", "ExecuteQuery _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}

			return dt;
		}

		/// <summary>
		/// 執行 SELECT 並傳回第一行第一元素
		/// </summary>
		/// <returns>執行結果</returns>
		public object ExecuteScalar()
		{
			object RunValue = null;
			try
			{
				OpenConnection();
				if (dbTransaction != null)
				{
					dbCommand.Transaction = dbTransaction;
				}

				dbCommand.CommandText = SelectText;
				RunValue = dbCommand.ExecuteScalar();
			}
			catch(Exception ex)
			{
				RunValue = null;
				utilLogs.WriterMessage("IDataBase", "ExecuteScalar _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}

			return RunValue;
		}

		/// <summary>
		/// 執行 INSERT,DELETE,UPDATE 等同傳回受影響行數 
		/// </summary>
		/// <returns>受影響行數</returns>
		public int ExecuteNonQuery()
		{
			// MinValue is never returned: success overwrites it and a DbException sets -1; other
			// exceptions propagate.
			int Effectnumber = int.MinValue;
			try
			{
				OpenConnection();
				if (dbTransaction != null)
				{
					dbCommand.Transaction = dbTransaction;
				}

				dbCommand.CommandText = UpDateText;
				Effectnumber = dbCommand.ExecuteNonQuery();
			}
			catch (DbException ex)
			{
				Effectnumber = -1;
				utilLogs.WriterMessage("IDataBase", "ExecuteNonQuery _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}

			return Effectnumber;
		}
		#endregion

		#region IsHaveData

		/// <summary>
		/// 判定根據原始 SQL 命令是否有執行結果
		/// </summary>
		/// <returns>Yes 符合，No 無任何資料</returns>
		public bool IsHaveData()
		{
			bool result = false;
			try
			{
				OpenConnection();
				if (dbTransaction != null)
				{
					dbCommand.Transaction = dbTransaction;
				}

				dbCommand.CommandText = SelectText;

				using (DbDataReader reader = dbCommand.ExecuteReader())
				{
					result = reader.HasRows;
				}
			}
			catch (DbException ex)
			{
				result = false;
				utilLogs.WriterMessage("IDataBase", "ExecuteScalar _# SQL : " + dbCommand.CommandText + "->" + ex.Message.ToString());
			}

			return result;
		}
		#endregion

		#region Generate Parameters

		/// <summary>
		/// 取得 DataBase 參數物件
		/// </summary>
		/// <param name="ParameterName">語法上的參數名稱 </param>
		/// <param name="DataType">語法上的參數型態 </param>
		/// <param name="Direction">語法上的參數方法 </param>
		/// <returns></returns>
		protected DbParameter Parameter(string ParameterName, DbType DataType, ParameterDirection Direction)
		{
			DbParameter para = null;

			// An existing parameter of the same name is reused, so its type stays as first created
			// even if DataType differs.
			int index = dbParameters.IndexOf(ParameterName);
			if (index < 0)
			{
				para = CreateParameter(ParameterName, DataType);
				para.Direction = Direction;
				index = dbParameters.Add(para);
			}
			else
			{
				para = dbParameters[index];
			}

			// A new parameter takes Direction as it is; on an existing one it is OR-ed in, so setting
			// Input then Output on one name gives InputOutput.
			para.Direction |= Direction;
			return para;
		}

		/// <summary>
		/// 設定 SQL 命令語法參數
		/// </summary>
		/// <param name="ParameterName"> 語法上的參數名稱 </param>
		/// <param name="dbType">語法上的參數型態</param>
		/// <param name="Value"> 語法上的參數值 </param>
		public DbParameter SetParameter(string ParameterName, DbType dbType, object Value)
		{
			DbParameter para = Parameter(ParameterName, dbType, ParameterDirection.Input);

			// Fractional seconds are dropped; e.g. 10:15:30.750 is sent as 10:15:30. An unparsable
			// value becomes DateTime.MinValue.
			if (dbType == DbType.DateTime)
			{
				if (Value != DBNull.Value)
				{
					DateTime dt = ParentSys.ToDateTime(Value);
					Value = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
				}
			}

			para.Value = Value;

			return para;
		}

		/// <summary>
		/// 設定 SQL 命令語法輸出參數
		/// </summary>
		/// <param name="ParameterName"> 語法上的參數名稱 </param>
		/// <param name="dbType">語法上的參數型態</param>
		public DbParameter SetOutParameter(string ParameterName, DbType dbType)
		{
			return Parameter(ParameterName, dbType, ParameterDirection.Output);
		}

		/// <summary>
		/// Get Parameter Value
		/// </summary>
		/// <param name="ParameterName">參數名稱</param>
		/// <returns>參數值</returns>
		public object GetParameter(string ParameterName)
		{
			int index = dbParameters.IndexOf(ParameterName);
			return index < 0 ? DBNull.Value : dbParameters[index].Value;
		}

		/// <summary>
		/// 取代 SQL 命令列中代表參數的名稱
		/// </summary>
		/// <param name="CommandText">語法上的參數值 </param>
		/// <returns>替換語法值</returns>
		public string ReplaceParamValue(string CommandText)
		{
			string _CommandText = CommandText;
			Dictionary<string, string> values = new Dictionary<string, string>();

			foreach(IDbDataParameter para in dbParameters)
			{
				// A null or DBNull value is written as null.
				string value = "null";

				if(para.Value != null && para.Value != DBNull.Value)
				{
					value = "'" + ParentSys.ToString(para.Value).Replace("'", "''") + "'";
				}

				values[para.ParameterName] = value;
			}

			// Names are replaced in one pass over the given text, so a spliced value is never searched
			// again, and only when followed by ")", "," or white space, or at the very end of the text,
			// so a name that prefixes another (e.g. @a and @ab) can only match at those boundaries.
			if (values.Count > 0)
			{
				string names = string.Join("|", values.Keys.Select(Regex.Escape));
				_CommandText = Regex.Replace(_CommandText, "(?:" + names + ")(?=[),\\s]|\\z)", match => values[match.Value]);
			}

			return _CommandText;
		}
		#endregion

		#region BeginTransaction
		/// <summary>
		/// Get Transaction Status
		/// </summary>
		public bool TransactionIsOpen
		{
			get { return dbTransaction != null; }
		}

		/// <summary>
		/// 開始執行交易模式
		/// </summary>
		/// <returns>是否開啟事務</returns>
		public bool BeginTransaction()
		{
			try
			{
				OpenConnection();
				// A transaction whose Connection is null has already finished, so a new one may be
				// started over it.
				if (dbTransaction == null || dbTransaction.Connection == null)
				{
					// The command is shared, so every later call runs inside the transaction.
					dbTransaction = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
					dbCommand.Transaction = dbTransaction;
					return true;
				}
				else
				{				
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 交易確認
		/// </summary>	
		public void Commit()
		{
			// Calling this with no open transaction throws a NullReferenceException.
			dbTransaction.Commit();
			dbTransaction.Dispose();
			dbTransaction = null;
			// Clearing the command's transaction prevents the next command from running against a
			// disposed transaction.
			dbCommand.Transaction = null;
		}

		/// <summary>
		/// 交易放棄
		/// </summary>
		public void Rollback()
		{
			dbTransaction.Rollback();
			dbTransaction.Dispose();
			dbTransaction = null;
			dbCommand.Transaction = null;
		}
		#endregion

		#region Dispose

		/// <summary>
		/// 釋放資源物件
		/// </summary>
		public void Dispose()
		{
			// Dispose can run more than once; each object is disposed again but the transaction is
			// not released here.
			IsDisposable = true;
			if(dbParameters != null)
			{
				dbParameters.Clear();
			}

			if (dbDataAdapter != null)
			{
				dbDataAdapter.Dispose();
			}

			if (dbCommand != null)
			{
				dbCommand.Dispose();
			}

			if (dbConnection != null)
			{
				dbConnection.Close();
				dbConnection.Dispose();
			}
		}
		#endregion

		#region Delegate

		/// <summary>
		/// 由讀取器攫取資料並傳回集合
		/// </summary>
		/// <param name="Reader">資料讀取器</param>
		/// <returns>資料集合</returns>
		public delegate ICollection ExtractFromReader(IDataReader Reader);

		/// <summary>
		/// 由讀取器填充物件資料
		/// </summary>
		/// <param name="Reader">資料讀取器</param>
		/// <param name="Context">內容結構</param>
		public delegate void FillObjectFromReader(IDataReader Reader, object Context);

		/// <summary>
		/// 由讀取器自行處理讀取邏輯
		/// </summary>
		/// <param name="Reader">資料讀取器</param>
		/// <param name="Context">內容結構</param>
		public delegate void ProcessLogicFromReader(IDataReader Reader, object Context);
		#endregion
	}
}
