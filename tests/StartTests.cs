/*
 * Checks how the main window starts: its title and tab pages, which project it opens, and the
 * About box text. The project comes either from Globals.InitialProject, as one named on the
 * command line, or from the last project when LoadRecentProject is on. Test projects are written
 * directly with XmlSerializer, in the form the window is expected to read.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

public class StartTests {
	static string WriteProject(string dir) {
		DupeLessProject dp = new DupeLessProject();
		dp.dirs.Add("/one");
		dp.dirs.Add("/two");
		string file = Path.Combine(dir, "p.fdl");
		using (StreamWriter sw = new StreamWriter(file))
			new XmlSerializer(typeof(DupeLessProject)).Serialize(sw, dp);
		return file;
	}

	[Fact]
	public void MainWindowHasTitleAndThreeTabs() {
		TestApp.Start();
		using (MainForm f = new MainForm()) {
			Assert.StartsWith("FileDupeLess [untitled]", f.Text);
			TabControl tc = (TabControl)TestApp.Get(f, "tc");
			Assert.Equal(3, tc.TabPages.Count);
			Assert.Equal("Folders", tc.TabPages[0].Text);
			Assert.Equal("Settings", tc.TabPages[1].Text);
			Assert.Equal("Results", tc.TabPages[2].Text);
		}
	}

	[Fact]
	public void ProjectOnCommandLineOpensWithoutConfig() {
		string appData = TestApp.Start();
		// A fresh folder has no config yet, and the initial project must still open.
		Assert.False(Globals.IsConfigExist());
		Globals.InitialProject = WriteProject(appData);
		string file = Globals.InitialProject;
		using (MainForm f = new MainForm()) {
			ListView lc = (ListView)TestApp.Get(f, "lc");
			Assert.Equal(2, lc.Items.Count);
			Assert.Equal("/two", lc.Items[1].Text);
			Assert.Contains(file, f.Text);
		}
	}

	[Fact]
	public void LastProjectReopensWhenSettingIsOn() {
		string appData = TestApp.Start();
		Globals.sett.LastProject = WriteProject(appData);
		Globals.SaveConfig();
		// Saving and then initializing makes LastProject come back from the config file.
		Globals.Initialize();
		using (MainForm f = new MainForm())
			Assert.Equal(2, ((ListView)TestApp.Get(f, "lc")).Items.Count);

		// Turning the setting off in memory is enough for a new window to open empty.
		Globals.sett.LoadRecentProject = false;
		using (MainForm f = new MainForm())
			Assert.Empty(((ListView)TestApp.Get(f, "lc")).Items);
	}

	[Fact]
	public void AboutShowsNameVersionAndCopyright() {
		TestApp.Start();
		new MainForm().Dispose();
		AboutBox ab = new AboutBox();
		string text = "";
		foreach (Control c in ab.Controls)
			if (c is Label)
				text = c.Text;
		Assert.StartsWith("FileDupeLess, version 1.0.0.0\nCopyright", text);
		Assert.Contains("Build date and time: " + Globals.log.build, text);
	}
}
