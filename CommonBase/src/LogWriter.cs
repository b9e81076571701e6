/*
 * Appends timestamped text to log files, keeping one LogWriter per path in a static table. The
 * default GetInstance names the file after the application domain and today's date in the base
 * directory, and moves it aside once it reaches 1,000,000 bytes. File output happens only while
 * the log_switch BooleanSwitch is enabled or after ForceNormalLog(true). NormalLog and ErrorLog
 * also send every line to Debug output. Writers flush after each write, so lines reach the file at
 * once.
 */
using	System;
using	System.IO;
using	System.Data.Odbc;
using	System.Diagnostics;
using	System.Collections;


namespace Common.Base {
    /// <summary>
    /// LogWriter の概要の説明です。
    /// </summary>
    public class LogWriter {

        private static Hashtable table;

        private bool forceLog = false;
        private string logpath = string.Empty;
        /// <summary>
        /// Stays StreamWriter.Null until open_writer runs; comparisons against it tell whether a
        /// file is open.
        /// </summary>
        private StreamWriter writer = StreamWriter.Null;

        static LogWriter() {
            table = null;
            table = new Hashtable();
        }

        private LogWriter(string path) {
            // With logging off, writer stays StreamWriter.Null, so Write calls silently discard
            // their text, until ForceNormalLog(true) opens the file.
            this.logpath = path;
            if (!this.logflag_check())
                return;

            open_writer();
        }

        /// <summary>
        /// Creates the directory if needed, and appends with FileShare.ReadWrite so other processes
        /// can open the same file; text uses the system default encoding.
        /// </summary>
        private void open_writer() {
            if (!Directory.Exists(Path.GetDirectoryName(this.logpath)))
                Directory.CreateDirectory(Path.GetDirectoryName(this.logpath));

            this.writer = new StreamWriter(
                new FileStream(
                this.logpath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), System.Text.Encoding.Default);
        }

        public static LogWriter GetInstance() {
            //規定パスは今日のログファイル
            string fullpath = AppDomain.CurrentDomain.BaseDirectory
                + AppDomain.CurrentDomain.FriendlyName
                + "_" + DateTime.Today.ToString("yyMMdd")
                + ".log";

            // Rolls the file over before the cached writer for this path is looked up. The cached
            // writer releases the file for the move and then reopens today's file.
            if (File.Exists(fullpath)) {
                CheckFile(fullpath);
            }
            return GetInstance(fullpath);
        }
        public static LogWriter GetInstance(string path) {
            // The first request for a path creates its writer, which opens the file only if
            // logging is enabled at that moment.
            if (!table.Contains(path)) {
                //初回アクセス時 Open 
                table.Add(path, new LogWriter(path));
            }

            return table[path] as LogWriter;
        }

        /// <summary>
        /// Closes and forgets the writer, so a later GetInstance for the path opens a fresh one.
        /// </summary>
        public static void Close(string path) {
            if (table.Contains(path)) {
                (table[path] as LogWriter).Close();
                table.Remove(path);
            }
        }

        protected static void CheckFile(string path) {
            FileInfo fi = new FileInfo(path);

            //has no problem
            if (fi.Length < 1000000) return;


            //解放
            LogWriter cached = table[path] as LogWriter;
            // The cached writer must release the file before MoveTo can move it; a path not yet in
            // the table yields null here.
            if (cached != null)
                cached.writer.Close();

            //path
            int idx = path.LastIndexOf('.');
            // Inserts the file's last write time before the extension, e.g. X_yyMMdd.log last
            // written at 14:05 becomes X_yyMMdd_1405.log.
            string newpath = path.Substring(0, idx) + fi.LastWriteTime.ToString("_HHmm") + ".log";

            //幅して新ファイルのパスへ。
            fi.MoveTo(newpath);
            // Reopens only a writer that was open before, which starts a new file at the original
            // path.
            if (cached != null && cached.writer != StreamWriter.Null)
                cached.open_writer();
        }

        /// <summary>
        /// Writes the raw text with no timestamp or newline and ignores the logging switch; with no
        /// open file the text is discarded.
        /// </summary>
        public void Write(string text) {
            writer.Write(text);
            writer.Flush();
        }

        private bool logflag_check() {

            if (this.forceLog) return true;

            // The switch value comes from the application configuration and is checked again on
            // every call.
            BooleanSwitch boolswitch = new BooleanSwitch("log_switch", "log switch");

            return boolswitch.Enabled;
        }

        /// <summary>
        /// NormalLog_using_if」アプリケーションログの出力
        /// </summary>
        /// <param name="text"></param>
        public void NormalLog(string text) {
            // Produces lines like yy/MM/dd HH:mm:ss, a colon and tab, then [NORMAL]: and the text.
            text = DateTime.Now.ToString("yy/MM/dd HH:mm:ss")
                + ":\t[NORMAL]:" + text;


            Debug.WriteLine(text);

            if (!this.logflag_check()) return;

            writer.WriteLine(text);
            writer.Flush();
        }

        public void ForceNormalLog(bool flag) {
            this.forceLog = flag;
            // Turning forcing on opens the file if the constructor left it closed; turning it off
            // leaves the file open but stops further writes unless the switch is on.
            if (flag && this.writer == StreamWriter.Null)
                open_writer();
        }

        public void WriteLineIf(bool condition, string text) {
            if (condition)
                NormalLog(text);
        }

        /// <summary>
        /// ErrorLog_using_StackTrase」アプリケーションログの出力
        /// </summary>
        /// <param name="text"></param>
        public void ErrorLog(string text) {
            // Walks up the stack past every frame with this method's name to find the caller, then
            // appends its type and method; e.g. "boom" logged from OdbcManager.nonQuery ends with
            // a newline, a tab and [OdbcManager.nonQuery].
            StackTrace stackTrace = new StackTrace();
            StackFrame frame = null;
            for (int i = 1; i < stackTrace.FrameCount; i++) {
                if (stackTrace.GetFrame(i).GetMethod().Name.Equals(stackTrace.GetFrame(0).GetMethod().Name))
                    continue;
                else {
                    frame = stackTrace.GetFrame(i);
                    break;
                }
            }

            text += "\n\t["
                + frame.GetMethod().DeclaringType.Name
                + "."
                + frame.GetMethod().Name + "]";
            text = DateTime.Now.ToString("yy/MM/dd HH:mm:ss")
                + ":\t[ERROR ]:" + text;

            Debug.WriteLine(text);

            if (!this.logflag_check()) return;

            writer.WriteLine(text);
            writer.Flush();
        }

        public void Close() {
            if (this.writer != null)
                this.writer.Close();
        }


    } //end of class
} //end of namespace
