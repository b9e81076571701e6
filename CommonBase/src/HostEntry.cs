namespace Common.Base
{
	/// <summary>接続情報クラス</summary>
	/// <remarks>
	/// <para>
	/// TCP用ソケットのブロッキングを行わないクラスが扱う接続情報です。
	/// </para>
	/// </remarks>
	/// <include file="Common.Base.Doc.xml" path='D/CLS[@name="HostEntry"]/remarks/*' />

	public class HostEntry
	{

		#region フィールド
		/// <summary>接続先ホスト名(IPアドレス)</summary>
		public string	sTargetHostName	=	string.Empty;
		/// <summary>接続先ポート番号</summary>
		public int		nTargetPort		=	0;
		#endregion

		// ------------------------------------------------------------
		// コンストラクタ
		// ------------------------------------------------------------
		#region コンストラクタ
		// ****************************************
		/// <summary>コンストラクタ</summary>
		/// <remarks>
		/// プロパティで設定する場合に使い、メソッドで一度に設定する場合は不要な場合があります。
		/// </remarks>
		public HostEntry()
		{
		}
		// ****************************************
		#endregion

	}
}
