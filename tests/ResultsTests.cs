/*
 * Runs searches through TestApp.RunForm over its two-folder fixture and then checks the results
 * tab. The checks cover the list rows and status text, deleting rows with and without
 * confirmation, the per-pair date and checksum labels, and the HTML, CSV and Excel reports. The
 * results list is read through the private lcres field.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class ResultsTests {
	static ListView Results(MainForm f) {
		return (ListView)TestApp.Get(f, "lcres");
	}

	[Fact]
	public void RunFillsResultsAndStatus() {
		string left, right;
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			ListView lcres = Results(f);
			// One pair per file name; the size column is formatted with a thousands separator, so
			// 1500 shows as "1,500".
			Assert.Equal(2, lcres.Items.Count);
			Assert.Equal(Path.Combine(left, "a.txt"), lcres.Items[0].Text);
			Assert.Equal(Path.Combine(right, "a.txt"), lcres.Items[0].SubItems[1].Text);
			Assert.Equal("1,500", lcres.Items[0].SubItems[2].Text);
			ToolStripStatusLabel status = (ToolStripStatusLabel)TestApp.Get(f, "statusT");
			// Four files in two folders give two pairs, a.txt and b.txt.
			Assert.Equal("Done: 2 duplicates in 4 files, 2 folders", status.Text);
			Assert.True(((Button)TestApp.Get(f, "bRun")).Enabled);

			TabControl tc = (TabControl)TestApp.Get(f, "tc");
			// After a run the results tab, index 2, is selected, and Back and Next each move one
			// tab.
			Assert.Equal(2, tc.SelectedIndex);
			TestApp.Click(f, "ClickBack");
			Assert.Equal(1, tc.SelectedIndex);
			TestApp.Click(f, "ClickNext");
			Assert.Equal(2, tc.SelectedIndex);
		}
	}

	[Fact]
	public void RunListsMorePairsThanTheListShows() {
		string left, right;
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			// Adds 18 more same-name pairs while the form is open, so the next run finds 2 + 18 =
			// 20 pairs.
			for (int i = 0; i < 18; i++) {
				SearchTests.Write(left, "f" + i + ".bin", new string('f', 100 + i));
				SearchTests.Write(right, "f" + i + ".bin", new string('f', 100 + i));
			}
			Exception seen = null;
			// Exceptions thrown in UI event handlers go to Application.ThreadException instead of
			// the test. Catching them here lets the assertion fail on them, and the handler is
			// removed in finally so it cannot reach later tests.
			System.Threading.ThreadExceptionEventHandler handler = delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { seen = e.Exception; };
			Application.ThreadException += handler;
			try {
				TestApp.Click(f, "ClickRun");
				Application.DoEvents();
			}
			finally {
				Application.ThreadException -= handler;
			}
			Assert.Null(seen);
			// All 20 pairs must be listed as rows.
			Assert.Equal(20, Results(f).Items.Count);
		}
	}

	[Fact]
	public void DeleteLeftRemovesFilesAndRows() {
		string left, right;
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			// With confirmation off, OK answers the one dialog the delete is expected to open.
			Globals.sett.AskForDelete = false;
			Results(f).Items[0].Selected = true;
			TestApp.Answer(null, "OK");
			// true drops the left file of the selected pair.
			TestApp.Call(f, "DropFiles", true);
			Assert.False(File.Exists(Path.Combine(left, "a.txt")));
			Assert.True(File.Exists(Path.Combine(right, "a.txt")));
			Assert.Single(Results(f).Items);

			// A delete that fails is counted and keeps its row
			Directory.Delete(left, true);
			// The left folder is replaced by a plain file, so deleting left/b.txt fails and its
			// row stays.
			File.WriteAllText(left, "no longer a folder");
			Results(f).Items[0].Selected = true;
			TestApp.Answer(null, "OK");
			TestApp.Call(f, "DropFiles", true);
			Assert.Single(Results(f).Items);
		}
	}

	[Fact]
	public void DeleteAsksFirstAndNoKeepsTheFile() {
		string left, right;
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			Globals.sett.AskForDelete = true;
			Results(f).Items[1].Selected = true;
			// No at the confirmation keeps right/b.txt and both rows.
			TestApp.Answer(null, "No");
			TestApp.Click(f, "ClickDropRight");
			Assert.True(File.Exists(Path.Combine(right, "b.txt")));
			Assert.Equal(2, Results(f).Items.Count);
		}
	}

	[Fact]
	public void SelectedPairShowsDatesAndChecksums() {
		string left, right;
		using (MainForm f = TestApp.RunForm(true, out left, out right)) {
			DateTime when = new DateTime(2020, 5, 1, 10, 0, 0);
			File.SetLastWriteTime(Path.Combine(left, "a.txt"), when);
			File.SetLastWriteTime(Path.Combine(right, "a.txt"), when);
			File.SetLastWriteTime(Path.Combine(right, "b.txt"), when);
			// The dates are set after RunForm's own run, so a second run is made before pairs are
			// selected.
			TestApp.Click(f, "ClickRun");
			Label finfo1 = (Label)TestApp.Get(f, "finfo1"), finfo2 = (Label)TestApp.Get(f, "finfo2");

			Results(f).Items[0].Selected = true;
			// The checksum of 1500 'a' bytes, in uppercase hex as ToString("X") gives.
			string crc = FindDupeLess.CRC32(System.Text.Encoding.ASCII.GetBytes(new string('a', 1500)), 1500).ToString("X");
			Assert.Equal(when.ToString() + " Checksum=" + crc, finfo1.Text);
			Assert.Equal(finfo1.Text, finfo2.Text);
			// Equal date and checksum colour the labels light green. For b.txt only the right file
			// gets the date, so the texts differ and the colour is pink.
			Assert.Equal(Color.LightGreen, finfo1.BackColor);

			Results(f).Items[0].Selected = false;
			Results(f).Items[1].Selected = true;
			Assert.NotEqual(finfo1.Text, finfo2.Text);
			Assert.Equal(Color.Pink, finfo2.BackColor);
		}
	}

	[Fact]
	public void ReportsNeedARun() {
		TestApp.Start();
		string file = Path.Combine(TestApp.NewFolder(), "r.csv");
		using (MainForm f = new MainForm()) {
			// Without a run there is nothing to report, so no file is written even though a save
			// answer is queued.
			TestApp.Answer(file, "Save");
			TestApp.Click(f, "ClickReportCSV");
			Assert.False(File.Exists(file));
		}
	}

	[Fact]
	public void HtmlReportListsPairsAndTotal() {
		string left, right;
		string file = Path.Combine(TestApp.NewFolder(), "r.html");
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			TestApp.Answer(file, "Save");
			// Opening the written report fails under Mono
			Assert.ThrowsAny<Exception>(() => TestApp.Click(f, "ClickReport"));
		}
		string html = File.ReadAllText(file);
		// Splitting on a marker that occurs n times gives n+1 pieces, so this counts three rows.
		Assert.Equal(3, html.Split(new string[] { "<tr>" }, StringSplitOptions.None).Length - 1);
		Assert.Contains("<td><a href=\"file://" + Path.Combine(right, "b.txt") + "\">", html);
		Assert.Contains("<td align=right>2,048</td>", html);
		// 1500 + 2048 = 3548 bytes, which is about 3.46 KB and is shown as 3 KB.
		Assert.Contains("Total size of duplicates: 3 KB", html);
		Assert.EndsWith("</BODY>\r\n</HTML>\r\n", html);
	}

	[Fact]
	public void CsvAndExcelExportsListTheRows() {
		string left, right;
		string dir = TestApp.NewFolder();
		using (MainForm f = TestApp.RunForm(false, out left, out right)) {
			TestApp.Answer(Path.Combine(dir, "r.csv"), "Save");
			TestApp.Click(f, "ClickReportCSV");
			TestApp.Answer(Path.Combine(dir, "r.xls"), "Save");
			TestApp.Click(f, "ClickReportExcel");
		}
		string[] csv = File.ReadAllLines(Path.Combine(dir, "r.csv"));
		// The CSV quotes each size because its formatted value contains a comma; the tab-separated
		// Excel file keeps it unquoted.
		Assert.Equal(new string[] { "File 1,File 2,Size", Path.Combine(left, "a.txt") + "," + Path.Combine(right, "a.txt") + ",\"1,500\"",
			Path.Combine(left, "b.txt") + "," + Path.Combine(right, "b.txt") + ",\"2,048\"" }, csv);
		string[] xls = File.ReadAllLines(Path.Combine(dir, "r.xls"));
		Assert.Equal("File 1\tFile 2\tSize", xls[0]);
		Assert.Equal(Path.Combine(left, "b.txt") + "\t" + Path.Combine(right, "b.txt") + "\t2,048", xls[2]);
	}
}
