/*
 * Reads and writes ini file keys through the Win32 GetPrivateProfileString and
 * WritePrivateProfileString calls. Instances are cached per path in a static Hashtable:
 * GetInstance returns the cached manager for a path or creates one, and Clear drops an entry so
 * the next GetInstance builds a fresh one. The parameterless overload derives the path from the
 * running executable. Both accessors first ask Checker whether the file exists.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;

namespace Common.Base
{
	/// <summary>
	/// iniファイル操作専用クラスです。
	/// </summary>
	/// <remarks>
	/// <para>
	/// dllをP/Invokeして、ini抽出処理を行っています。
	/// </para>
	/// </remarks>
	/// <include file="Common.Base.Doc.xml" path='D/CLS[@name="IniFileManager"]/remarks/*' />

	public class IniFileManager
	{
		#region dllimport

		/// <summary>iniファイルから文字列を取得するAPI</summary>
		[DllImport("kernel32.dll", EntryPoint="GetPrivateProfileString")]
		private static extern uint GetPrivateProfileStringAPI(
			string lpAppName,
			string lpKeyName,
			string lpDefault,
			StringBuilder lpReturnedString,
			uint nSize,
			string lpFileName);

		/// <summary>iniファイルに文字列を書き込むAPI</summary>
		[DllImport("kernel32.dll", EntryPoint="WritePrivateProfileString")]
		private static extern bool WritePrivateProfileString(
			string lpApplicationName,
			string lpKeyName,
			string lpString,
			string lpFileName);
		
		#endregion
		#region 内部変数
		
		private Checker	checker			=	null;

		private string	inipath			=	string.Empty;

		#endregion
		
		private static Hashtable	table	=	null;

		// ----
		
		static IniFileManager()
		{
			table		=	new Hashtable();
		}

		/// <summary>オブジェクトを初期化します。</summary>
		
		private IniFileManager(string path)
		{
			inipath			=	path;
			checker			=	Checker.GetInstance();
		}
		
		public static IniFileManager GetInstance()
		{
			string	path	=	AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
				// Replaces the last four characters, taken to be an ending such as ".exe", with
				// ".ini": "C:\app\" plus "Tool.exe" gives "C:\app\Tool.ini".
				path		=	path.Substring(0, path.Length - 4) + ".ini";
			
			return	GetInstance(path);
		}
		
		public static IniFileManager GetInstance(string path)
		{
			if (!table.Contains(path))
				table.Add(path, new IniFileManager(path));

			return	(IniFileManager)table[path];
		}
		
		public static void Clear(string path)
		{
			if (table.Contains(path))
				table.Remove(path);
		}
		// ----

		/// <summary>キーに対する値を取得します。</summary>

		public string GetValue(string section, string key)
		{
			// A missing file gives an empty string without calling the API, the same result a
			// missing key gives.
			if (!checker.FileExists(inipath))
				return	string.Empty;

			// The API copies at most 255 characters plus the terminator into this buffer; longer
			// values come back truncated.
			StringBuilder sb	=	new StringBuilder(256);
			try
			{
				GetPrivateProfileStringAPI(section, key, string.Empty, sb, (uint)sb.Capacity, inipath);
			}
			catch	(Exception ex)
			{
				WinTools	win	=	WinTools.GetInstance();
				win.ErrorMessage(ex.Message);
			}

			return	sb.ToString();
		}
		
		/// <summary>キーに対する値を更新します。</summary>

		public bool SetValue(string section, string key, string value)
		{
			// Keys are only written into an existing file; a missing one returns false and is not
			// created.
			if (!checker.FileExists(inipath))
				return	false;
			
			bool	fRet	=	WritePrivateProfileString(section, key, value, inipath);

			return	fRet;
		}
	}
}
