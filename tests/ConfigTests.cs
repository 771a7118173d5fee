/*
 * Checks how settings move between the settings dialog, Globals.sett and the config file. The
 * dialog changes Globals.sett only when saved, and SaveConfig followed by Initialize reads the
 * values back. A config file that cannot be parsed leaves SkipEmpty false and mwWidth 640, and a
 * new main window takes its place from the settings. Each test calls TestApp.Start first, so the
 * config is read from a fresh temporary folder.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

public class ConfigTests {
	[Fact]
	public void SettingsDialogSaveAppliesAndCloseDiscards() {
		TestApp.Start();
		ViewSettings v = new ViewSettings();
		((CheckBox)TestApp.Get(v, "AskDel")).Checked = false;
		// Closing without saving must discard the cleared box, so AskForDelete keeps the true
		// value it has after a fresh start.
		TestApp.Call(v, "ClickClose", null, null);
		Assert.True(Globals.sett.AskForDelete);

		v = new ViewSettings();
		((CheckBox)TestApp.Get(v, "restLastFile")).Checked = false;
		((CheckBox)TestApp.Get(v, "AskDel")).Checked = false;
		((CheckBox)TestApp.Get(v, "SkipEmpty")).Checked = true;
		TestApp.Call(v, "ClickSave", null, null);
		Assert.False(Globals.sett.LoadRecentProject);
		Assert.False(Globals.sett.AskForDelete);
		Assert.True(Globals.sett.SkipEmpty);
	}

	[Fact]
	public void ConfigIsReadBackAtStart() {
		string appData = TestApp.Start();
		Globals.sett.SkipEmpty = true;
		Globals.sett.mwWidth = 800;
		Globals.sett.AddToRecentProjects("/p.fdl");
		Globals.SaveConfig();
		Globals.Initialize();
		Assert.True(Globals.sett.SkipEmpty);
		Assert.Equal(800, Globals.sett.mwWidth);
		Assert.Equal("/p.fdl", Globals.sett.RecentProjects[0]);

		// A cut-off XML document that cannot be parsed, so the following Initialize must not keep
		// the 800 width read back above.
		File.WriteAllText(Path.Combine(appData, "FileDupeLess.cfg"), "<Settings><mwWidth>oops");
		Globals.Initialize();
		Assert.False(Globals.sett.SkipEmpty);
		Assert.Equal(640, Globals.sett.mwWidth);
	}

	[Fact]
	public void WindowPlaceIsRestored() {
		TestApp.Start();
		Globals.sett.mwLeft = 40;
		Globals.sett.mwTop = 30;
		Globals.sett.mwWidth = 700;
		Globals.SaveConfig();
		Globals.Initialize();
		// With a saved place, the window is expected to use a manual start position, so Left and
		// Width come from the settings.
		using (MainForm f = new MainForm()) {
			Assert.Equal(FormStartPosition.Manual, f.StartPosition);
			Assert.Equal(40, f.Left);
			Assert.Equal(700, f.Width);
		}
	}
}
