/*
 * Calls FindDupeLess.Search directly on temporary folders, without the main window. It checks the
 * counters nDupes, nFiles and nDirs and the found pairs, whose FirstIdx and SecondIdx index into
 * dl.list. The tests cover name-and-size mode, size-and-CRC mode, include and exclude masks, and
 * the cap on stored pairs.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

public class SearchTests {
	internal static void Write(string dir, string name, string text) {
		File.WriteAllText(Path.Combine(dir, name), text);
	}

	internal static DupeLessProject Project(FDL_SEARCH_MODE mode, params string[] dirs) {
		DupeLessProject dp = new DupeLessProject();
		dp.mode = mode;
		dp.dirs.AddRange(dirs);
		return dp;
	}

	static string Name(FindDupeLess dl, int idx) {
		// Entries of found hold indexes into dl.list, whose items are DirectoryItem objects.
		return ((DirectoryItem)dl.list[idx]).FileWithPath();
	}

	[Fact]
	public void SearchFindsPairsByNameAndSize() {
		TestApp.Start();
		string a = TestApp.NewFolder(), b = TestApp.NewFolder();
		Write(a, "same.txt", "hello world\n");
		Write(b, "same.txt", "hello world\n");
		// x.txt and y.txt have the same 3-byte size but different names, and z.dat matches
		// nothing, so default mode finds only the same.txt pair among 5 files.
		Write(a, "x.txt", "one");
		Write(b, "y.txt", "two");
		Write(b, "z.dat", "longer text");

		FindDupeLess dl = new FindDupeLess();
		dl.Search(Project(FDL_SEARCH_MODE.SM_DEFAULT, a, b), new ToolStripStatusLabel());

		Assert.Equal(1, dl.nDupes);
		Assert.Equal(5, dl.nFiles);
		Assert.Equal(2, dl.nDirs);
		string[] pair = { Name(dl, dl.found[0].FirstIdx), Name(dl, dl.found[0].SecondIdx) };
		Assert.Contains(Path.Combine(a, "same.txt"), pair);
		Assert.Contains(Path.Combine(b, "same.txt"), pair);
	}

	[Fact]
	public void SizeAndCrcModeComparesContents() {
		TestApp.Start();
		string a = TestApp.NewFolder(), b = TestApp.NewFolder();
		// All three files are 12 bytes long, but h2.txt differs in content, so the CRC check
		// leaves only h1.txt and h3.txt even though their names differ.
		Write(a, "h1.txt", "hello world\n");
		Write(b, "h2.txt", "hello earth\n");
		Write(b, "h3.txt", "hello world\n");

		FindDupeLess dl = new FindDupeLess();
		dl.Search(Project(FDL_SEARCH_MODE.SM_SIZE_CRC, a, b), new ToolStripStatusLabel());

		Assert.Equal(1, dl.nDupes);
		Assert.DoesNotContain("h2.txt", Name(dl, dl.found[0].FirstIdx) + Name(dl, dl.found[0].SecondIdx));
	}

	[Fact]
	public void ClearedMasksTakeEveryFileOnTheNextRun() {
		TestApp.Start();
		string a = TestApp.NewFolder();
		Write(a, "a.txt", "1");
		Write(a, "b.dat", "22");
		Write(a, "c.doc", "333");
		DupeLessProject dp = Project(FDL_SEARCH_MODE.SM_DEFAULT, a);
		// *.txt and *.dat are included, then "dat" excludes b.dat, and c.doc was never included,
		// which leaves only a.txt.
		dp.maskIncluded = "*.txt, *.dat";
		dp.maksExcluded = "dat";
		FindDupeLess dl = new FindDupeLess();
		dl.Search(dp, new ToolStripStatusLabel());
		Assert.Equal(1, dl.nFiles);

		// The same project and FindDupeLess are reused, so nothing from the earlier masks may
		// carry over; all three files must be counted.
		dp.maskIncluded = dp.maksExcluded = "";
		dl.Search(dp, new ToolStripStatusLabel());
		Assert.Equal(3, dl.nFiles);
	}

	[Fact]
	public void PairsPastTwentyFiveAreCountedNotStored() {
		TestApp.Start();
		string a = TestApp.NewFolder(), b = TestApp.NewFolder();
		// Thirty same-name pairs of sizes 1 to 30 bytes; all are counted, but found keeps 25, and
		// Close answers the dialog the search is expected to open.
		for (int i = 0; i < 30; i++) {
			Write(a, i + ".txt", new string('x', i + 1));
			Write(b, i + ".txt", new string('x', i + 1));
		}
		FindDupeLess dl = new FindDupeLess();
		TestApp.Answer(null, "Close");
		dl.Search(Project(FDL_SEARCH_MODE.SM_DEFAULT, a, b), new ToolStripStatusLabel());
		Assert.Equal(30, dl.nDupes);
		Assert.Equal(25, dl.found.Length);
	}
}
