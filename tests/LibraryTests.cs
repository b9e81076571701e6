/*
 * xUnit tests for the shared library: character and number checks, string and data conversions,
 * XML data set files, image encoding to XML, the log writer with its rollover and switch, a global
 * flag pool, the event log, a grid combo box lookup and printing. Most assertions pin exact
 * results for edge inputs, so they also record how each helper treats spaces, quotes, overflow and
 * missing data. The print test expects a printer that writes PDF files into $HOME/PDF and waits up
 * to thirty seconds for each new file.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common.Base;
using Common.Printer;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void CheckerJudgesCharactersAndNumbers()
		{
			Checker c = Checker.GetInstance();
			Assert.True(c.IsZenkaku("あい"));
			// A single half-width letter makes the whole string fail.
			Assert.False(c.IsZenkaku("aあ"));
			Assert.True(c.IsHankaku("ｱA"));
			Assert.True(c.IsNumeric("1,000"));
			// A blank string is not numeric, while the thousands separator in "1,000" is accepted.
			Assert.False(c.IsNumeric(" "));
			Assert.True(c.IsTelNumber("03-1234#*"));
			// Digits, hyphens, # and * pass, but parentheses do not.
			Assert.False(c.IsTelNumber("03(1234)"));
			Assert.True(c.IsByte("あa", 2));
			Assert.False(c.IsByte("あa", 3));
			Assert.True(c.IsMark("a&b"));
			Assert.False(c.IsHankakuUnicode("Aあ"));
			Assert.False(c.IsRegFieldName("name"));
			// A leading zero still counts as a real number.
			Assert.True(c.IsRealNumber("0123"));
			// A path of only spaces is reported as missing instead of throwing.
			Assert.False(c.FileExists("  "));
		}

		[Fact]
		public void ConversionsRoundTripAndSplit()
		{
			// & is escaped even when it already begins an entity, so "&lt;" becomes "&amp;lt;".
			Assert.Equal("a&amp;lt;b", stringConversion.ToXmlText("a&lt;b"));
			// Escaping and then unescaping gives back <, the apostrophe and &.
			Assert.Equal("a<b'&", stringConversion.FromXmlText(stringConversion.ToXmlText("a<b'&")));
			Assert.Equal("Foo", stringConversion.GetName("Name=Foo Size=3"));
			// In a font description, GetName reads a name that contains spaces up to the comma.
			Assert.Equal("MS UI Gothic", stringConversion.GetName("[Font: Name=MS UI Gothic, Size=9]"));
			Assert.Equal(3, stringConversion.GetSize("Name=Foo Size=3"));
			Assert.Equal("1,2", stringConversion.CreateCSV(new int[] { 1, 2 }));
			// Spaces and commas both split, and the empty piece between ",," is dropped.
			Assert.Equal(new[] { "a", "b", "c" }, stringConversion.SplitSpaceComma(" a, b,,c "));
			// The ideographic space U+3000 also counts as a separator.
			Assert.Equal(new[] { "a", "b" }, stringConversion.SplitSpace("a\u3000b"));
			Assert.Equal(42, DataConversion.ToInt32("42", -1));
			// A number beyond the Int32 range returns the given default of -1 instead of throwing.
			Assert.Equal(-1, DataConversion.ToInt32("99999999999", -1));
		}

		[Fact]
		public void XmlSubsWritesLoadsSelectsAndLooksUp()
		{
			XmlSubs x = XmlSubs.GetInstance();
			DataSet ds = new DataSet("root");
			DataTable t = ds.Tables.Add("item");
			t.Columns.Add("id");
			t.Columns.Add("name");
			t.Rows.Add("3", "O'Brien");
			t.Rows.Add("7", "seven");
			// The file sits in a folder that does not exist yet, so a true result from XmlWrite
			// means the folder was created.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.xml");
			Assert.True(x.XmlWrite(file, ds));
			DataSet back = x.SetGrubberXMLfile(file);
			DataTable bt = back.Tables["item"];
			Assert.Equal(2, bt.Rows.Count);
			// The filter is a row expression such as "id='7'". An unknown table gives null.
			Assert.Single(x.GrubOutFromXML(back, "item", "id='7'", string.Empty));
			Assert.Null(x.GrubOutFromXML(back, "none", "", ""));
			// Reverse lookup works on a name with an apostrophe. An unknown id maps to an empty
			// string.
			Assert.Equal("3", x.XmlDataConvertDispToVal(bt, "name", "id", "O'Brien"));
			Assert.Equal("seven", x.XmlDataConvertValToDisp(bt, "name", "id", "7"));
			Assert.Equal(string.Empty, x.XmlDataConvertValToDisp(bt, "name", "id", "9"));
			// With ids 3 and 7 and 1 as the last argument, the next index is 8, one more than the
			// largest id.
			Assert.Equal(8, x.FindNextIndex(bt.Rows, "id", 1));
			// A missing file gives a data set with no tables instead of an exception.
			Assert.Empty(x.XmlLoad(file + ".missing").Tables);
		}

		[Fact]
		public void ImageCodecRoundTrip()
		{
			string file = Path.GetTempFileName() + ".png";
			using (Bitmap bmp = new Bitmap(12, 8))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					g.Clear(Color.Red);
				bmp.Save(file);
			}
			ImageCodec codec = new ImageCodec();
			// The image becomes XML text that includes its width. Decoding gives back the 12x8
			// size and a red pixel.
			string xml = codec.sub_encode_image(file);
			Assert.Contains("<Width>12</Width>", xml);
			Bitmap back = codec.sub_decode_image(xml);
			Assert.Equal(new Size(12, 8), back.Size);
			Assert.True(back.GetPixel(6, 4).R > 200);
		}

		[Fact]
		public void LogWriterWritesItsDailyFile()
		{
			// The log path is in a folder that does not exist yet.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "t.log");
			LogWriter w = LogWriter.GetInstance(path);
			w.NormalLog("hello log");
			w.ErrorLog("bad thing");
			string text = File.ReadAllText(path);
			Assert.Contains("[NORMAL]:hello log", text);
			Assert.Contains("[ERROR ]:bad thing", text);
			// The log text also includes the name of the calling method.
			Assert.Contains("LogWriterWritesItsDailyFile", text);
			// Without a path, GetInstance writes to the daily file: base directory plus
			// application name plus "_", the date as yyMMdd and ".log".
			LogWriter.GetInstance().NormalLog("daily");
			string daily = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName
				+ "_" + DateTime.Today.ToString("yyMMdd") + ".log";
			Assert.True(File.Exists(daily));
		}

		[Fact]
		public void LogWriterKeepsWritingAfterRolloverAndWhenForced()
		{
			string daily = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName
				+ "_" + DateTime.Today.ToString("yyMMdd") + ".log";
			// Removes earlier rolled-over files named <daily>_*.log first.
			foreach (string rolled in Directory.GetFiles(Path.GetDirectoryName(daily), Path.GetFileNameWithoutExtension(daily) + "_*.log"))
				File.Delete(rolled);
			LogWriter w = LogWriter.GetInstance();
			// Writes a one-million-character entry to force a rollover. Logging must still reach
			// the daily file afterwards.
			w.Write(new string('x', 1000000));
			LogWriter.GetInstance();
			w.NormalLog("after rollover");
			Assert.Contains("[NORMAL]:after rollover", File.ReadAllText(daily));

			string config = Path.GetTempFileName();
			// This configuration sets log_switch to 0, which turns normal logging off.
			File.WriteAllText(config, "<configuration><system.diagnostics><switches>"
				+ "<add name=\"log_switch\" value=\"0\" /></switches></system.diagnostics></configuration>");
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "forced.log");
			// A separate AppDomain is used because the configuration file is chosen per domain.
			// The log path is passed in with SetData.
			AppDomain off = AppDomain.CreateDomain("log off", null,
				new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
			off.SetData("path", path);
			off.DoCallBack(ForcedLog);
			AppDomain.Unload(off);
			string text = File.ReadAllText(path);
			// With the switch off, only the entry written after ForceNormalLog(true) reaches the
			// file.
			Assert.DoesNotContain("not forced", text);
			Assert.Contains("[NORMAL]:forced", text);
		}

		private static void ForcedLog()
		{
			LogWriter w = LogWriter.GetInstance((string)AppDomain.CurrentDomain.GetData("path"));
			w.NormalLog("not forced");
			w.ForceNormalLog(true);
			w.NormalLog("forced");
		}

		[Fact]
		public void GlobalDataPoolKeepsFlags()
		{
			GloablDataPool pool = GloablDataPool.GetInstance();
			// Unknown keys read as false, and a later set replaces the earlier value.
			Assert.False(pool.GetGlobalDataBool("unknown-flag"));
			pool.SetGlobalDataBool("flag", true);
			pool.SetGlobalDataBool("flag", false);
			pool.SetGlobalDataBool("other", true);
			Assert.False(GloablDataPool.GetInstance().GetGlobalDataBool("flag"));
			Assert.True(GloablDataPool.GetInstance().GetGlobalDataBool("other"));
		}

		[Fact]
		public void EventLogLibWritesAnEntry()
		{
			// MONO_EVENTLOG_TYPE must be "local:" followed by a folder. The entry is searched for
			// in the files under its Application subfolder.
			string folder = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
			string msg = "entry " + Guid.NewGuid();
			EventLogLib.GetInstance().PutEventLog(System.Diagnostics.EventLogEntryType.Warning, "CommonBaseTests", msg);
			Assert.Contains(Directory.GetFiles(Path.Combine(folder, "Application"), "*", SearchOption.AllDirectories),
				f => File.ReadAllText(f).Contains(msg));
		}

		[Fact]
		public void DataGridComboBoxFindsBothWays()
		{
			DataTable t = new DataTable();
			t.Columns.Add("disp");
			t.Columns.Add("val", typeof(int));
			t.Rows.Add("one", 1);
			t.Rows.Add("two", 2);
			DataGridComboBox box = new DataGridComboBox();
			box.DataSource = t.DefaultView;
			box.DisplayMember = "disp";
			box.ValueMember = "val";
			Assert.Equal(2, box.FindValueMember("two"));
			Assert.Equal("one", box.FindDisplayMember(1));
			// A long 1 does not match the int column, so the lookup gives DBNull, as an unknown
			// display text does.
			Assert.Equal(DBNull.Value, box.FindDisplayMember(1L));
			Assert.Equal(DBNull.Value, box.FindValueMember("three"));
		}

		private static string[] Pdfs()
		{
			string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf") : new string[0];
		}

		private static void WaitForNewPdf(string[] before)
		{
			for (int i = 0; i < 300 && Pdfs().Except(before).Count() == 0; i++)
				Thread.Sleep(100);
			Assert.NotEmpty(Pdfs().Except(before));
		}

		[Fact]
		public void PrintManagerPrintsRecordsAndAForm()
		{
			PrintManager pm = PrintManager.GetInstance("records");
			pm.Initialize();
			pm.Fields = new PrintField[] { new PrintField("id", "ID"), new PrintField("name", "Name") };
			// There are 25 width slots, of which only the first two are used.
			pm.PrintWidths = new int[25];
			pm.PrintWidths[0] = 60;
			pm.PrintWidths[1] = 200;
			pm.TotalRecords = 3;
			for (int i = 0; i < 3; i++)
			{
				pm.FieldStrings[i, 0] = i.ToString();
				pm.FieldStrings[i, 1] = "record " + i;
			}
			// Columns start at x=100, and each width is added in turn: 100, then 100+60=160, then
			// 160+200=360.
			pm.PrintPosition(100, 64);
			Assert.Equal(new[] { 100, 160, 360 }, pm.XPositions.Take(3).ToArray());

			string[] before = Pdfs();
			pm.GetPrintDocument().Print();
			WaitForNewPdf(before);

			// A second instance under its own key gets the same data without Initialize or
			// PrintPosition and must still print.
			PrintManager fresh = PrintManager.GetInstance("fresh");
			fresh.Fields = pm.Fields;
			fresh.PrintWidths = pm.PrintWidths;
			fresh.FieldStrings = pm.FieldStrings;
			fresh.TotalRecords = 3;
			before = Pdfs();
			fresh.GetPrintDocument().Print();
			WaitForNewPdf(before);

			before = Pdfs();
			using (Form f = new Form())
			{
				f.Controls.Add(new Label { Text = "printed form", AutoSize = true });
				f.Show();
				// Lets the form paint before it is printed.
				Application.DoEvents();
				pm.PrintForm(f);
			}
			WaitForNewPdf(before);
		}
	}
}
