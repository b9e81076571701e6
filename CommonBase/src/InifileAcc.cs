using System.Text;
using System.Runtime.InteropServices;

namespace Common.Base
{
	/// <summary>
	/// iniファイルのAPIをそのまま公開するクラスです。
	/// </summary>
	public class InifileAcc
	{
		/// <summary>iniファイルから文字列を取得するAPI</summary>
		[DllImport("kernel32.dll")]
		public static extern uint GetPrivateProfileString(
			string lpAppName,
			string lpKeyName,
			string lpDefault,
			StringBuilder lpReturnedString,
			uint nSize,
			string lpFileName);

		/// <summary>iniファイルに文字列を書き込むAPI</summary>
		[DllImport("kernel32.dll")]
		public static extern bool WritePrivateProfileString(
			string lpApplicationName,
			string lpKeyName,
			string lpString,
			string lpFileName);
	}
}
