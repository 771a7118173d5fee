using System;
using System.IO;
using System.Reflection;

// Starts the program's globals in a temporary application-data folder and reaches private members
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

	public static object Call(object o, string name, params object[] args) {
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}
}
