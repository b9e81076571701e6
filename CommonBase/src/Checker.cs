/*
 * Provides string and path checks through one shared instance, which the static constructor
 * creates and GetInstance returns. Most checks measure a string in bytes, using Shift_JIS or
 * UTF-16 encodings cached in static fields. Others compare a string's characters, or its
 * Encoding.Default bytes, against fixed allowed sets. The rest test file existence, numeric
 * parsing or a trailing directory separator. No method writes to a field, so the one instance can
 * serve every caller.
 */
using System;
using System.IO;
using System.Text;

namespace Common.Base
{
	/// <summary>
	/// Checker は、各種判定を行うクラスです。
	/// </summary>
	/// <remarks>
	/// </remarks>
	/// <include file="Common.Base.Doc.xml" path='D/CLS[@name="Checker"]/remarks/*' />

	public class Checker
	{
		#region フィールド

		/// <summary>
		/// Allowed characters for IsRegFieldName; matching is case-sensitive, so lower-case letters
		/// fail.
		/// </summary>
		private const					string				TABLE_FIELD_NAME 	= "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_";
		/// <summary>
		/// Set once in the static constructor and reused by every byte-count check.
		/// </summary>
		internal static					Encoding			encSJIS;
		internal static					Encoding			encUNIC;
		
		#endregion

		#region 内部変数

		/// <summary>
		/// Characters IsMark looks for.
		/// </summary>
		private char[]	mark = new char[] {'<', '>', '\'', '"', '&'};
		private static Checker target = null;

		#endregion
		// ----

		// ------------------------------------------------------------
		// コンストラクタ
		// ------------------------------------------------------------
		#region コンストラクタ
		// **********
		// ----

		/// <summary>文字コードをセットアップします。</summary>

		static Checker()
		{
			encSJIS		=	Encoding.GetEncoding("Shift_JIS");
			encUNIC		=	Encoding.GetEncoding("Unicode");

			// Created here so GetInstance always hands back this same object.
			target = new Checker();
		}

		// ----

		/// <summary>オブジェクトを初期化します。</summary>

