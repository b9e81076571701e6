namespace Common.Base
{
	/// <summary>
	/// ODBCクラスで使われるDBの実行状況フラグです。
	/// </summary>
	/// <include file="Common.Base.Doc.xml" path='D/ENUM[@name="DB_STATUS"]/remarks/*' />
	public enum ODBC_STATE : int
	{
		/// <summary>
		/// No explicit values are set, so IDLE is 0, NG 1 and OK 2. The default of each enum is its
		/// first member.
		/// </summary>
		IDLE,
		NG,
		OK
	}

	/// <summary>
	/// ODBCクラスで使われるSQLの実行状況フラグです。
	/// </summary>
	/// <include file="Common.Base.Doc.xml" path='D/ENUM[@name="SQL_TYPE"]/remarks/*' />
	public enum SQL_TYPE : int
	{
		/// <summary>SQLは実行されませんでした</summary>
		NONE,
		/// <summary>クエリー実行により、データリーダーオブジェクトを返します</summary>
		READER,
		/// <summary>非クエリー実行の場合に使われます</summary>
		NON_QUERY,
		/// <summary>クエリー実行により、Scalar値を返します</summary>
		SCALAR
	}
}
