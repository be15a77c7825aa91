using BriraTor;
using BriraTor.Example;
using Xunit;

// utilLogs opens the day's log file for each message, so two tests logging at once could collide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriraTor.Tests
{
    /// <summary>
    /// SQLite files in a fresh temporary folder, and the library's own log file.
    /// </summary>
    static class TestDb
    {
        public static string NewPath()
        {
            return Path.Combine(Path.GetTempPath(), "briratortests", Guid.NewGuid().ToString("N"), "sub", "test.db");
        }

        public static TSQLite32 WithItems()
        {
            TSQLite32 DBBase = new TSQLite32(NewPath());
            DBBase.UpDateText = ItemDataAccess.CreateTableText;
            DBBase.ExecuteNonQuery();
            return DBBase;
        }

        /// <summary>
        /// The file that utilLogs.WriterMessage(BaseFileName, message) writes today, spelled as it spells it.
        /// </summary>
        public static string LogText(string BaseFileName)
        {
            string FilePath = AppDomain.CurrentDomain.BaseDirectory + "\\Logs" + "\\" + BaseFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
        }
    }
}
