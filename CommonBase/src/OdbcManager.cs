/*
 * Runs SQL over ODBC through one OdbcConnection held in an OdbcConn wrapper whose state is 0 when
 * closed and 2 when open. A caller sets odbc_conn.constr and calls connect_database, then nonQuery
 * or datasetFill, which refuse to run unless the state is 2. query instead connects by itself and
 * closes again afterwards. Failures are logged through LogWriter and returned as false or null.
 */
using System;
using System.Data;
using System.Data.Odbc;
using Common.Base;

namespace Common.Base {
    /// <summary> 
    /// 最適ではないが省力スピードの早い、ＤＢアクセス関数集
    /// 極少人数での開発のため。以下はＯＫ
    /// １．全てアップデーターでSPEDが十分の時
    /// ２．コミットできるトランザクション１つでの処理
    /// 機能過多：使いにくい
    /// ＳＱＬビルダー
    /// BEGIN TRAN
    /// DataAdapterのアップデータにジェネレートさせる●
    /// COMMIT
    ///【使い方】
    /// １．常にインスタンスを生成していると、デスコネされていたら再接続する
    /// 
    /// memo：2005.08.16
    /// </summary>
    public class OdbcManager {

        public OdbcConn odbc_conn;
        public DataSet ds;	//一時的に使用するクエリ結果格納DataSet
        public OdbcDataAdapter da;
        public OdbcCommandBuilder dr;
        private LogWriter logger = null;
        private string constr;


        public OdbcManager() {
            logger = LogWriter.GetInstance();
            odbc_conn = new OdbcConn();
            ds = new DataSet();
        }

        /// <summary>
        /// DB接続-状態自動確認
        /// </summary>
        public bool connect_database() {
            // Any state other than 0 or 2 is treated as a broken connection and not retried.
            if (odbc_conn.state == 2) return true;//２:OPEN

            if (odbc_conn.state != 0) {
                logger.ErrorLog("Database may be fall in invalided status,suddenly.");
                return false;
            }

            // Reopens a connection object that already exists; with none yet, open_database
            // creates one from constr.
            if (odbc_conn.odbcconn != null) {
                // Reopens the existing connection with the string it was built with; a later
                // change to constr does not apply on this path.
                try {
                    odbc_conn.odbcconn.Open();
                    odbc_conn.state = 2;
                    return true;
                } catch (Exception ex) {
                    logger.ErrorLog(ex.Message);
                    return false;
                }
            } else {
                try {
                    open_database();
                } catch (Exception ex) {
                    logger.ErrorLog(ex.Message);
                }
                // open_database returns without opening when constr is null or empty, which leaves
                // state 0, so the hint is logged and false is returned.
                if (odbc_conn.state != 2)
                    logger.ErrorLog("Please Set ODCB Connection String Like ;\"DSN=XXXX;\"");
                return odbc_conn.state == 2;
            }
        }

        /// <summary>
        /// 接続文字はインスタンス生成後に変更する可能性を残しておきたいので
        /// odobc_conn.constr への設定でお任せ
        /// </summary>
        private void open_database() {
            if (odbc_conn.constr == null) {
                logger.ErrorLog("Odbc Connection string is null. Abort...");
                return;
            } else {
                if (odbc_conn.constr.Equals(String.Empty)) {
                    logger.ErrorLog("Odbc Connection string is Empty. Abort...");
                    return;
                }
            }

            // With a connection already present, it is closed and a new one is built from the
            // current constr.
            if (odbc_conn.odbcconn == null) {
                odbc_conn.odbcconn = new OdbcConnection(odbc_conn.constr);
                odbc_conn.odbcconn.Open();
                odbc_conn.state = 2;
            } else {
                closed_database();
                odbc_conn.odbcconn = new OdbcConnection(odbc_conn.constr);
                odbc_conn.odbcconn.Open();
                odbc_conn.state = 2;
            }
        }

