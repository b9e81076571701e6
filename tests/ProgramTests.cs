/*
 * Tests how Form1 and FormProgramTest start the external programs tied to alarms, using shell
 * scripts that append their pid to NAME.ran and then sleep. Due builds an alarm from the current
 * hour plus one and the current minute, with program paths filled in. The tests set it on the
 * form, call timer1_Tick directly and read the private prcchk and pLastRun tables. Liveness is
 * judged from /proc.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PeriodicTimer;
using Xunit;

namespace Tests
{
	public class ProgramTests
	{
		/// <summary>A script that notes its pid in NAME.ran, then runs for the given seconds.</summary>
		private static string Script(string dir, string name, string seconds)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllText(path, "#!/bin/sh\necho $$ >> \"$0.ran\"\nexec sleep " + seconds + "\n");
			// Waiting for chmod makes sure the script can run by path before it is returned.
			Process.Start("chmod", "+x " + path).WaitForExit();
			return path;
		}

		private static string NewDir()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		}

		private static option_struct Due(params string[] programs)
		{
			// Sleeping 6 seconds near the end of a minute keeps the minute read here equal to the
			// minute when the next tick runs.
			if (DateTime.Now.Second >= 55)
				Thread.Sleep(6000);
			return new option_struct { hour = DateTime.Now.Hour + 1, minute = DateTime.Now.Minute, activate_alarm = false, runProgram = true,
				program_1 = programs[0], program_2 = programs.Length > 1 ? programs[1] : string.Empty };
		}

		private static bool Alive(int pid)
		{
			string status = "/proc/" + pid + "/status";
			// A missing status file means the process is gone; a zombie in state Z also counts as
			// ended.
			return File.Exists(status) && !File.ReadAllText(status).Contains("State:\tZ");
		}

		private static void Wait(Func<bool> until)
		{
			// Polls up to 200 times 50 ms apart, about 10 seconds; the final assert turns a
			// timeout into a failure.
			for (int i = 0; i < 200 && !until(); i++)
				Thread.Sleep(50);
			Assert.True(until());
		}

		[Fact]
		public void RunAllStartsEachProgramOnceAndForgetsOnlyTheOneThatEnded()
		{
			string dir = NewDir();
			string shortOne = Script(dir, "short.sh", "0.5"), longOne = Script(dir, "long.sh", "30");
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				// Both alarms name long.sh, yet exactly one pid may appear and the log must report
				// it as already running. short.sh must leave prcchk when it ends while long.sh
				// stays.
				Priv.Set(f, "optionTable", new ArrayList { Due(shortOne, longOne), Due(longOne) });
				Priv.Set(f, "flg_run", true);
				Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Hashtable running = Priv.Get<Hashtable>(f, "prcchk");
				Wait(() => File.Exists(shortOne + ".ran") && !running.Contains("short.sh"));
				Assert.True(running.Contains("long.sh"));
				Thread.Sleep(300);
				string[] pids = File.ReadAllLines(longOne + ".ran");
				Assert.Single(pids);
				Assert.True(Alive(int.Parse(pids[0])));
				Process.GetProcessById(int.Parse(pids[0])).Kill();
				// The log is opened with FileShare.ReadWrite so it can be read while the program
				// still holds it open.
				string log = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName + "_" + DateTime.Today.ToString("yyMMdd") + ".log";
				using (StreamReader r = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					Assert.Contains("Program (long.sh) already running", r.ReadToEnd());
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void ExitAllEndsTheOthersAndAFailedStartClearsTheList()
		{
			string dir = NewDir();
			string shortOne = Script(dir, "short.sh", "0.5"), longOne = Script(dir, "long.sh", "30");
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				option_struct a = Due(shortOne, longOne);
				// With exitall, the end of short.sh must also end long.sh and leave prcchk empty.
				a.program_mode = RunProgramMode.exitall;
				Priv.Set(f, "optionTable", new ArrayList { a });
				Priv.Set(f, "flg_run", true);
				Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Hashtable running = Priv.Get<Hashtable>(f, "prcchk");
				Wait(() => File.Exists(longOne + ".ran") && running.Count == 0);
				int pid = int.Parse(File.ReadAllText(longOne + ".ran"));
				Wait(() => !Alive(pid));

				// The first program does not exist, so starting fails. Clearing pLastRun lets the
				// same minute fire again, and afterwards no long.sh pid may still be alive.
				Priv.Set(f, "optionTable", new ArrayList { Due(Path.Combine(dir, "missing.sh"), longOne) });
				Priv.Get<Hashtable>(f, "pLastRun").Clear();
				Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Wait(() => running.Count == 0);
				Thread.Sleep(1000);
				Assert.DoesNotContain(File.ReadAllLines(longOne + ".ran"), p => Alive(int.Parse(p)));
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void ProgramTestWindowStartsTheSelectedAlarmsProgramsAndShowsTheirEnd()
		{
			string dir = NewDir();
			string shortOne = Script(dir, "quick.sh", "0.2"), slowOne = Script(dir, "slow.sh", "2");
			option_struct due = Due(shortOne, "/nonexistent/prog");
			due.program_3 = slowOne;
			FormProgramTest w = new FormProgramTest();
			// Only one entry is expected in listBox1: the one built by Due, which has runProgram
			// set.
			w.optionTable = new ArrayList { new option_struct { program_1 = "/bin/false" }, due };
			w.Show();
			ListBox alarms = Priv.Get<ListBox>(w, "listBox1");
			Assert.Equal(1, alarms.Items.Count);
			alarms.SelectedIndex = 0;
			Priv.Click(w, "button1_Click");
			ListBox shown = Priv.Get<ListBox>(w, "listBox2");
			// Five lines are expected: three start lines in program order, the end of quick.sh,
			// and a start failure naming only the file name prog.
			App.Pump(() => shown.Items.Count == 5);
			Assert.Equal(new[] { "起動:" + shortOne, "起動:/nonexistent/prog", "起動:" + slowOne }, shown.Items.Cast<string>().Take(3));
			Assert.Contains("終了:quick.sh", shown.Items.Cast<string>());
			Assert.Contains("起動失敗:prog", shown.Items.Cast<string>());
			w.Close();
			// slow.sh outlives the window: its end must not reach the closed window.
			Wait(() => File.Exists(slowOne + ".ran"));
			int pid = int.Parse(File.ReadAllText(slowOne + ".ran"));
			Wait(() => !Alive(pid));
			// A condition that is never true makes Pump just process messages for 1000 ms, giving
			// a late end notice time to arrive.
			App.Pump(() => false, 1000);
			Assert.True(w.IsDisposed);
		}
	}
}
