/*
 * Keeps one instance, created in the static constructor, that shows message boxes titled 確認 or
 * エラー.
 */
using System.Windows.Forms;

namespace Common.Base
{
	/// <summary>
	/// WinTools の概要の説明です。メッセージボックスの表示を受け持ちます。
	/// </summary>
	public class WinTools
	{
		private static WinTools AppInstance;

		private WinTools()
		{
		}

		static WinTools()
		{
			AppInstance = new WinTools();
		}

		public static WinTools GetInstance()
		{
			return AppInstance;
		}

		/// <summary>
		/// メッセージを表示します。種別3は「はい／いいえ」を問い、「はい」でtrueを返します。
		/// </summary>
		public bool MessageShow(int nType, string sMessage)
		{
			// Any nType other than 3 shows an OK box and returns true, so only type 3 tells the
			// caller what the user chose.
			if (nType == 3)
				return MessageBox.Show(sMessage, "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

			MessageBox.Show(sMessage, "確認", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}

		/// <summary>エラーメッセージを表示します。</summary>
		public void ErrorMessage(string sMessage)
		{
			MessageBox.Show(sMessage, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
