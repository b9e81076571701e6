/*
 * Converts a string to int, returning the fallback basenum whenever Convert.ToInt32 throws, e.g.
 * for "abc"; a null string converts to 0, not basenum.
 */
using System;

namespace Common.Base
{
	/// <summary>
	/// DataConversion は、文字列からデータを取り出すクラスです。
	/// </summary>
	
	public class DataConversion
	{

		// ----

		/// <summary>文字列をint値に変換します。</summary>

		public static int ToInt32(string src, int basenum)
		{
			try
			{
				return	Convert.ToInt32(src);
			}
			catch
			{
				return basenum;
			}
		}
	}
}
