/*
 * xUnit tests that drive the alarm forms directly, reading and setting private fields and calling
 * handlers by name through Priv instead of using real clicks or the timer. They cover saving and
 * reloading alarm settings, a due alarm that plays sound, changes the mixer and shows a window
 * that will not close, firing once an hour with pause and resume, start and stop times switching
 * the running flag, and the sound test window. Sound and mixer activity is checked against the
 * text that those calls write, captured around each step.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PeriodicTimer;
using Xunit;

namespace Tests
{
	public class AlarmTests
	{
		/// <summary>An alarm due in the current minute (never one about to pass).</summary>
		private static option_struct DueNow(bool everyHour)
		{
			// In the last three seconds of a minute it waits four seconds so the alarm's minute
			// cannot roll over mid-test, e.g. at 10:15:58 it sleeps past 10:16:02 and returns
			// minute 16.
			if (DateTime.Now.Second >= 57)
				System.Threading.Thread.Sleep(4000);
			// Hour 0 means every hour. Otherwise the tests treat hour as the clock hour plus one:
			// index 8 is listed as 07:30, and 24 stands for hour 23.
			return new option_struct { hour = everyHour ? 0 : DateTime.Now.Hour + 1, minute = DateTime.Now.Minute };
		}

		private static void Tick(Form1 f)
		{
			// Runs one timer tick synchronously instead of waiting for the real timer.
			Priv.Call(f, "timer1_Tick", null, EventArgs.Empty);
		}

		[Fact]
		public void AlarmSettingsAreAddedEditedDeletedAndKept()
		{
			// Starts with no saved file so the counts below are exact.
			File.Delete(Path.Combine(App.Dir, "alarm_setting.xml"));
			FormOptionSetting w = new FormOptionSetting();
			w.Show();
			// Index 8 is stored as hour 8 and listed as 07:30, as the assertions below show.
			Priv.Get<ComboBox>(w, "comboBox1").SelectedIndex = 8;
			Priv.Get<NumericUpDown>(w, "numericUpDown1").Value = 30;
			Priv.Get<ComboBox>(w, "comboBox2").SelectedIndex = 1;
			Priv.Get<ComboBox>(w, "comboBox3").Text = "silence.wav";
			Priv.Get<TextBox>(w, "textBox1").Text = "朝です";
			Priv.Get<CheckBox>(w, "checkBox2").Checked = true;
			Priv.Get<TextBox>(w, "textBox2").Text = "/bin/true";
			Priv.Click(w, "button1_Click");
			// A second alarm with hour 0 and a different message.
			Priv.Get<ComboBox>(w, "comboBox1").SelectedIndex = 0;
			Priv.Get<TextBox>(w, "textBox1").Text = "毎時";
			Priv.Click(w, "button1_Click");
			// The typed wave name has been added to the choices.
			Assert.Contains("silence.wav", Priv.Get<ComboBox>(w, "comboBox3").Items.Cast<string>());
			ListBox shown = Priv.Get<ListBox>(w, "listBox1");
			Assert.Equal("07:30 開始時刻 朝です", shown.GetItemText(shown.Items[0]));
			w.Close();

			// A new form reads the settings back from the file, which proves they were saved.
			FormOptionSetting again = new FormOptionSetting();
			Assert.Equal(2, again.opt_array.Count);
			option_struct first = (option_struct)again.opt_array[0];
			Assert.Equal(8, first.hour);
			Assert.Equal(30, first.minute);
			Assert.Equal(AlarmMode.start_time, first.mode);
			Assert.Equal("silence.wav", first.wavefile);
			Assert.True(first.dont_stop);
			Assert.Equal("/bin/true", first.program_1);
			// Unused program slots come back as empty strings.
			Assert.Equal(string.Empty, first.program_2);
			Assert.Equal(0, ((option_struct)again.opt_array[1]).hour);

			again.Show();
			ListBox list = Priv.Get<ListBox>(again, "listBox1");
			// Selecting a row loads it into the edit fields. button2 then updates that row, and
			// button3 deletes the second row, leaving one alarm.
			list.SelectedIndex = 0;
			Assert.Equal("朝です", Priv.Get<TextBox>(again, "textBox1").Text);
			Priv.Get<TextBox>(again, "textBox1").Text = "起きて";
			Priv.Click(again, "button2_Click");
			list.SelectedIndex = 1;
			Priv.Click(again, "button3_Click");
			again.Close();

			ArrayList kept = new FormOptionSetting().opt_array;
			Assert.Single(kept);
			Assert.Equal("起きて", ((option_struct)kept[0]).message);
			Assert.Equal(8, ((option_struct)kept[0]).hour);
			File.Delete(Path.Combine(App.Dir, "alarm_setting.xml"));
		}

		[Fact]
		public void DueAlarmPlaysShowsItsMessageOnceAndStops()
		{
			int port;
			// Each Form1 gets its own TCP port. The finally block stops the server and disposes
			// the form.
			Form1 f = App.NewForm1(out port);
			try
			{
				option_struct a = DueNow(false);
				a.activate_alarm = true;
				a.wavefile = "silence.wav";
				a.message = "時間です";
				a.dont_stop = true;
				a.mute = true;
				a.max_volume = true;
				Priv.Set(f, "optionTable", new ArrayList { a });
				Priv.Set(f, "flg_run", true);
				TextWriter oldErr = Console.Error;
				StringWriter mixer = new StringWriter();
				// Mixer changes are written to Console.Error, so redirecting it collects them
				// apart from the sound output.
				Console.SetError(mixer);
				string played;
				try
				{
					played = Native.CaptureStderr(() => Tick(f));
					// The first tick in the alarm's minute turns the status label green.
					Assert.Equal(Color.Green, Priv.Get<Label>(f, "label1").ForeColor);
					played += Native.CaptureStderr(() => Tick(f));
					// After the second tick, exactly one warning window is open.
					FormWarning warn = Application.OpenForms.OfType<FormWarning>().Single();
					Assert.Equal("時間です", Priv.Get<Label>(warn, "label1").Text);
					// Because dont_stop is set, a plain Close is refused, and only the stop
					// handler disposes the window.
					warn.Close();
					Assert.False(warn.IsDisposed);
					played += Native.CaptureStderr(() => Priv.Click(warn, "button1_Click"));
					Assert.True(warn.IsDisposed);
				}
				finally { Console.SetError(oldErr); }
				// Across all three captures, the looping play appears exactly once, so the second
				// tick did not start it again. Stopping ends the output.
				Assert.Single(played.Split('\n').Where(l => l.Contains("wave/silence.wav exists=1 flags=0x9 SND_ASYNC SND_LOOP")));
				Assert.EndsWith("winmm PlaySound: stop\n", played);
				// Expected mixer writes: both lines unmuted and set to 65535 while the alarm
				// plays, then both set back to 32768 when it stops.
				Assert.Equal(new[] { "mixer Speakers: Mute=False", "mixer Speakers: Volume=65535", "mixer Wave: Mute=False", "mixer Wave: Volume=65535",
					"mixer Speakers: Mute=False", "mixer Speakers: Volume=32768", "mixer Wave: Mute=False", "mixer Wave: Volume=32768" },
					mixer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void EveryHourAlarmFiresOnceAnHourAndStoppedAlarmsWait()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				option_struct a = DueNow(true);
				// With activate_alarm false, this test only follows the status label.
				a.activate_alarm = false;
				Priv.Set(f, "optionTable", new ArrayList { a });
				Priv.Set(f, "flg_run", true);
				Label label = Priv.Get<Label>(f, "label1");
				Tick(f);
				Assert.Equal(Color.Green, label.ForeColor);
				// A second tick in the same minute shows blue instead of green, because the alarm
				// has already run this hour.
				Tick(f);
				Assert.Equal(Color.Blue, label.ForeColor);
				// Clearing pLastRun forgets that run, so only the pause from menuItem12 can keep
				// the next tick from firing.
				Priv.Get<Hashtable>(f, "pLastRun").Clear();
				Priv.Click(f, "menuItem12_Click");
				Tick(f);
				Assert.NotEqual(Color.Green, label.ForeColor);
				Assert.Contains("[停止中]", f.Text);
				Priv.Click(f, "menuItem13_Click");
				Tick(f);
				Assert.Contains("[稼働中]", f.Text);
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void StartAndStopTimesSwitchTheStateAndDecideItAtLaunch()
		{
			int port;
			Form1 f = App.NewForm1(out port);
			try
			{
				option_struct start = DueNow(false);
				start.mode = AlarmMode.start_time;
				start.activate_alarm = false;
				Priv.Set(f, "optionTable", new ArrayList { start });
				// A due start-time setting switches flg_run on.
				Tick(f);
				Assert.True(Priv.Get<bool>(f, "flg_run"));
				option_struct stop = DueNow(false);
				stop.mode = AlarmMode.stop_time;
				Priv.Set(f, "optionTable", new ArrayList { stop });
				// Forgets the earlier run so the stop-time setting is not treated as already done.
				Priv.Get<Hashtable>(f, "pLastRun").Clear();
				Tick(f);
				Assert.False(Priv.Get<bool>(f, "flg_run"));

				// At launch: a start time already passed today and a stop time still to come.
				DateTime now = DateTime.Now;
				option_struct early = new option_struct { hour = 1, minute = 0, mode = AlarmMode.start_time };
				option_struct late = new option_struct { hour = 24, minute = 59, mode = AlarmMode.stop_time };
				Priv.Set(f, "optionTable", new ArrayList { early, late });
				// check_start sets the launch state. With a start at 00:00 and a stop at 23:59,
				// the flag is on for every minute except 23:59.
				Priv.Call(f, "check_start");
				Assert.Equal(now.Hour < 23 || now.Minute < 59, Priv.Get<bool>(f, "flg_run"));
				// Moving the stop to 00:01 leaves the flag on only during 00:00.
				late.hour = 1;
				late.minute = 1;
				Priv.Call(f, "check_start");
				Assert.Equal(now.Hour == 0 && now.Minute == 0, Priv.Get<bool>(f, "flg_run"));
				// With only a stop time and no start time, the flag ends up on.
				Priv.Set(f, "optionTable", new ArrayList { new option_struct { hour = 1, mode = AlarmMode.stop_time } });
				Priv.Call(f, "check_start");
				Assert.True(Priv.Get<bool>(f, "flg_run"));
			}
			finally { App.Close(f); }
		}

		[Fact]
		public void SoundTestListsPlaysAndStops()
		{
			FormTestPlay w = new FormTestPlay();
			w.Show();
			ListBox list = Priv.Get<ListBox>(w, "listBox1");
			// Selects silence.wav by its exact text, so that file must be listed.
			list.SelectedIndex = list.FindStringExact("silence.wav");
			string err = Native.CaptureStderr(() =>
			{
				Priv.Click(w, "button1_Click");
				Priv.Click(w, "button2_Click");
			});
			// flags=0x1 SND_ASYNC without SND_LOOP: a test play runs once, while the alarm play
			// loops.
			Assert.Contains("wave/silence.wav exists=1 flags=0x1 SND_ASYNC\n", err);
			Assert.EndsWith("winmm PlaySound: stop\n", err);
			w.Close();
		}
	}
}
