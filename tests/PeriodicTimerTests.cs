/*
 * Drives PeriodicTimer two ways: as a separate mono process reached over TCP, and as an in-process
 * Form1 whose private members are read, set and invoked through Priv. Modal is given form type
 * names, each with the action to take on that form, and Answered is compared with how many were
 * handled. Settings are written through localConfigManager and checked against the ini text
 * IniText reads.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PeriodicTimer;
using Xunit;

namespace Tests
{
	public class PeriodicTimerTests
	{
		/// <summary>
		/// Returns an empty string when the ini does not exist yet, so before-and-after comparisons
		/// still work.
		/// </summary>
		private static string IniText()
		{
			string ini = Path.Combine(App.Dir, "ptimer_config.ini");
			return File.Exists(ini) ? File.ReadAllText(ini) : string.Empty;
		}

		[Fact]
		public void ProgramStartsAnswersRemoteCommandsAndSavesOnTerminate()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// Climbs from the test output directory to the program's Debug net48 build.
			string src = Path.GetFullPath(Path.Combine(App.Dir, "../../../../PeriodicTimer/bin/Debug/net48"));
			Directory.CreateDirectory(Path.Combine(dir, "wave"));
			// Old ini, log and xml files are skipped so the run starts from the ini written below
			// and the single log found at the end is this run's.
			foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".ini") && !f.EndsWith(".log") && !f.EndsWith(".xml")))
				File.Copy(f, dir + f.Substring(src.Length));
			File.WriteAllText(Path.Combine(dir, "ptimer_config.ini"),
				"[config]\nrecv_port=18650\nwindow_width=500\nwindow_height=140\nwindow_top=30\nwindow_left=40\nhistory_last_host=127.0.0.1\n");
			Process p = Process.Start(new ProcessStartInfo("mono", "PeriodicTimer.exe") { WorkingDirectory = dir, UseShellExecute = false });
			try
			{
				string status = null;
				// Up to 100 tries 200 ms apart, about 20 seconds, let the process open its port;
				// until it does, a refused connection throws SocketException.
				for (int i = 0; i < 100 && status == null; i++)
				{
					try { status = App.Send(18650, "STATUS"); }
					catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(200); }
				}
				// STATUS answers False right after start and True only after RESUME.
				Assert.Equal("False", status);
				Assert.Equal("OK", App.Send(18650, "RESUME"));
				Assert.Equal("True", App.Send(18650, "STATUS"));
				Assert.Equal("OK", App.Send(18650, "SUSPEND"));
				Assert.Equal("False", App.Send(18650, "STATUS"));
				Assert.Equal("OK", App.Send(18650, "TERMINATE"));
				Assert.True(p.WaitForExit(20000));
			}
			finally
			{
				// Kills the process if an assert failed before it exited, so it does not keep
				// holding the port.
				if (!p.HasExited) p.Kill();
			}
			string ini = File.ReadAllText(Path.Combine(dir, "ptimer_config.ini"));
			Assert.Contains("window_width=500", ini);
			Assert.Contains("window_top=30", ini);
			Assert.Contains("window_left=40", ini);
			Assert.Contains("history_last_host=127.0.0.1", ini);
			Assert.Contains("TCP/IP request detected:TERMINATE", File.ReadAllText(Directory.GetFiles(dir, "*.log").Single()));
		}

		[Fact]
		public void WindowShowsTheClockTitleAndPlace()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				localConfigManager cnf = localConfigManager.getInstance();
				// Placement is set before Show so the form takes it as it appears.
				cnf.setInt("window_left", 50);
				cnf.setInt("window_top", 60);
				cnf.setInt("window_width", 400);
				f.Show();
				Assert.Equal(new Point(50, 60), f.Location);
				Assert.Equal(400, f.Width);
				// With one stop_time alarm, one tick must set the clock label to the current time
				// within 2 seconds. The title must show the stopped marker and end with the first
				// local IP address.
				Priv.Set(f, "optionTable", new ArrayList { new option_struct { hour = 1, minute = 0, mode = AlarmMode.stop_time } });
				Priv.Click(f, "menuItem12_Click");
				Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Label label = Priv.Get<Label>(f, "label1");
				Assert.InRange((DateTime.Now - DateTime.Parse(label.Text)).TotalSeconds, 0, 2);
				Assert.Contains("[停止中]", f.Text);
				Assert.EndsWith(new CommonLib.Net.NetTools().GetMyIpList()[0].ToString(), f.Text);
				// With no alarms, the tick replaces the title with the fixed prompt checked below.
				Priv.Set(f, "optionTable", new ArrayList());
				Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Assert.Equal("［アラーム設定画面でアラームを設定してください］", f.Text);
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void OptionsAreSavedOnOkOnly()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				// A known font_size is saved first so the cancelled dialog can be shown to leave
				// the ini text unchanged.
				localConfigManager.getInstance().setInt("font_size", 36);
				localConfigManager.getInstance().saveData();
				string before = IniText();
				using (new Modal("FormOption", (Action<Form>)(o => Priv.Click(o, "button2_Click"))))
					Priv.Click(f, "menuItem10_Click");
				Assert.Equal(before, IniText());
				Assert.Contains("font_size=36", before);
				// The OK path sets both numeric fields, presses button1_Click, and then answers a
				// message box with OK, so Answered must be 2.
				using (var m = new Modal(
					"FormOption", (Action<Form>)(o =>
					{
						Priv.Get<NumericUpDown>(o, "numericUpDown1").Value = 20;
						Priv.Get<NumericUpDown>(o, "numericUpDown2").Value = 18999;
						Priv.Click(o, "button1_Click");
					}),
					"MessageBoxForm", Modal.Result(DialogResult.OK)))
				{
					Priv.Click(f, "menuItem10_Click");
					Assert.Equal(2, m.Answered);
				}
				Assert.Contains("font_size=20", IniText());
				Assert.Contains("recv_port=18999", IniText());
			}
			finally { App.Close(f); }
			// A new Form1 must take the saved font size 20. font_size is reset to 36 afterwards
			// for the other tests.
			Form1 next = App.NewForm1(out port);
			try
			{
				next.Show();
				Assert.Equal(20f, Priv.Get<Label>(next, "label1").Font.Size);
			}
			finally { App.Close(next); localConfigManager.getInstance().setInt("font_size", 36); }
		}

		[Fact]
		public void AboutOpensAndCloses()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				// While the about window is open, the first main menu item is disabled; closing it
				// through button1_Click enables the item again.
				MainMenu menu = Priv.Get<MainMenu>(f, "mainMenu1");
				Priv.Click(f, "menuItem6_Click");
				FormAbout about = Application.OpenForms.OfType<FormAbout>().Single();
				Assert.False(menu.MenuItems[0].Enabled);
				Assert.Contains("Version", Priv.Get<Label>(about, "label1").Text);
				Priv.Click(about, "button1_Click");
				Assert.True(menu.MenuItems[0].Enabled);
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void ExitAsksAndSavesOnYes()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			f.Show();
			f.Location = new Point(77, 88);
			// Answering No keeps the form and its listener alive. Answering Yes disposes the form,
			// saves the moved location and closes the port, so STATUS then throws.
			using (new Modal("MessageBoxForm", Modal.Result(DialogResult.No)))
				f.Close();
			Assert.False(f.IsDisposed);
			Assert.NotNull(App.Send(port, "STATUS"));
			using (new Modal("MessageBoxForm", Modal.Result(DialogResult.Yes)))
				f.Close();
			Assert.True(f.IsDisposed);
			Assert.Contains("window_left=77", IniText());
			Assert.Throws<System.Net.Sockets.SocketException>(() => App.Send(port, "STATUS"));
			App.Close(f);
		}

		[Fact]
		public void RemoteCommandsSwitchTheTitleAndTheRemoteWindowDrivesThem()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				// Remote commands change only the state; disp_title is called by hand to redraw
				// the title.
				Assert.Equal("OK", App.Send(port, "SUSPEND"));
				Assert.Equal("False", App.Send(port, "STATUS"));
				Priv.Call(f, "disp_title");
				Assert.Contains("[停止中]", f.Text);
				Assert.Equal("OK", App.Send(port, "RESUME"));
				Assert.Equal("True", App.Send(port, "STATUS"));
				Priv.Call(f, "disp_title");
				Assert.Contains("[稼働中]", f.Text);

				// The saved host and port point the remote window at this form's own listener.
				Priv.Set(f, "strSaveHost", "127.0.0.1");
				Priv.Set(f, "strSavePort", port.ToString());
				// Three forms are answered in turn. The remote window sends SUSPEND and STATUS,
				// sets port 1 and queues one more STATUS through BeginInvoke so it runs after this
				// action returns. The message box that follows is answered OK, then the remote
				// window is closed through button5_Click.
				using (var m = new Modal(
					"FormTcpwin", (Action<Form>)(w =>
					{
						Priv.Click(w, "button_Command_Click", "button1");
						Assert.Equal("SUSPEND : OK", Priv.Get<Label>(w, "label3").Text);
						Priv.Click(w, "button_Command_Click", "button3");
						Assert.Equal("STATUS : False", Priv.Get<Label>(w, "label3").Text);
						Priv.Get<TextBox>(w, "textBox2").Text = "1";
						w.BeginInvoke((Action)(() => Priv.Click(w, "button_Command_Click", "button3")));
					}),
					"MessageBoxForm", (Action<Form>)(b => { b.DialogResult = DialogResult.OK; }),
					"FormTcpwin", (Action<Form>)(w => Priv.Click(w, "button5_Click"))))
				{
					Priv.Click(f, "menuItem9_Click_1");
					Assert.Equal(3, m.Answered);
				}
				// The port typed in the remote window stays on the form after the window closes.
				Assert.Equal("1", Priv.Get<string>(f, "strSavePort"));
			}
			finally { App.Close(f); }
		}
	}
}
