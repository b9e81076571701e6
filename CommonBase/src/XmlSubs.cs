/*
 * Loads, writes and queries DataSets backed by XML files, and logs their contents through
 * LogWriter. One shared instance, created by the static constructor, serves every caller. A
 * typical caller loads a file with SetGrubberXMLfile or XmlLoad, picks rows with GrubOutFromXML,
 * and maps between stored values and display text with the two XmlDataConvert methods.
 * FindNextIndex gives the next key value for a new row.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Collections;

using Common.Base;

namespace Common.Base {
    public class XmlSubs {
        private static XmlSubs appInstance;
        private LogWriter logger = null;


        private XmlSubs() {
            logger = LogWriter.GetInstance();
        }

        static XmlSubs() {
            appInstance = null;

            if (appInstance == null) {
                appInstance = new XmlSubs();
            }
        }

        public static XmlSubs GetInstance() {
            return appInstance;
        }


        public DataSet XmlLoad(string FileName) {
            DataSet dss = new DataSet();
            // A missing file yields an empty DataSet rather than an error.
            if (File.Exists(FileName)) {
                dss.ReadXml(FileName);
            }
            return dss;
        }

        public bool XmlWrite(string FileName, DataSet pDst) {

            if (!Directory.Exists(Path.GetDirectoryName(FileName))) {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            }


            // FileMode.Create overwrites any existing file. The stream is closed through the
            // writer, or by the using block when WriteXml throws.
            using (FileStream fs = new FileStream(FileName, FileMode.Create)) {
                // Writes indented UTF-8 XML.
                XmlTextWriter xw = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
                xw.Formatting = Formatting.Indented;

                pDst.WriteXml(xw);
                //重要
                xw.Close();
            }
            // Returns true whenever nothing was thrown.
            return true;
        }

        public DataSet CreateDataSet(string DataSetName, string XmlString) {

            DataSet dss = new DataSet(DataSetName);
            StringReader sr = new StringReader(XmlString);
            // Auto mode reads an inline schema if one is present, and otherwise infers tables and
            // columns from the elements.
            dss.ReadXml(sr, XmlReadMode.Auto);

            return dss;
        }



        /// <summary>
        /// Logs the dataset name, each table and its column names, then one line per cell; the file
        /// lines appear only while logging is enabled.
        /// </summary>
        public void DumpDataSet(string sMessage, DataSet dss) {
            logger.NormalLog("DataSet Dump: <" + sMessage + ">");
            if (dss == null)
                logger.NormalLog("DataSet = <NULL>");
            else {
                if (dss.DataSetName == null)
                    logger.NormalLog("DataSet Dump: DataSet = <NULL>");
                else
                    logger.NormalLog("DataSet Dump: DataSet = " + dss.DataSetName);
                foreach (DataTable dtt in dss.Tables) {
                    logger.NormalLog("DataSet Dump: Table   = " + dtt.TableName);
                    ArrayList CollectData = new ArrayList();
                    foreach (DataColumn dtc in dtt.Columns) {
                        logger.NormalLog("DataSet Dump: Colum   = " + dtc.ColumnName);
                        CollectData.Add(dtc.ColumnName);
                    }
                    foreach (DataRow dtr in dtt.Rows) {
                        foreach (string s1 in CollectData) {
                            logger.NormalLog("DataSet Dump: Row [" + s1 + "] = [" + dtr[s1] + "]");
                        }
                    }
                }
            }
        }

        public DataSet SetGrubberXMLfile(string sFileName) {
            DataSet dss = new DataSet();
            // Only the empty string is rejected here; a path that does not exist loads as an empty
            // DataSet and is still logged as loaded.
            if (sFileName == string.Empty) {
                logger.ErrorLog("SetGrubberXMLfile:SetXMLfile:File Name is Empty");
                return null;
            }
            try {
                logger.NormalLog("SetGrubberXMLfile:Loading:" + sFileName);
                dss = XmlLoad(sFileName);
            }
            catch (Exception ex) {
                logger.ErrorLog("SetGrubberXMLfile:SetXMLfile:DisplayTenant:Exception:" + ex.Message);
                return null;
            }
            logger.NormalLog("SetGrubberXMLfile:XML File (" + sFileName + ") Loaded OK");

            return dss;
        }

        public ArrayList GrubOutFromXML(DataSet pServConf, string sTableName, string sWhere, string sOrder) {
            DataTable pOrg = pServConf.Tables[sTableName];
            if (pOrg == null) {
                logger.ErrorLog("XMLgrubber:SetXMLfile: (" + sTableName + ") table not found");
                return null;
            }
            // Null means either a missing table or an empty one; a table with rows but no matches
            // returns an empty list.
            if (pOrg.Rows.Count < 1) {
                return null;
            }

            logger.NormalLog("XMLgrubber:SetXMLfile: (" + sTableName + ") Select: (" + sWhere + ")");
            DataRow[] pRt = null;
            // An empty sOrder keeps Select's default order.
            if (sOrder.Equals(string.Empty)) {
                pRt = pOrg.Select(sWhere);
            }
            else {
                pRt = pOrg.Select(sWhere, sOrder);
            }

            ArrayList al = new ArrayList();
            foreach (DataRow dr in pRt) {
                al.Add(dr);
            }

            return al;
        }

        public string XmlDataConvertValToDisp(DataTable dt, string DispMemName, string ValueMemName, string TargetValue) {

            // For TargetValue a'b this builds ValueCol='a''b'; doubling the quote keeps the value
            // inside the literal, while the column name is used as given. Only the first matching
            // row is read, and no match returns an empty string.
            string sFilter = ValueMemName + "='" + EscapeFilterValue(TargetValue) + "'";
            DataRow[] drs = dt.Select(sFilter);
            if (drs.Length > 0) {
                DataRow row = drs[0];  // find one OK
                return row[DispMemName].ToString();
            }
            else
                return string.Empty;
        }
        public string XmlDataConvertDispToVal(DataTable dt, string DispMemName, string ValueMemName, string TargetValue) {

            // Reverse of the lookup above: display text to stored value.
            string sFilter = DispMemName + "='" + EscapeFilterValue(TargetValue) + "'";
            DataRow[] drs = dt.Select(sFilter);
            if (drs.Length > 0) {
                DataRow row = drs[0];  // find one OK
                return row[ValueMemName].ToString();
            }
            else
                return string.Empty;
        }

        private static string EscapeFilterValue(string value) {
            // DataTable filter expressions escape a single quote by doubling it; null is passed
            // through and then joins the filter as an empty literal.
            return (value == null) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// DataRowからのーならんこ値計算法;　主キー最大値と装置台数＋ステップ加算例
        /// </summary>
        /// <param name="drc"></param>
        /// <param name="ColumName"></param>
        /// <param name="Step"></param>
        /// <returns></returns>
        public int FindNextIndex(DataRowCollection drc, string ColumName, int Step) {

            // Takes the largest column value over rows not marked Deleted, then adds Step: values
            // 3 and 7 plus a deleted 9 with Step 1 give 8. Deleted rows are skipped because
            // reading their current values throws. With no rows, or only negative values, the
            // result is Step, since the maximum starts at 0.
            IEnumerator eumo = drc.GetEnumerator();
            int iCurid = 0;
            while (eumo.MoveNext()) {

                DataRow dr = eumo.Current as DataRow;
                if (dr.RowState == DataRowState.Deleted)
                    continue;

                iCurid = Math.Max(Convert.ToInt32(dr[ColumName].ToString()), iCurid);
            }

            iCurid = iCurid + Step;
            return iCurid;
        }
    }
}
