/*
 * Drives the main window's project handling through its private members. It covers the folder list
 * (add, delete and drag-and-drop), the mapping between the three mode radio buttons and
 * FDL_SEARCH_MODE, saving and reopening a project file, and a failed open or save. It also covers
 * the unsaved-changes prompt, the recent-projects list and exit. Dialog answers are queued with
 * TestApp.Answer before the call that opens the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class ProjectTests {
	[Fact]
	public void FolderListAddsRemovesAndTakesDrops() {
		TestApp.Start();
		using (MainForm f = new MainForm()) {
			f.Show();
			FoldersList lc = (FoldersList)TestApp.Get(f, "lc");
			// An empty path is refused, so AddPath returns false and adds no row.
			Assert.False(lc.AddPath(""));
			Assert.True(lc.AddPath("/one"));
			Assert.True(lc.AddPath("/two"));
			lc.Items[0].Selected = true;
			Assert.True(lc.DeleteItems());
			Assert.Equal("/two", lc.Items[0].Text);
			Assert.Single(lc.Items);

			// Plain text rather than a file drop, so entering the list must leave Effect at None.
			DragEventArgs other = new DragEventArgs(new DataObject(DataFormats.Text, "x"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			TestApp.Call(lc, "lfDragEnter", lc, other);
			Assert.Equal(DragDropEffects.None, other.Effect);
			DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { "/three", "/four" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			TestApp.Call(lc, "lfDragEnter", lc, drop);
			Assert.Equal(DragDropEffects.Copy, drop.Effect);
			// Set to true first, so the assertion after the drop shows that the drop itself marks
			// the project as changed.
			Globals.isSaved = true;
			TestApp.Call(lc, "lfDragDrop", lc, drop);
			Assert.Equal("/three", lc.Items[1].Text);
			Assert.Equal("/four", lc.Items[2].Text);
			Assert.False(Globals.isSaved);
		}
	}

	[Fact]
	public void RadioButtonsMapToSearchModes() {
		TestApp.Start();
		using (MainForm f = new MainForm()) {
			DupeLessProject proj = (DupeLessProject)TestApp.Get(f, "proj");
			string[] radios = { "nmeq", "ncrc", "scrc" };
			FDL_SEARCH_MODE[] modes = { FDL_SEARCH_MODE.SM_DEFAULT, FDL_SEARCH_MODE.SM_CRC32, FDL_SEARCH_MODE.SM_SIZE_CRC };
			// The first loop goes from the form to the project, and the second goes back from the
			// project to the form.
			for (int i = 0; i < 3; i++) {
				((RadioButton)TestApp.Get(f, radios[i])).Checked = true;
				TestApp.Call(f, "SaveProjectFromForm");
				Assert.Equal(modes[i], proj.mode);
			}
			for (int i = 0; i < 3; i++) {
				proj.mode = modes[i];
				TestApp.Call(f, "LoadProjectToForm");
				Assert.True(((RadioButton)TestApp.Get(f, radios[i])).Checked);
			}
		}
	}

	[Fact]
	public void SavedProjectOpensWithItsSettings() {
		TestApp.Start();
		string file = Path.Combine(TestApp.NewFolder(), "p.fdl");
		using (MainForm f = new MainForm()) {
			((FoldersList)TestApp.Get(f, "lc")).AddPath("/one");
			((TextBox)TestApp.Get(f, "inc")).Text = "*.txt";
			((TextBox)TestApp.Get(f, "exc")).Text = "bak";
			((RadioButton)TestApp.Get(f, "scrc")).Checked = true;
			((CheckBox)TestApp.Get(f, "wsub")).Checked = false;
			TestApp.Set(f, "sCurFile", file);
			Globals.isSaved = false;
			TestApp.Click(f, "ClickSaveProject");
			Assert.True(Globals.isSaved);
			// The expected title is "FileDupeLess [" plus the path plus "]", which is 15
			// characters longer than the path; the substring drops whatever follows.
			Assert.Equal("FileDupeLess [" + file + "]", f.Text.Substring(0, file.Length + 15));
		}
		using (MainForm f = new MainForm()) {
			TestApp.Call(f, "LoadProject", file);
			Assert.Equal("/one", ((FoldersList)TestApp.Get(f, "lc")).Items[0].Text);
			Assert.Equal("*.txt", ((TextBox)TestApp.Get(f, "inc")).Text);
			Assert.Equal("bak", ((TextBox)TestApp.Get(f, "exc")).Text);
			Assert.True(((RadioButton)TestApp.Get(f, "scrc")).Checked);
			Assert.False(((CheckBox)TestApp.Get(f, "wsub")).Checked);
			// Opening a project puts it at the head of the recent list.
			Assert.Equal(file, Globals.sett.RecentProjects[0]);
		}
	}

	[Fact]
	public void FailedOpenOrSaveLeavesTheProject() {
		TestApp.Start();
		string dir = TestApp.NewFolder();
		string file = Path.Combine(dir, "p.fdl"), bad = Path.Combine(dir, "bad.fdl");
		File.WriteAllText(bad, "oops");
		using (MainForm f = new MainForm()) {
			TestApp.Set(f, "sCurFile", file);
			TestApp.Answer(null, "OK");
			// The file is not valid XML, and its error box is answered OK.
			TestApp.Call(f, "LoadProject", bad);
			TestApp.Click(f, "ClickSaveProject");
			// The save still goes to the earlier sCurFile, and the file that failed to open keeps
			// its text.
			Assert.Equal("oops", File.ReadAllText(bad));
			Assert.True(File.Exists(file));

			// A disk that is full
			TestApp.Set(f, "sCurFile", "/dev/full");
			// Writing to /dev/full fails, its error box is answered OK, and isSaved must stay
			// false.
			Globals.isSaved = false;
			TestApp.Answer(null, "OK");
			TestApp.Click(f, "ClickSaveProject");
			Assert.False(Globals.isSaved);
		}
	}

	[Fact]
	public void UnsavedProjectAsksCancelOrNo() {
		TestApp.Start();
		using (MainForm f = new MainForm()) {
			Globals.isSaved = false;
			TestApp.Call(f, "Title");
			Assert.Contains("[untitled *]", f.Text);
			TestApp.Answer(null, "Cancel");
			// Cancel makes CheckSaved return false, so the caller stops; No returns true and goes
			// on without saving.
			Assert.False((bool)TestApp.Call(f, "CheckSaved"));
			TestApp.Answer(null, "No");
			Assert.True((bool)TestApp.Call(f, "CheckSaved"));
		}
	}

	[Fact]
	public void RecentProjectsPutNewestFirstOnce() {
		// After A to E the list holds E, D, C, B, with A pushed out past four entries. Adding C
		// again leaves that order unchanged instead of moving C to the front.
		Settings s = new Settings();
		foreach (string p in new string[] { "A", "B", "C", "D", "E", "C" })
			s.AddToRecentProjects(p);
		Assert.Equal(new string[] { "E", "D", "C", "B" }, s.RecentProjects);
	}

	[Fact]
	public void ExitAsksOnceThenShowsNagAndKeepsPlace() {
		TestApp.Start();
		MainForm f = new MainForm();
		f.Show();
		Globals.isSaved = false;
		// No answers the unsaved-changes prompt, and Close answers the dialog that comes next.
		TestApp.Answer(null, "No", "Close");
		TestApp.Click(f, "ClickExit");
		Assert.False(f.Visible);
		// On exit, the window's width is written back into the settings.
		Assert.Equal(f.Width, Globals.sett.mwWidth);
	}
}
