/*
 * A ComboBox for table-style grid columns whose list is a DataView bound through DisplayMember and
 * ValueMember. It keeps key-up messages from the base control so the owning table's events handle
 * them. Two linear lookups scan the DataView rows, one mapping a display value to its value member
 * and the other mapping back.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Common.Base
{
	/// <summary>
	/// テーブルスタイル列で利用するための特殊なComboBoxです。
	/// </summary>
	/// <remarks>
	/// 標準ComboBoxを.Net ComboBoxクラスから継承し、テーブル内で利用できるように改造しました。
	/// 値から表示用文字列を得たり、表示用文字列から値を得る機能を追加しました。
	/// </remarks>
	/// <include file="Common.Base.Doc.xml" path='D/CLS[@name="ComboBoxPermitMessage"]/remarks/*' />

	public class DataGridComboBox : ComboBox
	{
		private const int WM_KEYUP = 0x0101;

//================================================================================
//	PROTECTED
//================================================================================
		// ****************************************
		/// <summary>キー入力の終了以外のメッセージを親クラスへ渡します</summary>

		protected override void WndProc(ref Message theMessage)
		{
			// WM_KEYUP is dropped here and never reaches ComboBox; every other message goes to the
			// base handler.
			if (theMessage.Msg == WM_KEYUP)
			{
				//標準コンボボックスならここでキー入力の終了を待ってキー単位のマッチングを行口を行うがここでは処理しない
				//起きるべき処理は親テーブルのイベントが引き受ける
			}
			else
				base.WndProc(ref theMessage);
		}
		// ****************************************

//================================================================================
//	PUBLIC
//================================================================================
		// ****************************************
		/// <summary>コンストラクタ</summary>
		/// <remarks>.Net 標準と同じです。但し、現クラスのリストはDisplayとValueで組み合わされたものしか操作できません。</remarks>

		public DataGridComboBox()
		{
		}
		
		// ----

		/// <summary>リスト表示文字列に対する値を検索する。</summary>
		/// <param name="display">探したいデータ</param>
		/// <returns>value</returns>

		public object FindValueMember(object display)
		{
			// DataSource must be a DataView; any other source type makes this cast throw.
			DataView vw		=	(DataView)DataSource;
			int nCount		=	vw.Count;
			for (int i=0; i<nCount; i++ )
			{
				object o	=	vw[i][this.DisplayMember];
				// Uses the argument's Equals, so types must match: an int 1 does not equal a long
				// 1. The first matching row wins.
				if(display.Equals(o))
				{
					return	vw[i][this.ValueMember];
				}
			}
			// No match returns DBNull.Value, not null.
			return	DBNull.Value;
		}
		// ----
		/// <summary>値に対する表示用文字列列表示文字列を検索する。</summary>
		/// <param name="value">探したいデータ</param>
		/// <returns>display</returns>

		public object FindDisplayMember(object value)
		{
			DataView vw		=	(DataView)DataSource;
			int nCount		=	vw.Count;
			for (int i=0; i<nCount; i++ )
			{
				object o	=	vw[i][this.ValueMember];
				if (value.Equals(o))
				{
					return	vw[i][this.DisplayMember];
				}
			}
			// Same not-found result as FindValueMember.
			return	DBNull.Value;
		}
	}
}
