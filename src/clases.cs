/*
 * Shared state and persistence: Globals holds static resources, settings and the log, Settings is
 * stored as XML between sessions, and CLog appends timestamped lines to a log file.
 * Globals.Initialize creates the log, derives the config and log paths in the user's application
 * data folder, and loads settings if a config file exists. SaveConfig writes them back. The
 * remaining types describe scanned files and matched pairs, and order files by size.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;


// Class used for keep track of application configuration across sessions
// All declared public fields and properties are serialized
public class Settings {
	public const int RECENT_PROJECTS = 4;
	public string LastProject = "";
	public bool LoadRecentProject = true;
	public bool AskForDelete = true;
	public bool SkipEmpty = false;
	public string[] RecentProjects = new string[RECENT_PROJECTS];

	// Form settings
	public int mwLeft = -1;
	public int mwTop = -1;
	public int mwWidth = 640;
	public int mwHeight = 451;
	// Listview setting
	public int listWidth = 575;
	// Results widths
	public int listResW1 = 248;
	public int listResW2 = 248;
	public int listResW3 = 80;

	/// <summary>
	/// Pushes the name to the front and shifts older entries back, dropping the last one; a name
	/// already present anywhere stays where it is. With [a,b,c,d], adding e gives [e,a,b,c].
	/// </summary>
	public void AddToRecentProjects(string sFileName) {
		int i;
		// If file name is already into list, than skip
		foreach (string sItem in RecentProjects)
			if (sItem != null && sFileName == sItem)
				return;

		for (i = RECENT_PROJECTS-1; i > 0; i--)
			RecentProjects[i] = RecentProjects[i-1];

		RecentProjects[0] = sFileName;
	}
}

// Class which save last project settings only
public class DupeLessProject {
	public DupeLessProject() {
	}

	public FDL_SEARCH_MODE mode;
	public ArrayList dirs = new ArrayList();
	public string maskIncluded = "";
	public string maksExcluded = "";
	public bool rec = true;
}

// Class which handle log file IO operations
class CLog {

	public CLog() {
		asmb = new Microsoft.VisualBasic.ApplicationServices.AssemblyInfo(Assembly.GetExecutingAssembly());
		FileInfo fi = new FileInfo(Application.ExecutablePath);
		// Build stamp is the executable's last write time, formatted with en-US month names so it
		// does not follow the user's culture.
		build = fi.LastWriteTime.ToString("dd MMMM yyyy HH:mm:ss", ci);
	}

	/// <summary>
	/// Opens in append mode so that earlier sessions stay in the file, then writes a dated header
	/// line. Returns false on I/O or access errors, and Line then skips every write.
	/// </summary>
	public bool Begin(string file, string title) {
		try	{
			fd = new StreamWriter(file, true);
			WriteBlock(title);
		} catch (IOException) {
			return false;
		} catch (UnauthorizedAccessException) {
			return false;
		}
		lastFile = file;
		return true;
	}

	/// <summary>
	/// Lines carry only the time; the date appears once in the header written by Begin.
	/// </summary>
	public void Write(string msg) {
		DateTime moment = DateTime.Now;
		string line = moment.ToString("HH:mm:ss") + "\t" + msg;
		Line(line);
	}

	public void End() {
		try {
			if (fd != null)
				fd.Close();
		} catch (IOException) {
		}
	}

	public void ViewLog() {
		ViewLog(lastFile);
	}

	public void ViewLog(string name) {
		// Try to open the log file, if doesn't exist skip it
		if (name == null || !System.IO.File.Exists(name))
			name = lastFile;

		if (!System.IO.File.Exists(name))
			return;

		Process.Start(name);
	}

	public void Truncate() {
		Truncate(lastFile);
	}

	/// <summary>
	/// Asks first. A file other than the open log is deleted outright, while the open log is closed
	/// and reopened empty under the same name.
	/// </summary>
	public void Truncate(string name) {
		if (MessageBox.Show("Truncate log file?",Globals.res.GetString("warning"),MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			return;		
		if (name != lastFile) {
			File.Delete(name);
			return;
		}

		fd.Close();
		fd = new StreamWriter(name, false);
	}

	public Microsoft.VisualBasic.ApplicationServices.AssemblyInfo asmb;
	public string build;

	private CultureInfo ci = new CultureInfo("en-US");

	private void WriteBlock(string title) {
		DateTime moment = DateTime.Now;
		string line = "\t" + moment.ToString("dd-MMM-yyyy", ci) + "\t" + title;
		Line(line);
	}

	/// <summary>
	/// Flushes after every line so the file stays current even if the process ends abruptly; write
	/// errors are ignored.
	/// </summary>
	private void Line(string line) {
		if (fd == null) 
			return;

		try {
			fd.WriteLine(line);
			fd.Flush();
		} catch (IOException) {
		}
	}
	
	private StreamWriter fd;
	private string lastFile;
}

// Class instance exported from assembly into derived classes
class Globals {
	public static ResourceManager res;
	public static ImageList img;
	public static Settings sett;
	public static bool isBreak;
	public static Icon icon;
	public static bool isSaved = true;
	public static string InitialProject = "";

	protected Globals() {
	}

	/// <summary>
	/// Formats with the current culture's group separator and no decimals, so 1234567 becomes
	/// 1,234,567 under comma grouping. The format info is built on first use and cached.
	/// </summary>
	public static string IntToString(long num) {
		if (nfi == null) {
			nfi = new NumberFormatInfo();
			nfi.NumberGroupSeparator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			nfi.NumberDecimalDigits = 0;
		}
		return num.ToString("n", nfi);
	}

	public static bool IsConfigExist() {
		return File.Exists(sCfgFile);
	}

	/// <summary>
	/// Access and I/O errors are only logged, so a failed save is not shown to the user.
	/// </summary>
	public static void SaveConfig() {
		StreamWriter stream;
		try {
			if (xmlgen == null) 
				xmlgen = new XmlSerializer(typeof(Settings));

			stream = new StreamWriter(sCfgFile);
			try {
				xmlgen.Serialize(stream, sett);                     
			} finally {
				stream.Close();
			}
		} catch (UnauthorizedAccessException ex) {
			log.Write(ex.Message);
		} catch (IOException ex) {
			log.Write(ex.Message);
		} 
	}

	/// <summary>
	/// The log is created first because both paths and the resource name use the product name read
	/// through log.asmb. The resource base name is the product name twice, joined by a dot.
	/// Defaults are set before loading, so any load error is logged and the defaults stay.
	/// </summary>
	public static void Initialize() {
		log = new CLog();
		string sAppPath;
		sAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
		sCfgFile = Path.Combine(sAppPath, log.asmb.ProductName + ".cfg");
		sLogFile = Path.Combine(sAppPath, log.asmb.ProductName + ".log");
		log.Begin(sLogFile, log.asmb.ProductName + " [ " + log.asmb.Version + ", build: " + log.build + " ]");
		sett = new Settings();
		string rName = log.asmb.ProductName + "." + log.asmb.ProductName;
		res = new ResourceManager(rName, Assembly.GetExecutingAssembly());

		if (IsConfigExist()) {
			xmlgen = new XmlSerializer(typeof(Settings));
			try {
				StreamReader stream = new StreamReader(sCfgFile);
				try {
					sett = (Settings)xmlgen.Deserialize(stream);
				} finally {
					stream.Close();
				}
			} catch (Exception ex) {
				log.Write(ex.Message);
			}
		}
	}

	private static string sCfgFile;
	private static string sLogFile;
	public static CLog log;
	private static XmlSerializer xmlgen;
	private static NumberFormatInfo nfi;
}



// Class used for comparison of array elements
class CompareDirItems : IComparer {
	/// <summary>
	/// Orders by size ascending and returns 0 for equal sizes, so sorting puts files of the same
	/// size next to each other.
	/// </summary>
	int IComparer.Compare(Object x, Object y) {
		DirectoryItem dr1 = (DirectoryItem)x;
		DirectoryItem dr2 = (DirectoryItem)y;
		if (dr1.size > dr2.size)
			return 1;
		if (dr1.size < dr2.size)
			return -1;
		return 0;
	}
}


// Class which describe duplicated file in list
class DirectoryItem {
	public string FileName = "";
	public string Folder = "";
	public long size;
	public string Ext = "";
	public bool found;
	public DateTime fadate;
	public uint crc32;

	public string FileWithPath() {
		return Path.Combine(Folder, FileName);
	}
}

// Class of objects which keeping the matching pair
class FoundPair {
	public int FirstIdx;
	public int SecondIdx;
	public FoundPair(int first, int second) {
		FirstIdx = first;
		SecondIdx = second;
	}
}
