namespace BriraTor
{
	using System;
	using System.Text;
	using System.Data;
	using System.Data.Common;
	/// <summary>
	/// 父系應用程式關聯
	/// </summary>
	public class ParentSys
	{
		#region Convert/Parse

		/// <summary>
		/// 轉換物件內容為數字
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>數字</returns>
		public static int ToInt32(object Value)
		{
			// Failure and null both return int.MinValue, so callers test against it to detect a
			// missing value.
			return ToInt32(Value, int.MinValue);
		}

		/// <summary>
		/// 轉換物件內容為數字
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>數字</returns>
		public static long ToInt64(object Value)
		{
			return ToInt64(Value, long.MinValue);
		}

		/// <summary>
		/// 轉換物件內容為倍精度數字
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>數字</returns>
		public static double ToDouble(object Value)
		{
			return ToDouble(Value, double.MinValue);
		}

		/// <summary>
		/// 轉換物件內容為日期時間
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>日期時間</returns>
		public static DateTime ToDateTime(object Value)
		{
			return ToDateTime(Value, DateTime.MinValue);
		}

		/// <summary>
		/// 轉換物件內容為字串
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>字串內容</returns>
		public static string ToString(object Value)
		{
			return ToString(Value, null);
		}

		/// <summary>
		/// 轉換物件內容為布林值
		/// </summary>
		/// <param name="Value">object</param>
		/// <returns>布林值</returns>
		public static bool ToBoolean(object Value)
		{
			return ToBoolean(Value, false);
		}

		/// <summary>
		/// 轉換物件內容為數字
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>數字</returns>
		public static int ToInt32(object Value, int Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					// Parsing goes through ToString with the current culture, so "1.5" or "1,000"
					// fails and returns Default.
					return int.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// 轉換物件內容為數字
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>數字</returns>
		public static long ToInt64(object Value, long Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					return long.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// 轉換物件內容為倍精度數字
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>數字</returns>
		public static double ToDouble(object Value, double Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					// Parsing follows the current culture's decimal separator; e.g. "1.5" may fail
					// under a comma culture.
					return double.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// 轉換物件內容為倍精度數字
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>數字</returns>
		public static double? ToDouble(object Value, double? Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					return double.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// 轉換物件內容為日期時間
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>日期時間</returns>
		public static DateTime ToDateTime(object Value, DateTime Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					// Any string DateTime.Parse accepts under the current culture succeeds,
					// including date-only text giving midnight.
					return DateTime.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		///  ToDateTimeOffset an DateTime with time zone offset.
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>日期時間偏移差(適用於跨時差的差異查證)。</returns>
		public static DateTimeOffset ToDateTimeOffset(object Value, DateTimeOffset Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					DateTimeOffset dtoffset = Default;
					if (DateTimeOffset.TryParse(Value.ToString(), out dtoffset))
					{
						return dtoffset;
					}
					else
					{
						return Default;
					}
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		///  ToDateTimeOffset an DateTime with time zone offset.
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>日期時間偏移差(適用於跨時差的差異查證)。</returns>
		public static DateTimeOffset? ToDateTimeOffset(object Value, DateTimeOffset? Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					DateTimeOffset dtoffset = DateTimeOffset.MinValue;
					if (DateTimeOffset.TryParse(Value.ToString(), out dtoffset))
					{
						return dtoffset;
					}
					else
					{
						return Default;
					}
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// 轉換物件內容為字串
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>字串內容</returns>
		public static string ToString(object Value, string Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					return Value.ToString();
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		///  轉換物件內容為布林值
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>布林值</returns>
		public static bool ToBoolean(object Value, bool Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					// Only "True"/"False" text, in any case, parses; "1" or "Y" returns Default.
					return bool.Parse(Value.ToString());
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		///  轉換物件內容為 byte 陣列
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <returns>byte[]</returns>
		public static byte[] ToBytes(object Value)
		{
			return ToBytes(Value, null);
		}

		/// <summary>
		///  轉換物件內容為 byte 陣列
		/// </summary>
		/// <param name="Value">要轉換的物件物件</param>
		/// <param name="Default">轉換失敗的預設值</param>
		/// <returns>byte[]</returns>
		public static byte[] ToBytes(object Value, byte[] Default)
		{
			try
			{
				if (Value == null || Convert.IsDBNull(Value))
				{
					return Default;
				}
				else
				{
					// Only a value that already is a byte array succeeds; strings are not encoded
					// and return Default.
					return ((byte[])Value);
				}
			}
			catch
			{
				return Default;
			}
		}

		/// <summary>
		/// Convert Text to byte[] on specify encoding
		/// </summary>
		/// <param name="text">text</param>
		/// <param name="encoding">text encoding</param>
		/// <returns>byte[]</returns>
		public static byte[] TextToBytes(string text, Encoding encoding)
		{
			if (text == null)
			{
				// Null text gives an empty array rather than null.
				return new byte[0];
			}
			return encoding.GetBytes(text);
		}
		#endregion
	}
}
