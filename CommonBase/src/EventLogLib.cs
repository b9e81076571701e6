/*
 * Writes messages to the Windows event log through System.Diagnostics.EventLog, using one instance
 * created by the static constructor. Each call creates an EventLog, sets the source, writes one
 * entry and disposes it. The overloads without an entry type write Information entries.
 */
using System.Data.Odbc;
using System.Diagnostics;

using Common.Base;

namespace Common.Base {
    /// <summary>
    /// EventLogLib の概要の説明です。
    /// </summary>
    public class EventLogLib {

        private const string EVTLOG_MYSERVER = "LOCALHOST";    //ローカルマシン
        private const string EVTLOG_MYLOG = "MYLOG";           //ログ名

        private static EventLogLib AppInstance;
        private LogWriter logger = null;

        private EventLogLib() {
            logger = LogWriter.GetInstance();
        }

        /// <summary>
        /// Runs once before first use, so GetInstance always returns the same object.
        /// </summary>
        static EventLogLib() {
            AppInstance = null;

            if (AppInstance == null) {
                AppInstance = new EventLogLib();
            }
        }

        public static EventLogLib GetInstance() {
            return AppInstance;
        }

        public void PutEventLog(System.Diagnostics.EventLogEntryType nType, string sSourceName, string sMessage) {
            using (System.Diagnostics.EventLog el = new System.Diagnostics.EventLog()) {
                el.Source = sSourceName;
                el.WriteEntry(sMessage, nType);
            }
        }
        public void PutEventLog(string sSourceName, string sMessage) {

            using (System.Diagnostics.EventLog el = new System.Diagnostics.EventLog()) {
                el.Source = sSourceName;
                el.WriteEntry(sMessage);
            }
        }
        public void PutEventLog(string sMessage) {

            using (System.Diagnostics.EventLog el = new System.Diagnostics.EventLog()) {
                // Fixed source name for messages that give no source.
                el.Source = "LOG";
                el.WriteEntry(sMessage);
            }
        }
    }
}
