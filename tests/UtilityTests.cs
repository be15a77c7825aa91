/*
 * Covers the static helpers: ParentSys type conversions, utilDate number and text date helpers,
 * utilLunisolarDate and utilLogs. The conversions return a fallback when the input does not
 * convert; if no fallback is given, the result is the type's MinValue or null. utilDate holds
 * dates as yyyyMMdd integers, and it holds Taiwan dates as the Gregorian year minus 1911 followed
 * by MMdd.
 */
using BriraTor;
using BriraTor.UtilityLayer;
using System.Text;
using Xunit;

namespace BriraTor.Tests
{
    public class UtilityTests
    {
        // Job 13
        [Fact]
        public void ConversionsFallBackToTheirDefaults()
        {
            Assert.Equal(12, ParentSys.ToInt32("12"));
            // "1.5" is not a whole number, so the default int.MinValue comes back.
            Assert.Equal(int.MinValue, ParentSys.ToInt32("1.5"));
            // A DBNull input yields the fallback given as the second argument.
            Assert.Equal(5, ParentSys.ToInt32(DBNull.Value, 5));
            Assert.Equal(long.MinValue, ParentSys.ToInt64(null));
            Assert.Equal(1.5, ParentSys.ToDouble("1.5"));
            // A nullable null as the fallback makes bad text return null instead of MinValue.
            Assert.Null(ParentSys.ToDouble("x", (double?)null));
            Assert.Equal(new DateTime(2024, 3, 5), ParentSys.ToDateTime("2024-03-05"));
            Assert.Equal(DateTime.MinValue, ParentSys.ToDateTime("x"));
            Assert.Equal(new DateTimeOffset(2024, 3, 5, 0, 0, 0, TimeSpan.FromHours(8)), ParentSys.ToDateTimeOffset("2024-03-05T00:00:00+08:00", DateTimeOffset.MinValue));
            Assert.Null(ParentSys.ToDateTimeOffset("x", (DateTimeOffset?)null));
            Assert.Equal("d", ParentSys.ToString(DBNull.Value, "d"));
            Assert.True(ParentSys.ToBoolean("true"));
            // Only true or false text converts, so "1" gives false.
            Assert.False(ParentSys.ToBoolean("1"));
            Assert.Equal(new byte[] { 1 }, ParentSys.ToBytes(new byte[] { 1 }));
            // A value that is not already a byte array gives null; text is not encoded by this
            // call.
            Assert.Null(ParentSys.ToBytes("1"));
            Assert.Equal(new byte[] { 65, 66 }, ParentSys.TextToBytes("AB", Encoding.ASCII));
            // Null text gives an empty array, not null.
            Assert.Empty(ParentSys.TextToBytes(null, Encoding.ASCII));
        }

