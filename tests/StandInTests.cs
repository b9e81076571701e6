/*
 * Checks Common.Base helpers directly: IniFileManager and InifileAcc reading and writing ini
 * files, and SoundLib's PlaySound, whose native side prints to standard error captured through
 * Native.CaptureStderr.
 */
using System;
using System.IO;
using Common.Base;
using Xunit;

namespace Tests
{
	public class StandInTests
	{
		[Fact]
		public void IniFileManagerSetsAndGetsValues()
		{
			string path = Path.GetTempFileName();
			// The sample has a comment line, the same key in another section, spaces around '='
			// and a blank line; lookups ignore the case of section and key.
			File.WriteAllText(path, "; comment\n[Other]\nname=elsewhere\n[Main]\nName = old\n\n[Last]\nx=1\n");
			IniFileManager ini = IniFileManager.GetInstance(path);
			Assert.Equal("old", ini.GetValue("main", "NAME"));
			Assert.True(ini.SetValue("Main", "name", "new value"));
			Assert.True(ini.SetValue("Main", "added", "2"));
			Assert.True(ini.SetValue("Fresh", "k", "v"));
			Assert.Equal("new value", ini.GetValue("Main", "name"));
			Assert.Equal("2", ini.GetValue("Main", "added"));
			Assert.Equal("v", ini.GetValue("Fresh", "k"));
			Assert.Equal("elsewhere", ini.GetValue("Other", "name"));
			Assert.Equal(string.Empty, ini.GetValue("Main", "missing"));
			Assert.Equal("1", ini.GetValue("Last", "x"));
			// A 300-character value reads back cut to 255 characters.
			ini.SetValue("Main", "long", new string('a', 300));
			Assert.Equal(255, ini.GetValue("Main", "long").Length);
			// Setting a value in a file that does not exist returns false.
			Assert.False(IniFileManager.GetInstance(path + ".missing").SetValue("a", "b", "c"));
		}

		[Fact]
		public void InifileAccCreatesTheFileAndGivesDefaults()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
			System.Text.StringBuilder sb = new System.Text.StringBuilder(4);
			// With a buffer of 4, the default "defaults" is cut to 3 characters plus the
			// terminator, and 3 is returned.
			Assert.Equal(3u, InifileAcc.GetPrivateProfileString("s", "k", "defaults", sb, 4, path));
			Assert.Equal("def", sb.ToString());
			// The write succeeds on a path that did not exist; the read below uses upper-case
			// names and gets back the non-ASCII value.
			Assert.True(InifileAcc.WritePrivateProfileString("s", "k", "値", path));
			sb = new System.Text.StringBuilder(64);
			InifileAcc.GetPrivateProfileString("S", "K", "", sb, 64, path);
			Assert.Equal("値", sb.ToString());
			Assert.Equal(0u, InifileAcc.GetPrivateProfileString("s", "none", "", sb, 64, path));
		}

		[Fact]
		public void SoundLibReachesTheWinmmStandIn()
		{
			string wav = System.Windows.Forms.Application.StartupPath + "\\wave\\silence.wav";
			string err = Native.CaptureStderr(() =>
			{
				SoundLib.GetInstance().PlaySound(wav, SoundType.SND_ASYNC | SoundType.SND_LOOP);
				SoundLib.GetInstance().PlaySound("nowhere.wav", SoundType.SND_ASYNC);
				SoundLib.GetInstance().PlaySound(null, 1);
			});
			// Flags 0x9 are SND_ASYNC 0x1 with SND_LOOP 0x8; the stop line is expected from the
			// call with a null name.
			Assert.True(err.Contains("wave/silence.wav exists=1 flags=0x9 SND_ASYNC SND_LOOP"), err);
			Assert.Contains("nowhere.wav exists=0 flags=0x1 SND_ASYNC\n", err);
			Assert.Contains("winmm PlaySound: stop", err);
		}
	}
}
