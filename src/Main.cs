/*
 * Entry point: it records an optional project path from the first argument, sets up shared state,
 * runs the main form and saves the settings once the form closes. A WrongKeyEx ends the program
 * quietly, and any other exception is shown and logged. The log is closed in every case.
 */
using System;
using System.Windows.Forms;


class FileDupeLess {
	[STAThread]
	
	public static void Main(string[] args) {
		Application.EnableVisualStyles();
		if (args.Length > 0) {
			Globals.InitialProject = args[0];
		}
		
		try {
			Globals.Initialize();
			Application.Run(new MainForm());
			Globals.SaveConfig();
		} catch (WrongKeyEx) {
			// Skip activation dialog because it was closed without any activation
		} catch (Exception ex) {
			string err = ex.Message + "\n\n" + ex.StackTrace;
			MessageBox.Show(err, "FileDupeLess general exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Globals.log.Write(err);
		} finally {
			Globals.log.End();
		}
	}
}


class WrongKeyEx : Exception {
	public WrongKeyEx(int rc) {
		errCode = rc.ToString();
	}
	public string errCode;
}
