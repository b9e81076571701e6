/*
 * Groups shared string constants: the extension for log files and five numbered placeholder
 * tokens, PARAM_0 to PARAM_4, used as substitution markers for parameter values.
 */
namespace Common.Base
{
	public struct Const
	{
		#region LOG_*

		/// <summary>ログファイルの拡張子</summary>
		public const string LOG_EXTENSION	=	@".log";

		#endregion

		#region PARAM_*

		/// <summary>パラメータ用変数置き換え文字列 0</summary>
		public const string PARAM_0			=	"@PARAM0";
		/// <summary>パラメータ用変数置き換え文字列 1</summary>
		public const string PARAM_1			=	"@PARAM1";
		/// <summary>パラメータ用変数置き換え文字列 2</summary>
		public const string PARAM_2			=	"@PARAM2";
		/// <summary>パラメータ用変数置き換え文字列 3</summary>
		public const string PARAM_3			=	"@PARAM3";
		/// <summary>パラメータ用変数置き換え文字列 4</summary>
		public const string PARAM_4			=	"@PARAM4";

		#endregion
	}
}
