using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

public class StartTests {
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
		Assert.False(Globals.IsConfigExist());
		DupeLessProject dp = new DupeLessProject();
		dp.dirs.Add("/one");
		dp.dirs.Add("/two");
		string file = Path.Combine(appData, "p.fdl");
		using (StreamWriter sw = new StreamWriter(file))
			new XmlSerializer(typeof(DupeLessProject)).Serialize(sw, dp);

		Globals.InitialProject = file;
		using (MainForm f = new MainForm()) {
			ListView lc = (ListView)TestApp.Get(f, "lc");
			Assert.Equal(2, lc.Items.Count);
			Assert.Equal("/two", lc.Items[1].Text);
			Assert.Contains(file, f.Text);
		}
	}
}
