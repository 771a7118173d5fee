using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

// Starts the program's globals in a temporary application-data folder, reaches private members
// and answers the modal dialogs the program opens
static class TestApp {
	public static string Start() {
		string dir = NewFolder();
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
		Globals.InitialProject = "";
		Globals.isSaved = true;
		Globals.Initialize();
		return dir;
	}

	public static string NewFolder() {
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static object Get(object o, string name) {
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	public static void Set(object o, string name, object value) {
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	}

	public static object Call(object o, string name, params object[] args) {
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}

	// Calls a click handler of the main window
	public static void Click(MainForm f, string name) {
		Call(f, name, null, EventArgs.Empty);
	}

	// Each modal dialog that opens from now on gets the file name typed in, where one is given,
	// and the next button of the list pressed; one without that button is closed
	public static void Answer(string fileName, params string[] buttons) {
		Queue<string> left = new Queue<string>(buttons);
		Timer t = new Timer();
		t.Interval = 100;
		t.Tick += delegate {
			foreach (Form f in Application.OpenForms) {
				if (!f.Modal || !f.Visible)
					continue;
				foreach (Control c in f.Controls)
					if (fileName != null && c is ComboBox && c.Text == "")
						c.Text = fileName;
				string button = left.Dequeue();
				if (left.Count == 0)
					t.Stop();
				foreach (Control c in f.Controls)
					if (c is Button && c.Text == button) {
						((Button)c).PerformClick();
						return;
					}
				f.Close();
				return;
			}
		};
		t.Start();
	}

	// A main window over two new folders, each holding a.txt of 1500 bytes and b.txt of 2048
	// bytes, after Run
	public static MainForm RunForm(bool crc, out string left, out string right) {
		Start();
		left = NewFolder();
		right = NewFolder();
		foreach (string dir in new string[] { left, right }) {
			File.WriteAllText(Path.Combine(dir, "a.txt"), new string('a', 1500));
			File.WriteAllText(Path.Combine(dir, "b.txt"), new string('b', 2048));
		}
		MainForm f = new MainForm();
		f.Show();
		FoldersList lc = (FoldersList)Get(f, "lc");
		lc.AddPath(left);
		lc.AddPath(right);
		((RadioButton)Get(f, "ncrc")).Checked = crc;
		Click(f, "ClickRun");
		return f;
	}
}