		private Checker()
		{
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

		/// <summary>オブジェクトを生成します。</summary>

		public static Checker GetInstance()
		{
			return	target;
		}

		// ----

		/// <summary>パス文字列の終端を整えます。</summary>
		/// <remarks>
		/// <para>パス文字列のディレクトリ区切りが不足していれば追加します。</para>
		/// </remarks>
		/// <param name="path">パス文字列</param>
		/// <returns>修復されたパス文字列</returns>

		public string PathString(string path)
		{
			//パス文字列の終端にディレクトリ区切りを補う
			if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				path = path + Path.DirectorySeparatorChar.ToString();
			
			// On Windows, "C:\data" becomes "C:\data\"; a path already ending in the separator is
			// returned unchanged.
			return path;
		}
		// ----

		/// <summary>ファイルが存在するか検証します。</summary>
		/// <param name="filename">ファイル名(パスからファイル名)</param>
		/// <returns>ファイルが存在すればTRUE</returns>

		public bool FileExists(string filename)
		{
			// Whitespace-only names return false before File.Exists is reached.
			return	!filename.Trim().Length.Equals(0) && File.Exists(filename);
		}

		// ----

		/// <summary>数値であるか検証します。</summary>

		public bool IsNumeric(string value)
		{
			if (value == null || value.Trim().Length.Equals(0))
				return	false;
			
			try
			{
				// Parsed with the current culture; any exception from parsing yields false.
				double.Parse(value);
			}
			catch (Exception)
			{
				return	false;
			}

			return	true;
		}

		// ----

		/// <summary>全角であるか検証します。</summary>
		/// <remarks>
		/// 判定はShift_JISによるバイト数で行います。
		/// </remarks>

		public bool IsZenkaku(string value)
		{
			int	num		=	encSJIS.GetByteCount(value);

			// Every character must take two Shift_JIS bytes: "あい" gives 4 = 2×2, true; "aあ" gives
			// 3, false; an empty string gives 0 = 0, true.
			return	(num == value.Length * 2);
		}

		// ----

		/// <summary>半角であるか検証します。</summary>
		/// <remarks>
		/// 判定はShift_JISによるバイト数で行います。
		/// </remarks>

		public bool IsHankaku(string value)
		{
			int	num		=	encSJIS.GetByteCount(value);

			// True only when every character takes one byte: "abc" gives 3 = 3; empty input is
			// also true.
			return	(num == value.Length);
		}
		
		// ----

		/// <summary>電話番号で使われる文字か検証します。</summary>

		public bool IsTelNumber(string value)
		{
			// The bytes depend on the system default encoding; an empty string has no bytes and
			// passes.
			byte[] buf	=	Encoding.Default.GetBytes(value);
			foreach (byte b in buf)
			{
				if (!(
					b == 0x23 || 
					b == 0x2a || 
					b == 0x30 || 
					b == 0x31 ||
					b == 0x32 ||
					b == 0x33 ||
					b == 0x34 ||
					b == 0x35 ||
					b == 0x36 ||
					b == 0x37 ||
					b == 0x38 ||
					b == 0x39 ||
					b == 0x2D))
					return	false;
			}

			return	true;
		}
		
		/// <summary>指定byte数を超えるか検証します。</summary>

		public bool IsByte(string value, int intByte)
		{
			int	num		=	encSJIS.GetByteCount(value);

			// True when the value is longer than the limit: "あa" is 3 bytes, so a limit of 2 gives
			// true and a limit of 3 gives false.
			return	(num > intByte);
		}
		
		// ----

		/// <summary>禁則文字を含んでいるか検証します。</summary>
		/// <remarks>
		/// <para>
		/// 含んでいる禁則文字は以下のものです。
		/// </para>
		/// <para>
		/// <list>
		/// <item>{&lt;}</item>
		/// <item>{&gt;}</item>
		/// <item>{'}</item>
		/// <item>{"}</item>
		/// <item>{&amp;}</item>
		/// </list>
		/// </para>
		/// </remarks>

		public bool IsMark(string value)
		{
			return	value.IndexOfAny(mark) > -1;
		}
		// ----

		/// <summary>半角のUnicodeコード表示文字か検証します。</summary>

		public bool IsHankakuUnicode(string value)
		{
			int	num		=	encUNIC.GetByteCount(value);
			byte[]	buf	=	encUNIC.GetBytes(value);

			// UTF-16 little-endian puts each character's high byte at the odd index, so a zero
			// there means a code below 0x100: 'A' is 41 00, true; 'あ' is 42 30, false.
			for (int i = 1; i < buf.Length; i += 2)
			{
				if (buf[i] != 0)
					return	false;
			}

			return	true;
		}
		
		// ----

		/// <summary>DB登録可能なフィールド名か検証します。</summary>
		public bool IsRegFieldName(string value)
		{
			for (int i = 0; i < value.Length; ++i)
			{
				// Each character is looked up as a one-character string: "USER_ID1" passes, "user"
				// fails, and an empty value passes.
				if (TABLE_FIELD_NAME.IndexOf(value.Substring(i, 1)) < 0)
					return	false;
			}

			return	true;
		}

		/// <summary>実数であるか検証します。</summary>
		public bool IsRealNumber(string value)
		{
			// Same byte test as IsTelNumber with a smaller allowed set; empty input passes.
			byte[] buf	=	Encoding.Default.GetBytes(value);
			foreach (byte b in buf)
			{
				if (!(
					b == 0x30 || 
					b == 0x31 ||
					b == 0x32 ||
					b == 0x33 ||
					b == 0x34 ||
					b == 0x35 ||
					b == 0x36 ||
					b == 0x37 ||
					b == 0x38 ||
					b == 0x39))
					return	false;
			}

			return	true;
		}
		#endregion
	}
}