        /// <summary>
        /// アプリケーション終了指示＠クラス使用終了時、滅多に準備されちゃあいない
        /// □引数：なし
        /// ◇戻値：なし
        /// </summary>
        public void close_databse() {
            // state is reset only when Close succeeds or is not needed; if Close throws, state is
            // left unchanged.
            try {
                if (odbc_conn.state != 0)
                    odbc_conn.odbcconn.Close();

                odbc_conn.state = 0;
            }
            catch (Exception ex) {
                logger.ErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// ＤＢ切断であって、コンストラクタを無効化しないはずだろー
        /// </summary>
        private void closed_database() {
            // Only an open connection (state 2) is closed; other states are left as they are.
            try {
                if (odbc_conn.state == 2) {
                    odbc_conn.odbcconn.Close();
                    odbc_conn.state = 0;
                }
            }
            catch (Exception ex) {
                logger.ErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// アクセスクエリ実行指示＠UPDATE・INSERT・DELETE・Etc
        /// □引数：アクセスメソッド、ＤＢの種類で分けられるように
        /// ◇戻値：処理された数
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public bool nonQuery(string query) {

            logger.NormalLog(query);
            if (odbc_conn.odbcconn == null) {
                logger.ErrorLog("Odbc Connection Object is null.");
                logger.ErrorLog("Check Sequence To CALL connect_database()?");
                return false;
            }

            if (odbc_conn.state != 2) {
                logger.ErrorLog("Maybe Not OPENED odbc_conn.odbcconn . Abort...");
                return false;
            }

            OdbcCommand cmd = new OdbcCommand(query, odbc_conn.odbcconn);

            if (cmd == null) {
                logger.ErrorLog("Cannot create OdbcCommandInstance inspite of Open() ");
                return false;
            }

            try {
                // 600 seconds; a statement that runs longer fails and is logged.
                cmd.CommandTimeout = 600;//すごく長くて止まっている場合への第一段階
                cmd.ExecuteNonQuery();
                // Success means only that the statement ran; the number of affected rows is not
                // checked.
                return true;
            } catch (Exception ex) {
                logger.ErrorLog(ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Fills or adds to table sTableName in the caller's DataSet; the connection must already
        /// be open and stays open afterwards.
        /// </summary>
        public bool datasetFill(string query, DataSet ds, string sTableName) {
            if (odbc_conn.odbcconn == null) {
                logger.ErrorLog("Odbc Connection Object is null.");
                logger.ErrorLog("Check Sequence To CALL connect_database()?");
                return false;
            }
            if (odbc_conn.state != 2) {
                logger.ErrorLog("Maybe Not OPENED odbc_conn.odbcconn . Abort...");
                return false;
            }
            OdbcDataAdapter da = new OdbcDataAdapter(query, odbc_conn.odbcconn);
            if (da == null) {
                logger.ErrorLog("Cannot create OdbcCommandInstance inspite of Open() ");
                return false;
            }

            try {
                da.Fill(ds, sTableName);
                return true;
            }
            catch (Exception ex) {
                logger.ErrorLog(ex.Message);
            }
            return false;
        }



        /// <summary>
        /// ＤＢクエリ実行（ＳＥＬＥＣＴ ６）＠Value
        /// □引数：なし
        /// ◇戻値：クエリ結果【；】スプレッド【、】セル
        /// memo：2005.08.10
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public string query(string query) {

			logger.NormalLog(query);
            // Opens the connection here; it is closed again at the end.
            connect_database();

			// Starts as null, so a result with no rows returns null rather than an empty string.
			string val = null;

			if (odbc_conn.odbcconn == null) {
				logger.ErrorLog("Odbc Connection Object is null.");
				logger.ErrorLog("Check Sequence To CALL connect_database()?");
                return val;
			}
			if (odbc_conn.state != 2) {
				logger.ErrorLog("Maybe Not OPENED odbc_conn.odbcconn . Abort...");
                return val;
			}

            OdbcCommand cmd = new OdbcCommand(query, odbc_conn.odbcconn);
            if (cmd == null) {
                logger.ErrorLog("Cannot create OdbcCommandInstance inspite of Open() ");
                return val;
            }
            OdbcDataAdapter ola = new OdbcDataAdapter(cmd);
            if (ola == null) {
                logger.ErrorLog("Cannot create OdbcCommandInstance inspite of Open() ");
                return val;
            }

            //一応、奇麗に処理できないか試行
            try {
                DataSet DS = new DataSet();
                ola.Fill(DS);

                if (odbc_conn.state == 2) {
                    // Each cell is followed by ';' and each row by '、'; blank, whitespace-only and
                    // DBNull cells become '@'. Example: rows (A, NULL) and (B, ' ') give
                    // "A;@;、B;@;、".
                    foreach (DataRow dr in DS.Tables[0].Rows) {
                        foreach (DataColumn dc in DS.Tables[0].Columns) {
                            if (dr[dc.ColumnName].ToString().Trim().Equals(String.Empty) ||
                                dr[dc.ColumnName] == DBNull.Value) {
                                val += "@";
                            } else {
                                val += dr[dc.ColumnName].ToString();
                            }

                            val += ";";
                        }

                        val += "、";
                    }

                } else {
                    logger.ErrorLog("WrapperOdbcConn Type Unknown." + odbc_conn.state.ToString());
                }

            } catch (Exception ex) {
                // After an error, whatever was built so far is still returned.
                logger.ErrorLog(ex.Message);
            }

			// Closes even after an error, so each query call opens and closes its own connection.
			closed_database();
			return val;
		}

    }

    /// <summary>
    /// Odbcの接続管理情報Warpper
    /// </summary>
    public class OdbcConn {
        /// <summary>
        /// Read by open_database whenever a new connection object is built.
        /// </summary>
        public string constr = String.Empty;
        public OdbcConnection odbcconn = null; // Odbcコネクション
        /// <summary>
        /// 0 means closed and 2 open; OdbcManager sets it after each open or close.
        /// </summary>
        public int state = 0;
    }



}
