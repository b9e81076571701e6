/*
 * Registers external programs, launches each one on its own background thread, and can wait for it
 * to exit, reporting through two events whose sender argument is the program_control_class entry.
 * sub_set_program must run before StartMonitoring. RemoveAllThreads kills running processes and
 * unregisters them. Every access to the programs list is locked, and a monitor thread reports only
 * while its entry is still in the list; if the entry is gone, it kills its newly started process.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Common.Base
{
	/// <summary>
	/// 起動したプログラム１本分の管理情報です。
	/// </summary>
	public class program_control_class
	{
		/// <summary>監視スレッド。名前はプログラムのファイル名です。</summary>
		public Thread th = null;
		internal ProcessStartInfo psi = null;
		internal Process proc = null;
		internal bool monitor = true;
	}

	/// <summary>
	/// プログラムを起動し、終了を監視するクラスです。
	/// </summary>
	public class ProcessControlClass
	{
		public delegate void eventMonitorEnded(object me, object sender);
		public delegate void eventMonitorError(object me, object sender);
		public event eventMonitorEnded eventThreadEndedEvent;
		public event eventMonitorError eventThreadErrorEvent;

		/// <summary>呼び出し側が自由に使うタグです。</summary>
		public object a_tag = null;

		private ArrayList programs = new ArrayList();
		private LogWriter logger = null;

		public ProcessControlClass()
		{
			logger = LogWriter.GetInstance();
		}

		/// <summary>
		/// 起動するプログラムを登録します。bMonitorがtrueなら終了を待って終了イベントを上げます。
		/// </summary>
		public void sub_set_program(string name, string directory, string fileName, string arguments, ProcessWindowStyle style, bool bMonitor)
		{
			program_control_class pcc = new program_control_class();
			// Path.Combine ignores directory when fileName is rooted; the working directory is
			// still set to directory.
			pcc.psi = new ProcessStartInfo(Path.Combine(directory, fileName), arguments);
			pcc.psi.WorkingDirectory = directory;
			pcc.psi.WindowStyle = style;
			pcc.psi.UseShellExecute = false;
			pcc.monitor = bMonitor;
			pcc.th = new Thread(new ParameterizedThreadStart(sub_monitor));
			pcc.th.Name = fileName;
			pcc.th.IsBackground = true;
			lock (programs)
				programs.Add(pcc);
			logger.NormalLog("sub_set_program:" + name + ":" + pcc.psi.FileName);
		}

		/// <summary>登録したプログラムをそれぞれのスレッドで起動します。</summary>
		public void StartMonitoring()
		{
			lock (programs)
			{
				foreach (program_control_class pcc in programs)
				{
					// Only unstarted threads are started, so a second StartMonitoring call
					// launches only programs registered since the first.
					if ((pcc.th.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
						pcc.th.Start(pcc);
				}
			}
		}

		private void sub_monitor(object o)
		{
			program_control_class pcc = (program_control_class)o;
			try
			{
				pcc.proc = Process.Start(pcc.psi);
			}
			catch (Exception ex)
			{
				logger.ErrorLog("Program start failed:" + pcc.psi.FileName + ":" + ex.Message);
				if (eventThreadErrorEvent != null)
					eventThreadErrorEvent(this, pcc);
				return;
			}
			bool known;
			lock (programs)
				known = programs.Contains(pcc);
			if (!known)
			{
				// RemoveAllThreads ran while this program was starting.
				sub_kill(pcc);
				return;
			}
			if (!pcc.monitor)
				return;
			pcc.proc.WaitForExit();
			// Checked again after exit, so programs that RemoveAllThreads removed and killed raise
			// no ended event.
			lock (programs)
				known = programs.Contains(pcc);
			if (known && eventThreadEndedEvent != null)
				eventThreadEndedEvent(this, pcc);
		}

		/// <summary>まだ動いているプログラムを終了させ、登録をすべて消します。</summary>
		public void RemoveAllThreads()
		{
			ArrayList list;
			// Copying and clearing under the lock lets monitor threads see the removal at once;
			// the kills then run without holding the lock.
			lock (programs)
			{
				list = new ArrayList(programs);
				programs.Clear();
			}
			foreach (program_control_class pcc in list)
				sub_kill(pcc);
		}

		private void sub_kill(program_control_class pcc)
		{
			try
			{
				// A null proc means the monitor thread has not started the process yet; that
				// thread then finds the entry gone and kills the process itself.
				if (pcc.proc != null && !pcc.proc.HasExited)
					pcc.proc.Kill();
			}
			catch (Exception ex)
			{
				logger.ErrorLog("RemoveAllThreads:" + pcc.th.Name + ":" + ex.Message);
			}
		}
	}
}
