namespace BriraTor.UtilityLayer
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;

	/// <summary>
	/// 日期與時間
	/// </summary>
	public class utilDate : ParentSys
	{
		#region 日期使用公用工具

		/// <summary>
		/// 取得本日的年度週數
		/// </summary>
		/// <returns>年度週數</returns>
		public static int GetDateWeek(DateTime date)
		{
			return GetDateWeek(date, CultureInfo.CurrentCulture.Calendar, DayOfWeek.Sunday);
		}

		/// <summary>
		/// 設定每個禮拜的第一天，取得指定開始日期的年度週數
		/// </summary>
		/// <param name="date">日期</param>
		/// <param name="calender">取得用曆法</param>
		/// <param name="FirstDayOfWeek">指定開始日期</param>
		/// <returns>年度週數</returns>
		public static int GetDateWeek(DateTime date, Calendar calender, DayOfWeek FirstDayOfWeek)
		{
			return calender.GetWeekOfYear(date, CalendarWeekRule.FirstDay, FirstDayOfWeek);
		}

		/// <summary>
		/// 取得年度第一週第一天的日期時間
		/// </summary>
		/// <param name="year">年度</param>
		/// <param name="week">年度週數</param>
		/// <returns>日期時間</returns>
		public static DateTime GetWeekBeginDate(int year, int week)
		{
			DateTime date = new DateTime(year, 1, 1);
			// Backs up to the Sunday on or before 1 January; e.g. if 1 January is a Wednesday (3),
			// week 1 begins three days earlier.
			return date.AddDays((week - 1) * 7 - (int)date.DayOfWeek);
		}

		/// <summary>
		/// 取得年度第一週最後一天的日期時間
		/// </summary>
		/// <param name="year">年度</param>
		/// <param name="week">年度週數</param>
		/// <returns>日期時間</returns>
		public static DateTime GetWeekEndDate(int year, int week)
		{
			DateTime date = new DateTime(year, 1, 1);
			// Ends on the Saturday closing that week, six days after GetWeekBeginDate for the same
			// year and week.
			return date.AddDays((week * 7) - (int)date.DayOfWeek - 1);
		}

		/// <summary>
		/// 將目前日期生成 yyyymmdd 數字日期格式
		/// </summary>
		/// <returns>日期 yyyymmdd</returns>
		public static int GetDateNumber()
		{
			return GetDateNumber(DateTime.Now.Date);
		}

		/// <summary>
		/// 將日期生成 yyyymmdd 數字日期格式
		/// </summary>
		/// <param name="date">日期時間物件</param>
		/// <returns>日期 yyyymmdd</returns>
		public static int GetDateNumber(DateTime date)
		{
			// Example: 2024-03-05 becomes 20240305.
			return date.Date.Year * 10000 + date.Date.Month * 100 + date.Date.Day;
		}

		/// <summary>
		/// 根據 yyyymmdd 數字日期格式生成日期時間物件
		/// </summary>
		/// <param name="idate">日期日字 yyyymmdd</param>
		/// <returns>日期時間</returns>
		public static DateTime? GetDateTime(int idate)
		{
			try
			{
				// Example: 20240305 gives year 2024, month 3, day 5; an impossible date like month
				// 13 makes the constructor throw, returning null.
				int year = idate / 10000 % 10000;
				int month = idate / 100 % 100;
				int day = idate % 100;

				return new DateTime(year, month, day);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 根據 yyyymmdd 數字日期格式以自訂格式輸出日期文字
		/// </summary>
		/// <param name="idate">日期日字 yyyymmdd</param>
		/// <param name="format">輸出格式</param>
		/// <returns>日期字串</returns>
		public static string GetDateTimeFormat(int idate, string format = "yyyy/MM/dd")
		{
			string value = null;
			DateTime? dt = GetDateTime(idate);

			if (dt != null)
			{
				try
				{
					value = dt.Value.ToString(format);
				}
				catch
				{
					value = null;
				}
			}

			return value;
		}

		/// <summary>
		/// 根據 yyyymmdd 數字日期格式以 yyyy/MM/dd 輸出日期文字
		/// </summary>
		/// <param name="idate">日期日字 yyyymmdd</param>
		/// <returns>日期字串</returns>
		public static string GetDateString(int idate)
		{
			int year = idate / 10000 % 10000;
			int month = idate / 100 % 100;
			int day = idate % 100;

			// No validation here: 0 prints as 0000/00/00.
			return year.ToString().PadLeft(4, '0') + "/" +
					month.ToString().PadLeft(2, '0') + "/" +
					day.ToString().PadLeft(2, '0');
		}

		/// <summary>
		/// 根據日期時間取得中文輸出字元
		/// </summary>
		/// <param name="date">日期時間</param>
		/// <param name="chineseWeekDay">輸出格式</param>
		/// <returns>星期的文字</returns>
		public static string GetChineseWeekDay(DateTime date, ChineseWeekDay chineseWeekDay = ChineseWeekDay.Short)
		{
			string week = "";
			switch (chineseWeekDay)
			{
				case ChineseWeekDay.Short:
					switch (date.DayOfWeek)
					{
						case DayOfWeek.Sunday:
							week = "日";
							break;
						case DayOfWeek.Monday:
							week = "一";
							break;
						case DayOfWeek.Tuesday:
							week = "二";
							break;
						case DayOfWeek.Wednesday:
							week = "三";
							break;
						case DayOfWeek.Thursday:
							week = "四";
							break;
						case DayOfWeek.Friday:
							week = "五";
							break;
						case DayOfWeek.Saturday:
							week = "六";
							break;
						default:
							break;
					}
					break;

				case ChineseWeekDay.Middle:
					switch (date.DayOfWeek)
					{
						case DayOfWeek.Sunday:
							week = "週日";
							break;
						case DayOfWeek.Monday:
							week = "週一";
							break;
						case DayOfWeek.Tuesday:
							week = "週二";
							break;
						case DayOfWeek.Wednesday:
							week = "週三";
							break;
						case DayOfWeek.Thursday:
							week = "週四";
							break;
						case DayOfWeek.Friday:
							week = "週五";
							break;
						case DayOfWeek.Saturday:
							week = "週六";
							break;
						default:
							break;
					}
					break;

				case ChineseWeekDay.Long:
					switch (date.DayOfWeek)
					{
						case DayOfWeek.Sunday:
							week = "星期日";
							break;
						case DayOfWeek.Monday:
							week = "星期一";
							break;
						case DayOfWeek.Tuesday:
							week = "星期二";
							break;
						case DayOfWeek.Wednesday:
							week = "星期三";
							break;
						case DayOfWeek.Thursday:
							week = "星期四";
							break;
						case DayOfWeek.Friday:
							week = "星期五";
							break;
						case DayOfWeek.Saturday:
							week = "星期六";
							break;
						default:
							break;
					}
					break;

				default:
					break;
			}

			return week;
		}

		/// <summary>
		/// 依照公元年轉成民國年度
		/// </summary>
		/// <param name="yyyyMMdd">公元年的 yyyyMMdd</param>
		/// <returns>台灣年 yyyMMdd</returns>
		public static int ToTaiwanDate(int yyyyMMdd)
		{
			int year = yyyyMMdd / 10000 % 10000;
			int month = yyyyMMdd / 100 % 100;
			int day = yyyyMMdd % 100;

			// Example: 20240305 gives (2024 - 1911) = 113, so 1130305.
			return ((year - 1911) * 10000) + (month * 100) + day;
		}

		/// <summary>
		/// 依照民國年度轉成公元年
		/// </summary>
		/// <param name="yyyMMdd">台灣年 yyyMMdd</param>
		/// <returns>公元年的 yyyyMMdd</returns>
		public static int ToGregorianDate(int yyyMMdd)
		{
			int year = yyyMMdd / 10000 % 10000;
			int month = yyyMMdd / 100 % 100;
			int day = yyyMMdd % 100;

			// Example: 1130305 gives year 113 + 1911 = 2024, so 20240305.
			return ((year + 1911) * 10000) + (month * 100) + day;
		}

		/// <summary>
		/// 依照民國年度 yyyMMdd 轉換成 yyyyMMdd 型態
		/// </summary>
		/// <param name="yyyMMdd">民國年度 yyyMMdd</param>
		/// <returns>日期數字型態 yyyyMMdd，如果字串格式有誤則會傳回 0。</returns>
		public static int TaiwanDateToInt32(string yyyMMdd)
		{
			// The backreference forces one separator style throughout; "113/03/05", "113.03.05"
			// and "1130305" pass, "113/03.05" does not. A null string throws.
			if (Regex.Match(yyyMMdd, @"^\d{3,4}([/.]*)\d{2}\1\d{2}$").Success)
			{
				// The separators are stripped so only digits remain for parsing.
				return ToInt32(yyyMMdd.Replace("/", "").Replace(".", ""));
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// 依照民國年度 yyyMMdd 轉換成公元年 yyyyMMdd 型態
		/// </summary>
		/// <param name="yyyMMdd">民國年度 yyyMMdd</param>
		/// <returns>公元年的 yyyyMMdd</returns>
		public static int TaiwanDateToGregorianDateInt32(string yyyMMdd)
		{
			int yyyymmdd = TaiwanDateToInt32(yyyMMdd);
			// A rejected format returns 0 instead of converting, so 0 means the input was invalid.
			return (yyyymmdd > 0 ? ToGregorianDate(yyyymmdd) : 0);
		}

		/// <summary>
		/// 依照民國年度 yyyMMdd 轉換成公元年 DateTime 型態
		/// </summary>
		/// <param name="yyyMMdd">民國年度 yyyMMdd</param>
		/// <returns>公元年的 DateTime</returns>
		public static DateTime? TaiwanDateToGregorianDate(string yyyMMdd)
		{
			int yyyymmdd = TaiwanDateToInt32(yyyMMdd);
			// Null covers both a rejected format and a converted date that does not exist.
			return (yyyymmdd > 0 ? GetDateTime(ToGregorianDate(yyyymmdd)) : null);
		}
		#endregion

		public enum ChineseWeekDay { Short = 0, Middle = 1, Long = 2 };
	}
}
