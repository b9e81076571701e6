/*
 * Wraps OdbcManager and XmlSubs in connect, save, load and close calls, logging each step.
 */
using System.Data;

namespace Common.Base {
    /// <summary>
    /// ODBC の接続・読込・保存をまとめたクラス
    /// </summary>
    public class databaseCommon {

        private XmlSubs xmlManage = null;
        private OdbcManager dbcManage = null;
        private LogWriter logger = null;

        public databaseCommon() {
            logger = LogWriter.GetInstance();
            xmlManage = XmlSubs.GetInstance();
            dbcManage = new OdbcManager();
        }

        public bool databaseConnect(string connectString) {
            logger.NormalLog("databaseConnect:ConnectString set");
            dbcManage.odbc_conn.constr = connectString;
            return dbcManage.connect_database();
        }

        public void databaseClose() {
            logger.NormalLog("Closing Database");
            dbcManage.close_databse();
        }

        public bool saveDatabase(string sql) {
            logger.NormalLog("saveDatabase:sql=" + sql);
            return dbcManage.nonQuery(sql);
        }

        public bool loadDatabase(string sql, DataSet ds, string tableName) {
            logger.NormalLog("loadDatabase:sql=" + sql + ":TableName=" + tableName);

            // A load needs an open connection and closes it afterwards, so each later load or save
            // must call databaseConnect again; the loaded rows are then dumped to the log.
            if (dbcManage.odbc_conn.state != 2) {
                logger.ErrorLog("Database not opened");
                return false;
            }

            bool filled = dbcManage.datasetFill(sql, ds, tableName);
            dbcManage.close_databse();
            xmlManage.DumpDataSet(tableName, ds);
            return filled;
        }
    }
}