        // Job 14
        [Fact]
        public void DateHelpers()
        {
            // Weeks run Sunday to Saturday, as the begin and end dates below show, so the first
            // Sunday of this year starts week 2.
            Assert.Equal(2, utilDate.GetDateWeek(new DateTime(2024, 1, 7)));
            Assert.Equal(new DateTime(2024, 1, 7), utilDate.GetWeekBeginDate(2024, 2));
            Assert.Equal(new DateTime(2024, 1, 13), utilDate.GetWeekEndDate(2024, 2));
            // The time of day is dropped; the number is year * 10000 + month * 100 + day.
            Assert.Equal(20240305, utilDate.GetDateNumber(new DateTime(2024, 3, 5, 23, 0, 0)));
            Assert.Equal(new DateTime(2024, 3, 5), utilDate.GetDateTime(20240305));
            // Month 13 is not a real date, so null comes back.
            Assert.Null(utilDate.GetDateTime(20241305));
            Assert.Equal("05.03.2024", utilDate.GetDateTimeFormat(20240305, "dd.MM.yyyy"));
            // Zero is written as all-zero parts instead of failing.
            Assert.Equal("0000/00/00", utilDate.GetDateString(0));
            // The Taiwan year is the Gregorian year minus 1911, so 2024 becomes 113, placed in
            // front of the same MMdd.
            Assert.Equal(1130305, utilDate.ToTaiwanDate(20240305));
            Assert.Equal(20240305, utilDate.ToGregorianDate(1130305));
            Assert.Equal(1130305, utilDate.TaiwanDateToInt32("113/03/05"));
            // Mixed separators are rejected with 0, while all slashes or all dots are accepted.
            Assert.Equal(0, utilDate.TaiwanDateToInt32("113/03.05"));
            Assert.Equal(20240305, utilDate.TaiwanDateToGregorianDateInt32("113.03.05"));
            Assert.Equal(new DateTime(2024, 3, 5), utilDate.TaiwanDateToGregorianDate("1130305"));
            // An impossible month in the Taiwan number gives null.
            Assert.Null(utilDate.TaiwanDateToGregorianDate("1131305"));
            // The short form is the weekday character alone, and the Middle and Long forms add
            // their prefixes.
            Assert.Equal("二", utilDate.GetChineseWeekDay(new DateTime(2024, 3, 5)));
            Assert.Equal("週二", utilDate.GetChineseWeekDay(new DateTime(2024, 3, 5), utilDate.ChineseWeekDay.Middle));
            Assert.Equal("星期二", utilDate.GetChineseWeekDay(new DateTime(2024, 3, 5), utilDate.ChineseWeekDay.Long));
        }

        // Job 15
        [Fact]
        public void LunisolarDateOfADayAndItsText()
        {
            // LeapMonth is the position of the leap month within this lunar year, or 0 when the
            // year has none.
            utilLunisolarDate Day = utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2023, 4, 25, 9, 5, 0));
            // This day falls in the fourth month of its lunar year, which comes after the leap
            // month at position 3, so it is reported as month 3.
            Assert.Equal((3, 3, 6), (Day.LeapMonth, Day.LunisolarMonth, Day.LunisolarDay));
            // The text joins the Gregorian date and weekday, the lunar month and day, and the
            // time, with the hour unpadded and the minutes padded.
            Assert.Equal("2023年4月25日 星期二 | 農曆：3 月 6 日 | 現在時間：9:05", Day.ToString());
            Day = utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2024, 2, 10));
            // The first day of a lunar year with no leap month reports 0, 1 and 1.
            Assert.Equal((0, 1, 1), (Day.LeapMonth, Day.LunisolarMonth, Day.LunisolarDay));
        }

        [Fact]
        public void ADayInALeapMonthGetsTheNumberOfTheMonthBeforeIt()
        {
            utilLunisolarDate Day = utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2023, 4, 1));
            // A day inside the leap month gets the number of the month before it, 2 here.
            Assert.Equal((2, 11), (Day.LunisolarMonth, Day.LunisolarDay));
        }

        // Job 16
        [Fact]
        public void WritesAMessageToADatedLogFile()
        {
            string FilePath = Path.Combine(Path.GetTempPath(), "briratortests", Guid.NewGuid().ToString("N"), "Logs");
            // The Logs folder under a new Guid folder does not exist yet, so WriterMessage creates
            // it.
            utilLogs.WriterMessage(FilePath, "Job", "first");
            // An exception's message is written with its surrounding spaces trimmed.
            utilLogs.WriterMessage(FilePath, "Job", new Exception(" second "));
            // Both messages land in one file named after the log name and today's date, one line
            // each.
            string[] Lines = File.ReadAllLines(FilePath + "\\Job_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.Equal(2, Lines.Length);
            // Each line starts with the time, to four fractional digits, in brackets, followed by
            // a colon and the message.
            Assert.Matches(@"^\[\d\d:\d\d:\d\d\.\d{4}\]:first$", Lines[0]);
            Assert.EndsWith("]:second", Lines[1]);
        }
    }
}
