/*
 * Holds named boolean flags in one process-wide Hashtable, reached through a single instance that
 * is created lazily.
 */
using System;
using System.Collections;
using Common.Base;

namespace Common.Base {
    /// <summary>
    /// GloablDataPoll の概要の説明です。
    /// </summary>
    public class GloablDataPool {

        static private GloablDataPool appInstance = null;

        LogWriter logger = null;
        Hashtable hashData = null;

        private GloablDataPool() {
            this.logger = LogWriter.GetInstance();
            this.hashData = new Hashtable();
        }
        /// <summary>
        /// Created on the first call; later calls return the same pool.
        /// </summary>
        public static GloablDataPool GetInstance() {

            if (appInstance == null) {
                appInstance = new GloablDataPool();
            }
            return appInstance;
        }
        public void SetGlobalDataBool(string name, bool value) {
            if (this.hashData.Contains(name)) {
                this.hashData[name] = value;
            } else {
                this.hashData.Add(name, value);
            }
        }
        /// <summary>
        /// An unknown name reads as false, so a missing flag and one set to false look the same.
        /// </summary>
        public bool GetGlobalDataBool(string name) {
            if (this.hashData.Contains(name)) {
                return (bool)this.hashData[name];
            } else
                return false;
        }

    }
}
