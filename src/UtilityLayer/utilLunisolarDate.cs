namespace BriraTor.UtilityLayer
{
	using System;
	using System.Globalization;

	/// <summary>
	/// 台灣農曆日期計算與轉換
	/// </summary>
	public class utilLunisolarDate
	{
		/// <summary>
		/// 公歷年
		/// </summary>
		public int Year { get; set; }

		/// <summary>
		/// 公歷月
		/// </summary>
		public int Month { get; set; }

		/// <summary>
		/// 公歷日
		/// </summary>
		public int Day { get; set; }

		/// <summary>
		/// 公歷週數
		/// </summary>
		public DayOfWeek Week { get; set; }

		/// <summary>
		/// 閏月
		/// </summary>
		public int LeapMonth { get; set; }

		/// <summary>
		/// 農曆月
		/// </summary>
		public int LunisolarMonth { get; set; }

		/// <summary>
		/// 農曆日
		/// </summary>
		public int LunisolarDay { get; set; }

		/// <summary>
		/// 公歷日期 小時
		/// </summary>
		public int Hour { get; set; }

		/// <summary>
		/// 公歷日期 分鐘
		/// </summary>
		public int Minute { get; set; }

		/// <summary>
		/// 取得台灣農曆年日期物件
		/// </summary>
		/// <param name="BCDateTime">公歷日期</param>
		/// <returns>利用公版算法計算出的結果。</returns>
		public static utilLunisolarDate GetTaiwanLunisolar(DateTime BCDateTime)
		{
			TaiwanLunisolarCalendar TaiwanCal = new TaiwanLunisolarCalendar();
			utilLunisolarDate TaiwanLun = new utilLunisolarDate();
			TaiwanLun.Year = BCDateTime.Year;
			TaiwanLun.Month = BCDateTime.Month;
			TaiwanLun.Day = BCDateTime.Day;
			TaiwanLun.Week = BCDateTime.DayOfWeek;
			// The leap month is reported for the lunisolar year containing the date, not for the
			// Gregorian year.
			TaiwanLun.LeapMonth = TaiwanCal.GetLeapMonth(TaiwanCal.GetYear(BCDateTime));
			TaiwanLun.LunisolarMonth = TaiwanCal.GetMonth(BCDateTime);
			TaiwanLun.LunisolarDay = TaiwanCal.GetDayOfMonth(BCDateTime);
			TaiwanLun.Hour = BCDateTime.Hour;
			TaiwanLun.Minute = BCDateTime.Minute;

			// In a year with a leap month the calendar numbers months 1 to 13; subtracting one from
			// the leap month and the months after it gives the traditional month number, e.g. leap
			// month 7 (the leap sixth month) becomes 6 and month 8 becomes 7.
			if (TaiwanLun.LeapMonth > 0 && TaiwanLun.LeapMonth <= TaiwanLun.LunisolarMonth)
			{
				TaiwanLun.LunisolarMonth--;
			}

			return TaiwanLun;
		}

		/// <summary>
		/// 取得現在的台灣農曆年日期物件
		/// </summary>
		/// <returns>利用公版算法計算出的結果。</returns>
		public static utilLunisolarDate GetNowTaiwanLunisolar()
		{
			return GetTaiwanLunisolar(DateTime.Now);
		}

		/// <summary>
		/// 轉換成文字
		/// </summary>
		/// <returns>利用公版算法計算出的結果。</returns>
		public string ToString()
		{
			string week = "";
			switch (Week)
			{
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
				case DayOfWeek.Sunday:
					week = "星期天";
					break;
				default:
					break;
			}

			return string.Format("{0}年{1}月{2}日 {3} | 農曆：{4} 月 {5} 日 | 現在時間：{6}:{7}",
								Year,
								Month,
								Day,
								week,
								LunisolarMonth,
								LunisolarDay,
								Hour,
								Minute.ToString("00"));
		}
	}
}
