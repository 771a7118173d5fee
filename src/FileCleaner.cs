/*
 * Windows Forms building blocks for the main window: a folder list that accepts typed or dropped
 * paths, a small HTML report writer, and the about, settings, license-entry and reminder dialogs.
 * Most of these pieces read their captions from the shared resource manager in Globals and their
 * icons from Globals.img, so Globals.Initialize must have run before they are built. The folder
 * list and the settings dialog also write back into shared state. The list clears Globals.isSaved
 * when its rows change, and the settings dialog copies its check boxes into Globals.sett only on
 * save. The HTML writer keeps one open stream from Begin to End.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Reflection;
using System.Drawing;
using System.Diagnostics;
using Microsoft.VisualBasic.ApplicationServices;
using System.Security.Cryptography;


// UI elements as panels, buttons, dropdown menuitems, etc.
class FoldersList : ListView {
	/// <summary>
	/// Builds a single-column details view whose width comes from the saved settings;
	/// SetColumnsWidth and ColumnWidth both address Columns[0], so they rely on this one column
	/// being present.
	/// </summary>
	public FoldersList() {
		ColumnHeader header1 = new ColumnHeader();

		header1.Text = Globals.res.GetString("folder_name");
		header1.Width = Globals.sett.listWidth;

		View = View.Details;
		Dock = DockStyle.Fill;
		Columns.Add(header1);
		GridLines = true;
		HeaderStyle = ColumnHeaderStyle.Nonclickable;
		FullRowSelect = true;

		// Handle drag and drop items into list
		this.AllowDrop = true;
		this.DragEnter += new DragEventHandler(lfDragEnter);   
		this.DragDrop += new DragEventHandler(lfDragDrop);
		this.KeyUp += new KeyEventHandler(ListKeyUp);
	}

	/// <summary>
	/// Null or empty paths are rejected silently, and exact duplicates are rejected with a message
	/// box. The comparison is ordinal text equality, so "C:\A" and "c:\a" count as different rows.
	/// Returns true only when a row was added, using image 0 of the list's image list.
	/// </summary>
	public bool AddPath(string path) {
		if (path == null || path == "") 
            return false;

		foreach(ListViewItem itmp in this.Items) {
			if (itmp.Text == path) {
				MessageBox.Show(Globals.res.GetString("in_list"), Globals.res.GetString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
		}

		ListViewItem li = Items.Add(path);
		li.ImageIndex = 0;

		return true;
	}

	private void lfDragEnter(object sender, DragEventArgs args) {
		// Only the file manager's file-drop format, which carries every dropped path in full, is
		// accepted. Other drops get no effect, so DragDrop is not raised for them.
		if (args.Data.GetDataPresent(DataFormats.FileDrop)) {
			args.Effect = DragDropEffects.Copy;
		}
	}
	
	private void lfDragDrop(object sender, DragEventArgs args) {
		// FileDrop data is a string array of full paths; files and folders both arrive here, and
		// AddPath does not tell them apart.
		string[] path_list = (string[])args.Data.GetData(DataFormats.FileDrop);
		foreach (string p in path_list) {
			AddPath(p);
		}
		// AddPath itself never touches isSaved, so the drop handler marks the project unsaved
		// whenever anything was dropped, even if every path was rejected as a duplicate.
		if (path_list.Length > 0)
			Globals.isSaved = false;
	}

	/// <summary>
	/// Shows a notice and returns false when nothing is selected; otherwise removes every selected
	/// row and marks the project unsaved.
	/// </summary>
	public bool DeleteItems() {
		int del_cnt = this.SelectedIndices.Count;
		if (del_cnt == 0) {
			MessageBox.Show(Globals.res.GetString("no_to_del"),Globals.res.GetString("warning"), 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		// Removes from the highest selected index down so that each removal cannot shift indices
		// still waiting; with rows 2 and 5 selected, row 5 goes first, then row 2.
		for(int i = del_cnt-1; i >= 0; i--) {
			Items.RemoveAt(SelectedIndices[i]);
		}
		Globals.isSaved = false;
		return true;
	}

	/// <summary>
	/// The Delete key behaves like the delete command, including the notice when nothing is
	/// selected.
	/// </summary>
	private void ListKeyUp(object sender, KeyEventArgs args) {
		if (args.KeyCode == Keys.Delete)
			DeleteItems();
	}

	public void SetColumnsWidth(int width) {
		Columns[0].Width = width;
	}

	public int ColumnWidth() {
		return Columns[0].Width;
	}
}


/// <summary>
/// Writes an HTML file piece by piece. Begin opens the file, Head and the table and bold helpers
/// append markup in call order, End closes the tags and the stream, and View opens the result. Text
/// and attributes are written exactly as given, with no escaping.
/// </summary>
class CHtml {
	/// <summary>
	/// Path passed to the last successful Begin; View falls back to it.
	/// </summary>
	private string lastFile;
	private StreamWriter fd;
	/// <summary>
	/// Set by TableRowBegin and read by the cell methods to choose td for data rows and th for
	/// header rows, so cells must be written after their row is begun.
	/// </summary>
	private bool lastRowIsTD;

	public CHtml() {
	}

	/// <summary>
	/// Overwrites any existing file. On IOException it returns false and leaves fd and lastFile
	/// unchanged, so later writes go nowhere if no stream was opened before.
	/// </summary>
	public bool Begin(string file) {
		try	{
			fd = new StreamWriter(file, false);
		} catch (IOException) {
			return false;
		}
		lastFile = file;
		return true;
	}

	/// <summary>
	/// Emits the head block and then the body tag only when body is true; End must get the same
	/// flag so the closing tag matches. With backpic "bg.jpg" the body tag becomes &lt;BODY
	/// background="bg.jpg"&gt;.
	/// </summary>
	public void Head(string title, string backpic, bool body) {
		string h1 = "<HTML>\r\n<HEAD>\r\n<TITLE>";
		string h2 = "</TITLE>\r\n";
		string h3;
		string bg = "";
		WriteItem(h1);
		WriteItem(title);
		WriteItem(h2);
		if (backpic != null && backpic.Length > 0) {
			bg = string.Format("background=\"{0}\"",backpic);
		}
		WriteItem("</HEAD>");
		if (body) {
			h3 = string.Format("<BODY {0}>\r\n",bg);
			WriteItem(h3);
		}
	}

	public void BoldOn() {
		WriteItem("<b>");
	}
	public void BoldOff() {
		WriteItem("</b>");
	}

	/// <summary>
	/// The inner finally closes the stream even if writing the closing tags throws, and the outer
	/// catch swallows an IOException from either step.
	/// </summary>
	public void End(bool body) {
		try {
			try {
				if (body)
					WriteItem("</BODY>\r\n");
				WriteItem("</HTML>\r\n");
			} finally {
				if (fd != null)
					fd.Close();
			}
		} catch (IOException) {
		}
	}

	public void Write(string item) {
		WriteItem(item);
	}

	public void FileLink(string file) {
		string link = string.Format("<a href=\"file://{0}\">{0}</a>",file);
		WriteItem(link);
	}

	public void TableBegin() {
		TableBegin(1,"");
	}
	
	/// <summary>
	/// A negative border leaves out the border attribute; the parameterless overload passes 1,
	/// giving &lt;table border=1&gt;. Extra attributes in add follow after one space.
	/// </summary>
	public void TableBegin(int border, string add) {
		string tb;
		string pars = "";
		if (border >= 0)
			pars = string.Format(" border={0}",border);
		if (add != null && add.Length > 0) 
			pars += " " + add;
		tb = string.Format("<table{0}>\n",pars);
		WriteItem(tb);
	}

	public void TableEnd() {
		WriteItem("</table>\n");
	}

	public void TableRowEnd() {
		WriteItem("</tr>\n");
	}

	public void TableRowBegin(bool hdr) {
		TableRowBegin(hdr,"");
	}

	/// <summary>
	/// hdr true makes the following cells th, false makes them td.
	/// </summary>
	public void TableRowBegin(bool hdr, string attr) {
		string tb;
		string pars = "";
		lastRowIsTD = !hdr;
		if (attr != null && attr.Length > 0)
			pars = " " + attr;
		tb = string.Format("<tr{0}>\n",pars);
		WriteItem(tb);
	}

	public void TableElemBegin(string attr) {
		char kind = lastRowIsTD ? 'd' : 'h';
		string ele;
		string pars = "";
		if (attr != null && attr.Length > 0)
			pars = " " + attr;
		ele = string.Format("<t{0}{1}>",kind,pars);
		WriteItem(ele);
	}

	public void TableElemEnd() {
		char kind = lastRowIsTD ? 'd' : 'h';
		string ele;
		ele = string.Format("</t{0}>",kind);
		WriteItem(ele);
	}

	public void View() {
		View(lastFile);
	}

	/// <summary>
	/// Falls back to the last file begun when name is null or missing, and does nothing if that
	/// file is missing too; otherwise the shell opens it with the program registered for its type.
	/// </summary>
	public void View(string name) {
		if (name == null || !File.Exists(name))
			name = lastFile;

		// Validate final name of file
		if (!File.Exists(name)) {
			return;
		}

		Process.Start(name);
	}

	/// <summary>
	/// Every write passes through here; before a successful Begin nothing is written.
	/// </summary>
	private void WriteItem(string item) {
		if (fd != null)
			fd.Write(item);
	}
}


class AboutBox : Form {
	public AboutBox() {
		StartPosition = FormStartPosition.CenterParent;
		Text = Globals.res.GetString("about");
		MinimizeBox = MaximizeBox = false;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		this.Width = 360;
		this.Height = 180;

		PictureBox pic = new PictureBox();
		// Requires Globals.icon to be set before the box is built.
		pic.Image = Globals.icon.ToBitmap();
		pic.Top = 15; pic.Left = 15; pic.Width = pic.Height = 32;
		Controls.Add(pic);

		Label lAbout = new Label();
		lAbout.Left = 75;
		lAbout.Top = 15;
		lAbout.AutoSize = true;
		string lbl;
		lbl = Globals.log.asmb.AssemblyName + ", version " + Globals.log.asmb.Version + "\n" + Globals.log.asmb.Copyright;
		lbl += "\nBuild date and time: " + Globals.log.build;
		lbl += "\n\nLicensed to:\n";
		lbl += "Demo user\nTrial license";
		lAbout.Text = lbl;
		Controls.Add(lAbout);

		AdvButton AboutClose = new AdvButton(7);
		AboutClose.ImageList = Globals.img;
		AboutClose.Text = Globals.res.GetString("close");
		AboutClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		// Placed from the client area's bottom-right corner with a 5-pixel margin; the anchor
		// keeps it there if the form is resized.
		AboutClose.Left = this.ClientRectangle.Width - AboutClose.Width - 5;
		AboutClose.Top = this.ClientRectangle.Height - AboutClose.Height - 5;
		AboutClose.Click += new EventHandler(ClickClose);
		Controls.Add(AboutClose);
	}

	private void ClickClose(Object sender, EventArgs args) {
		Close();
	}
}


// Used for results
class AdvButton : Button {
	/// <summary>
	/// idx selects a picture in whichever ImageList the caller assigns afterwards; -1 means no
	/// image, as used by the order button.
	/// </summary>
	public AdvButton(int idx) {
		this.Padding = new Padding(3,3,3,3);
		this.TextImageRelation = TextImageRelation.ImageBeforeText;
		this.AutoSize = true;
		ImageIndex = idx;
	}
}


/// <summary>
/// The three check boxes start from the current Globals.sett values; Save copies them back, while
/// Close leaves the settings unchanged.
/// </summary>
class ViewSettings : Form {
	/// <summary>
	/// Gap in pixels between stacked controls.
	/// </summary>
	const int PAD_SIZE = 3;

	private CheckBox restLastFile;
	private CheckBox AskDel;
	private CheckBox SkipEmpty;

	public ViewSettings() {
		StartPosition = FormStartPosition.CenterParent;
		Text = Globals.res.GetString("settings");
		MinimizeBox = MaximizeBox = false;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		this.Width = 300;
		this.Height = 200;

		restLastFile = new CheckBox();
		restLastFile.Text = Globals.res.GetString("restore_last");
		restLastFile.AutoSize = true;
		restLastFile.Left = restLastFile.Top = 10;
		restLastFile.Checked = Globals.sett.LoadRecentProject;
		this.Controls.Add(restLastFile);

		AskDel = new CheckBox();
		AskDel.Text = Globals.res.GetString("sett_askdel");
		AskDel.AutoSize = true;
		AskDel.Left = 10;
		// Each check box is placed below the previous one's Bottom, so the layout follows the
		// heights that AutoSize gives each box.
		AskDel.Top = restLastFile.Bottom + PAD_SIZE;
		AskDel.Checked = Globals.sett.AskForDelete;
		this.Controls.Add(AskDel);

		SkipEmpty = new CheckBox();
		SkipEmpty.Text = Globals.res.GetString("sett_skipempty");
		SkipEmpty.AutoSize = true;
		SkipEmpty.Left = 10;
		SkipEmpty.Top = AskDel.Bottom + PAD_SIZE;
		SkipEmpty.Checked = Globals.sett.SkipEmpty;
		this.Controls.Add(SkipEmpty);

		Label lbllang = new Label();
		lbllang.Text = "Language : ";
		lbllang.AutoSize = true;
		lbllang.TextAlign = ContentAlignment.MiddleLeft;
		lbllang.Top = SkipEmpty.Bottom + PAD_SIZE + PAD_SIZE;
		lbllang.Left = SkipEmpty.Left;
		this.Controls.Add(lbllang);

		ComboBox lang = new ComboBox();
		lang.Left = lbllang.Right + PAD_SIZE + PAD_SIZE;
		lang.Top = lbllang.Top;
		lang.DropDownHeight = 40;
		lang.Items.Add("English");
		lang.SelectedIndex = 0;
		lang.DropDownStyle = ComboBoxStyle.DropDownList;
		this.Controls.Add(lang);

		Label lbllogm = new Label();
		lbllogm.Text = "Log mode : ";
		lbllogm.AutoSize = true;
		lbllogm.Top = lbllang.Bottom + 6;
		lbllogm.TextAlign = ContentAlignment.MiddleLeft;
		lbllogm.Left = restLastFile.Left;
		this.Controls.Add(lbllogm);

		ComboBox logmode = new ComboBox();
		logmode.Left = lbllogm.Right + 6;
		logmode.Top = lbllogm.Top;
		logmode.DropDownHeight = 40;
		logmode.Items.Add("Default");
		logmode.SelectedIndex = 0;
		logmode.DropDownStyle = ComboBoxStyle.DropDownList;
		this.Controls.Add(logmode);

		AdvButton closeBtn = new AdvButton(7);
		closeBtn.ImageList = Globals.img;
		closeBtn.Text = Globals.res.GetString("close");
		closeBtn.Anchor = AnchorStyles.Bottom;
		closeBtn.Left = this.ClientRectangle.Width - closeBtn.Width - PAD_SIZE;
		closeBtn.Top = this.ClientRectangle.Height - closeBtn.Height - PAD_SIZE;
		closeBtn.Click += new EventHandler(ClickClose);
		this.Controls.Add(closeBtn);

		AdvButton saveBtn = new AdvButton(10);
		saveBtn.ImageList = Globals.img;
		saveBtn.Text = Globals.res.GetString("save");
		saveBtn.Left = closeBtn.Left - saveBtn.Width - PAD_SIZE;
		saveBtn.Top = closeBtn.Top;
		saveBtn.Click += new EventHandler(ClickSave);
		this.Controls.Add(saveBtn);
	}

	/// <summary>
	/// Changes only the in-memory settings; they reach disk when Main calls Globals.SaveConfig
	/// after the main form closes.
	/// </summary>
	private void ClickSave(Object sender, EventArgs args) {
		Globals.sett.LoadRecentProject = restLastFile.Checked;
		Globals.sett.AskForDelete = AskDel.Checked;
		Globals.sett.SkipEmpty = SkipEmpty.Checked;
		Close();
	}
	private void ClickClose(Object sender, EventArgs args) {
		Close();
	}
}


/// <summary>
/// Modal prompt prefilled with the given values; after OK the public o-fields hold the edited text,
/// and after Cancel they keep their default null.
/// </summary>
class AskKeys : Form {
	public string oUser;
	public string oCompany;
	public string oKey;
	private TextBox user, company, key;

	public AskKeys(string sUser, string sCompany, string sKey) {
		Text = "Please enter License Information";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MinimizeBox = MaximizeBox = false;
		Height = 175;
		Width = 320;
		StartPosition = FormStartPosition.CenterScreen;


		TableLayoutPanel panel = new TableLayoutPanel();
		// The inner assignment sets Left to 30, and the width becomes the form width minus 30 on
		// each side.
		panel.Width = this.Width - 2*(panel.Left = 30);
		panel.Top = 10;
		this.Controls.Add(panel);

		Label luser = new Label();
		luser.Text = "&User :";
		luser.AutoSize = true;
		luser.Anchor = AnchorStyles.Right;
		luser.TabIndex = 1;

		user = new TextBox();
		user.Dock = DockStyle.Fill;
		user.Text = sUser;
		user.TabIndex = 2;

		company = new TextBox();
		company.Dock = DockStyle.Fill;
		company.Text = sCompany;
		company.TabIndex = 4;

		Label lcompany = new Label();
		lcompany.Text = "&Company :";
		lcompany.AutoSize = true;
		lcompany.Anchor = AnchorStyles.Right;
		lcompany.TabIndex = 3;

		key = new TextBox();
		key.Dock = DockStyle.Fill;
		key.Text = sKey;
		key.TabIndex = 6;

		Label lkey = new Label();
		lkey.Text = "&License Key :";
		lkey.AutoSize = true;
		lkey.Anchor = AnchorStyles.Right;
		lkey.TabIndex = 5;

		// Cells are given as column, row: labels in column 0 and boxes in column 1, one row per
		// field. The TabIndex values alternate label and box so that tabbing and the & mnemonics
		// follow that order.
		panel.Controls.Add(user, 1, 0);
		panel.Controls.Add(luser, 0, 0);
		panel.Controls.Add(company, 1, 1);
		panel.Controls.Add(lcompany, 0, 1);
		panel.Controls.Add(key, 1, 2);
		panel.Controls.Add(lkey, 0, 2);
		panel.Height = 85;

		Button ok = new Button();
		ok.Top = panel.Top + panel.Height + 10;
		ok.Text = "Ok"; ok.AutoSize = true;
		// OK sits just left of the form's horizontal middle and Cancel 5 pixels to its right.
		ok.Left = this.Width / 2 - ok.Width;
		ok.Click += new EventHandler(this.OnOk);
		this.Controls.Add(ok);

		Button cancel = new Button();
		cancel.Top = ok.Top;
		cancel.Text = "Cancel"; cancel.AutoSize = true;
		cancel.Left = ok.Left + ok.Width + 5;
		cancel.Click += new EventHandler(this.OnClose);
		this.Controls.Add(cancel);
	}

	private void OnOk(Object source, EventArgs args) {
		oUser = user.Text;
		oCompany = company.Text;
		oKey = key.Text;
		this.Close();
		this.DialogResult = DialogResult.OK;
	}
	private void OnClose(Object source, EventArgs args) {
		this.Close();
		this.DialogResult = DialogResult.Cancel;
	}
}


class NagScreen : Form {
	/// <summary>
	/// Reminder dialog titled with name; the order button opens, through the shell, the address
	/// stored under a resource key.
	/// </summary>
	public NagScreen(string name) {
		StartPosition = FormStartPosition.CenterParent;
		Text = name;
		MinimizeBox = MaximizeBox = false;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		Width = 500;
		Height = 140;

		Label l1 = new Label();
		l1.Left = l1.Top = 15;
		l1.Text = Globals.res.GetString("thanks");
		l1.AutoSize = true;
		Controls.Add(l1);

		Label l2 = new Label();
		l2.Left = 15;
		l2.Top = l1.Left + l1.Height + 3;
		l2.Text = Globals.res.GetString("thanks2");
		l2.AutoSize = true;
		Controls.Add(l2);

		AdvButton AboutOrder = new AdvButton(-1);
		AboutOrder.ImageList = Globals.img;
		AboutOrder.Text = Globals.res.GetString("ordernow");
		AboutOrder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		AboutOrder.Left = 5;
		AboutOrder.Click += new EventHandler(ClickOrder);

		AdvButton AboutClose = new AdvButton(7);
		AboutClose.ImageList = Globals.img;
		AboutClose.Text = Globals.res.GetString("close");
		AboutClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		AboutClose.Left = this.ClientRectangle.Width - AboutClose.Width - 5;
		// The chained assignment gives both buttons the same Top, 5 pixels above the client area's
		// bottom.
		AboutOrder.Top = AboutClose.Top = this.ClientRectangle.Height - AboutClose.Height - 5;
		AboutClose.Click += new EventHandler(ClickClose);

		Controls.Add(AboutOrder);
		Controls.Add(AboutClose);
	}

	private void ClickClose(Object sender, EventArgs args) {
		Close();
	}
	private void ClickOrder(Object sender, EventArgs args) {
		Process.Start(Globals.res.GetString("www_URL"));
	}
}
