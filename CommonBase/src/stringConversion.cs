/*
 * Static helpers that escape and unescape XML special characters, pull the values of Name= and
 * Size= tokens out of text, join arrays into comma-separated text and split text on whitespace or
 * commas. The patterns are built once into static Regex fields shared by all calls.
 */
using System;
using System.Text.RegularExpressions;
using Common;
using Common.Base;

namespace Common.Base
{
	/// <summary>XML文字列とそうでない文字列を相互変換するクラスです。</summary>
	public class stringConversion
	{
		#region 内部変数

		private LogWriter	logger		=	null;
		
		/// <summary>
		/// .NET's \s covers Unicode spaces, including the full-width ideographic space, so
		/// SplitSpace splits on those too.
		/// </summary>
		private static Regex	spaceRegex	=	new Regex(@"\s+");
		private static Regex	scRegex		=	new Regex(@"[\s,]+");
		private static Regex	fileRegex	=	new Regex(@"^(([a-zA-Z]:)|.)[^:]*$");
		/// <summary>
		/// Spaces are allowed in the value, but not a following key: "Name=Foo Bar Size=3" yields "Foo Bar".
		/// </summary>
		private static Regex	nameRegex	=	new Regex(@"Name=([\w\s]+?)(?=\s+\w+=|[^\w\s]|$)");
		private static Regex	sizeRegex	=	new Regex(@"Size=(\d+)");

		#endregion
		// ----

		// ------------------------------------------------------------
		// コンストラクタ
		// ------------------------------------------------------------
		#region コンストラクタ
		// **********
		// ----

		/// <summary>オブジェクトを初期化します。</summary>

		public stringConversion()
		{
			logger		=	LogWriter.GetInstance();
		}

		// ----
		// **********
		#endregion
		
		// ------------------------------------------------------------
		// メソッド
		// ------------------------------------------------------------
		#region メソッド
		// **********
		// ----

		/// <summary>指定のXMLエンコードされた文章を文章へデコードします。</summary>
		public static string FromXmlText(string xmltext)
		{
			if (xmltext.Trim().Length.Equals(0))
				return	xmltext;

			xmltext	=	xmltext.Replace("&lt;", "<");
			xmltext	=	xmltext.Replace("&gt;", ">");
			xmltext	=	xmltext.Replace("&apos;", "'");
			xmltext	=	xmltext.Replace("&#39;", "'");
			// &amp; is decoded last so "&amp;lt;" becomes "&lt;" rather than "<".
			xmltext	=	xmltext.Replace("&amp;", "&");

			return	xmltext;
		}

		// ----

		/// <summary>指定の文章をXMLエンコードされた文章にエンコードします。</summary>
		public static string ToXmlText(string xmltext)
		{
			if (xmltext.Trim().Length.Equals(0))
				return	xmltext;

			// & is encoded first so the entities added below are not encoded again: "a<b" becomes
			// "a&lt;b", not "a&amp;lt;b".
			xmltext	=	xmltext.Replace("&", "&amp;");
			xmltext	=	xmltext.Replace("<", "&lt;");
			xmltext	=	xmltext.Replace(">", "&gt;");
			// Round trip: "a<'b" encodes to "a&lt;&apos;b", which FromXmlText turns back into
			// "a<'b".
			xmltext	=	xmltext.Replace("'", "&apos;");

			return	xmltext;
		}
		
		// ----

		/// <summary>Name=?の?の部分を返します。</summary>

		public static string GetName(string value)
		{
			Match	m	=	nameRegex.Match(value);
			if (!m.Success || m.Groups.Count.Equals(1))
			{
				return	string.Empty;
			}

			// The lazy capture stops at the lookahead: "Name=Foo;x" gives "Foo" because the
			// semicolon ends it; no match yields an empty string.
			return	m.Groups[1].Value;
		}

		/// <summary>Size=?を捜して、その?の部分を返します。</summary>

		public static int GetSize(string value)
		{
			Match	m	=	sizeRegex.Match(value);
			if (!m.Success || m.Groups.Count.Equals(1))
			{
				return	0;
			}

			// The first Size= wins: "Size=12px" gives 12; no match gives 0, and a digit run beyond
			// int range makes Convert.ToInt32 throw OverflowException.
			return	Convert.ToInt32(m.Groups[1].Value);
		}

		// ----

		/// <summary>文字列配列をCSVデータに変換します。</summary>
		
		public static string CreateCSV(string[] values)
		{
			if (values == null) 
			{
				return	string.Empty;
			}

			// Values are joined without quoting, so an element holding a comma reads back as two
			// fields; null elements become empty fields.
			return	string.Join(",", values);
		}
		
		/// <summary>整数配列をCSVデータに変換します。</summary>
		
		public static string CreateCSV(int[] values)
		{
			// Unlike the string overload, a null array throws here; {1,-2,3} becomes "1,-2,3".
			string[] buf	=	new string[values.Length];
			for (int i=0; i<values.Length; i++)
			{
				buf[i]		=	values[i].ToString();
			}
			return	CreateCSV(buf);
		}
		
		/// <summary>byte配列をCSVデータに変換します。</summary>
		
		public static string CreateCSV(byte[] values)
		{
			string[] buf	=	new string[values.Length];
			for (int i=0; i<values.Length; i++)
			{
				buf[i]		=	values[i].ToString();
			}
			return	CreateCSV(buf);
		}

		// ----

		/// <summary>全角スペースを含んだ半角スペース列で文字列を分割します。</summary>
		
		public static string[] SplitSpace(string buffer)
		{
			// Leading whitespace yields an empty first element: "  a b" gives "", "a", "b".
			return	spaceRegex.Split(buffer);
		}
		
		/// <summary>カンマでも区切るSplit</summary>

		public static string[] SplitSpaceComma(string buffer)
		{
			// Commas become spaces and the ends are trimmed first, so "a, b,,c" gives "a", "b",
			// "c" with no empty parts; empty input gives one empty string.
			return	scRegex.Split(buffer.Replace(",", " ").Trim());
		}
		#endregion
	}
}
