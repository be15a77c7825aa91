namespace BriraTor.UtilityLayer
{
	using System;
	using System.IO;
	/// <summary>
	/// LogsWithRead File
	/// </summary>
	public class utilLogs
	{
		#region Link to Files
		/// <summary>
		/// 將錯誤訊息存檔
		/// </summary>
		/// <param name="BaseFileName">日誌要存成的檔名</param>
		/// <param name="ErrorMessage">日誌內容</param>
		public static void WriterMessage(string BaseFileName, Exception ErrorMessage)
		{
			WriterMessage(BaseFileName, ErrorMessage.Message.Trim());
		}

		/// <summary>
		/// 將訊息寫入自訂日誌檔案(預設於主機程式的根目錄)
		/// </summary>
		/// <param name="BaseFileName">日誌要存成的檔名</param>
		/// <param name="ErrorMessage">日誌內容</param>
		public static void WriterMessage(string BaseFileName, string ErrorMessage)
		{
			// The backslash separators tie the log path to Windows-style paths.
			WriterMessage(AppDomain.CurrentDomain.BaseDirectory + "\\Logs", BaseFileName, ErrorMessage);
		}

		/// <summary>
		/// 將錯誤訊息存檔
		/// </summary>
		/// <param name="FilePath">日誌存放位置</param>
		/// <param name="BaseFileName">日誌要存成的檔名</param>
		/// <param name="ErrorMessage">日誌內容</param>
		public static void WriterMessage(string FilePath, string BaseFileName, Exception ErrorMessage)
		{
			WriterMessage(FilePath, BaseFileName, ErrorMessage.Message.Trim());
		}

		/// <summary>
		/// 將訊息寫入自訂日誌檔案
		/// </summary>
		/// <param name="FilePath">日誌存放位置</param>
		/// <param name="BaseFileName">日誌要存成的檔名</param>
		/// <param name="ErrorMessage">日誌內容</param>
		public static void WriterMessage(string FilePath, string BaseFileName, string ErrorMessage)
		{
			//取得檔名
			string BaseFile = BaseFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";

			//檢查目錄是否存在
			if (!Directory.Exists(FilePath))
			{
				Directory.CreateDirectory(FilePath);
			}

			// The file opens in append mode for each message, so concurrent writers in one process
			// can collide on it.
			using (StreamWriter sw = new StreamWriter(FilePath + "\\" + BaseFile, true))
			{
				string Line = "[" + DateTime.Now.ToString("HH:mm:ss.ffff") + "]:" + ErrorMessage;
				sw.WriteLine(Line);
			}
		}
		#endregion
	}
}
