/*
 * Builds the main window of a duplicate-file finder: three tab pages (folders to scan, search
 * masks and compare mode, found pairs), plus a toolbar, a menu, a status strip and a bottom bar
 * with Back/Next paging. SaveProjectFromForm copies the form controls into a DupeLessProject, and
 * LoadProjectToForm copies them back. That object is serialized to XML to save and open project
 * files, and it is handed to FindDupeLess.Search to run a scan. Found pairs are read from
 * dless.found and dless.list, shown in the results list, exported as HTML or delimited text, and
 * selected files can be deleted from disk. Globals carries the shared isSaved and isBreak flags
 * and the persisted settings in Globals.sett.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection; // gets the assembly location (to find the help file)
using System.Xml.Serialization; // to save a project




class MainForm : Form
{
	
	/// <summary>
	/// Gap in pixels between neighbouring buttons and around the command panels.
	/// </summary>
	const int PAD_SIZE = 3;       // spaces
	/// <summary>
	/// Height of the button rows on the tab pages.
	/// </summary>
	const int DEF_HEIGHT = 30;    // bars height
	const int CSIDL_NETWORK = 0x12; // "My Network Places"
      
	/// <summary>
	/// One serializer for DupeLessProject, reused by LoadProject and ClickSaveProject.
	/// </summary>
	private XmlSerializer xmls;
	/// <summary>
	/// Empty means untitled: ClickSaveProject then falls through to Save As, and Title shows
	/// "untitled".
	/// </summary>
	private string sCurFile = "";
	private ResourceManager res;	
	private FindDupeLess dless;
	/// <summary>
	/// Index of the shown tab page. ClickNext and ClickBack keep it in 0..2, and
	/// TabSelectionChanged copies it from the tab control.
	/// </summary>
	private int CurPage;
        
	
	// main panel
	private FoldersList   lc;
	/// <summary>
	/// Results list; each row's Tag holds its FoundPair, whose indices point into dless.list of the
	/// scan that filled the list.
	/// </summary>
	private ListView      lcres;
	private TabControl    tc;
	private AdvButton     bNext, bPrev, bExit, bHtml, bBreak;
	private CheckBox wsub;
	private TextBox inc,exc;

	// images
	private Bitmap imgOpen, imgNewDoc, imgSave, imgHelp, imgFolder, imgSend,
            imgStop, imgSett, imgRun, imgExcel, imgText, imgHtml,
            imgOptions, imgFind, imgNet, imgRemove, imgAddFolder, imgNext, imgPrev, imgDel, imgBreak;

	/// <summary>
	/// resultMsg stays empty until a scan finishes without a break, and NoResults checks it before
	/// any report is written.
	/// </summary>
	private string sFilter, sExt, resultMsg = "";

	// buttons
	
	private AdvButton bDelete, bAdd, bRun, dropL, dropR, repXLS, repCSV, addnet;

	// Image list
	private ImageList gImageList;

	// Project in program
	private DupeLessProject proj;

        // Recent projects
        private ToolStripMenuItem itemRecent;

        // Status
        private ToolStripStatusLabel statusT;

        // Progress bar
        private ToolStripProgressBar statusP;
	
	// ToolTip
	private ToolTip tt;

	// Menu
	private MenuStrip ms;

	// Tool bar
	private ToolStrip tbar;

	/// <summary>
	/// Full path of the help file, built at the end of the constructor.
	/// </summary>
	private string HelpNamespace;

    // search option
    private RadioButton ncrc, nmeq, scrc;

    // preview info
    private Label finfo1, finfo2;

    public MainForm()
	{
		xmls = new XmlSerializer(typeof(DupeLessProject));
		// The icon comes from an embedded resource and is also stored in Globals.icon.
		Icon = Globals.icon = new Icon( this.GetType(), "FileDupeLess.res.main.ico");
		res		= Globals.res;
		sFilter		= res.GetString("filter");
		sExt		= res.GetString("ext");

		dless	= new FindDupeLess();
		proj	= new DupeLessProject();

		tt	= new ToolTip();
		tt.IsBalloon = true;
		tt.ToolTipTitle = "FileDupeLess:";


		// Images must run before the tab control and buttons are built, because they take
		// gImageList, which Images creates.
		Images();


		Closing += new CancelEventHandler(ClosingForm);
		StartPosition = FormStartPosition.CenterScreen;
		// The saved size becomes both the starting size and the minimum size. Tab2 later sizes its
		// text boxes from this Width, so it has to be set first.
		MinimumSize = Size = new Size( Globals.sett.mwWidth, Globals.sett.mwHeight);

		// main body of app
		Panel mb = new Panel();
		// This fill panel is added to the form first. WinForms docks controls in reverse order of
		// adding, so the later bottom bar, status strip, toolbar and menu claim their edges first
		// and this panel gets what is left.
		mb.Dock = DockStyle.Fill;
		mb.Padding = new Padding( 6, 7, 5, 0);

		// init the skill page controller
		tc = new TabControl();
                tc.Padding = new Point(25, 6);
                tc.Dock = DockStyle.Fill;
		tc.ImageList = gImageList;

		// init tab pages
		Tab1(); Tab2(); Tab3();

		// events
		tc.Selected += new TabControlEventHandler(TabSelectionChanged);
		// Starts on the folders page; ShowButtons at the end of the constructor applies it.
		CurPage = 0;


		// finally add tab controller into body panel
		mb.Controls.Add( tc); Controls.Add( mb);

		// ***************************************************************************
		// Bottom toolbar
		// ***************************************************************************

		Panel bottom = new Panel();
		bottom.Dock = DockStyle.Bottom;
		bottom.Height = 36;
		Controls.Add( bottom);

		bExit = new AdvButton(7);
		bExit.ImageList = gImageList;
		bExit.Text = res.GetString("exit");
		bExit.Left = 6;
		bExit.Anchor = AnchorStyles.Left;
		bExit.Click += new EventHandler(ClickExit);
		bottom.Controls.Add( bExit);

		bBreak = new AdvButton(13);
		bBreak.ImageList = gImageList;
		bBreak.Text = res.GetString("break");
		bBreak.Left = bExit.Left + bExit.Width + PAD_SIZE;
		bBreak.Anchor = AnchorStyles.Left;
		bBreak.Click += new EventHandler(ClickBreak);
		// Break stays hidden except while ClickRun is working.
		bBreak.Visible = false;
		bottom.Controls.Add( bBreak);

		bPrev = new AdvButton(6);
		bPrev.ImageList = gImageList;
		bPrev.Text = res.GetString("back");
		bPrev.Click += new EventHandler(ClickBack);
		bPrev.Anchor = AnchorStyles.Right;

		bNext = new AdvButton(5);
                bNext.ImageList = gImageList;
                bNext.TextImageRelation = TextImageRelation.TextBeforeImage;
		bNext.Click += new EventHandler(ClickNext);
		bNext.Anchor = AnchorStyles.Right;
		bNext.Text = res.GetString("next");

		// Right-anchored buttons are placed from the panel's width at creation, working leftward:
		// Next at the edge, then Back, then Report, each PAD_SIZE apart. The anchor then keeps
		// these gaps as the form resizes.
		bNext.Left = bottom.Width - 7 - bNext.Width;
		bPrev.Left = bNext.Left - bPrev.Width - PAD_SIZE;

		bHtml = new AdvButton(11);
		bHtml.ImageList = gImageList;
		bHtml.Text = res.GetString("report"); 
		bHtml.Anchor = AnchorStyles.Right;
		bHtml.Left = bPrev.Left - bHtml.Width - PAD_SIZE;
		bHtml.Click += new EventHandler(ClickReport);
	
		// All bottom-bar buttons share a top of 3 pixels inside the 36-pixel panel.
		bExit.Top = bNext.Top = bPrev.Top = bHtml.Top = bBreak.Top = 3;

		bottom.Controls.Add( bHtml);
		bottom.Controls.Add( bPrev);
		bottom.Controls.Add( bNext);

		// Tool bar
                tbar = new ToolStrip();

                ToolStripButton t1 = new ToolStripButton(null, imgNewDoc, new EventHandler(ClickNewProject));
                t1.ToolTipText = res.GetString("newMI_tip");
                tbar.Items.Add( t1);

                ToolStripButton t2 = new ToolStripButton(null, imgOpen, new EventHandler(ClickOpenProject));
                t2.ToolTipText = res.GetString("openMI_tip");
                tbar.Items.Add( t2);

                ToolStripButton t3 = new ToolStripButton(null, imgSave, new EventHandler(ClickSaveProject));
                t3.ToolTipText = res.GetString("saveMI_tip");
                tbar.Items.Add( t3);

                ToolStripButton t4 = new ToolStripButton(null, imgRun, new EventHandler(ClickRun));
                t4.ImageTransparentColor = Color.Magenta;
                t4.ToolTipText = res.GetString("run_TT");
                tbar.Items.Add( t4);

                ToolStripSeparator tsep1 = new ToolStripSeparator();
                tbar.Items.Add( tsep1);

                ToolStripButton t5 = new ToolStripButton(null, imgSett, new EventHandler(ClickSettings));
                t5.ToolTipText = res.GetString("settMI_tip");
                tbar.Items.Add( t5);

                ToolStripButton t6 = new ToolStripButton(null, imgHelp, new EventHandler(ClickHelp));
                t6.ToolTipText = res.GetString("helpMI_tip");
                tbar.Items.Add( t6);

                ToolStripSeparator tsep2 = new ToolStripSeparator();
                tbar.Items.Add( tsep2);

                Controls.Add(tbar);

                // Status strip
                StatusStrip status = new StatusStrip();

                statusT = new ToolStripStatusLabel();
                statusT.TextAlign = ContentAlignment.MiddleLeft;
                statusT.AutoSize = false;
                statusT.Width = 400;

                statusP = new ToolStripProgressBar();
                statusP.Style = ProgressBarStyle.Marquee;
                statusP.Visible = false;
                statusP.AutoSize = false;
                statusP.Dock = DockStyle.Fill;

                status.Items.Add( statusT);
                status.Items.Add( statusP);

                Controls.Add( status);

		// Menu
		ms = new MenuStrip();
                

                // File's submenu //////////////////////////////////////////////////////////////////////
                ToolStripMenuItem filesub = new ToolStripMenuItem( res.GetString("fileMI"));
		
		ToolStripMenuItem m1 = new ToolStripMenuItem(res.GetString("newMI"), imgNewDoc, new EventHandler(ClickNewProject));
                m1.ImageTransparentColor = Color.Magenta;
                filesub.DropDownItems.Add( m1);
		// The Ctrl+O, Ctrl+S, Alt+F7, F1 and Ctrl+A shortcuts live on menu items; the toolbar
		// buttons share the same handlers but have no keys.
		ToolStripMenuItem m2 = new ToolStripMenuItem(res.GetString("openMI"), imgOpen, new EventHandler(ClickOpenProject), Keys.O | Keys.Control);
                m2.ImageTransparentColor = Color.Magenta;
                filesub.DropDownItems.Add( m2);
		ToolStripMenuItem m3 = new ToolStripMenuItem(res.GetString("saveMI"), imgSave, new EventHandler(ClickSaveProject), Keys.S | Keys.Control);
                m3.ImageTransparentColor = Color.Magenta;
                filesub.DropDownItems.Add( m3);
                ToolStripMenuItem m15 = new ToolStripMenuItem(res.GetString("saveasMI"), null, new EventHandler(ClickSaveProjectAs));
		filesub.DropDownItems.Add( m15);

                ToolStripSeparator tsm2 = new ToolStripSeparator();
                filesub.DropDownItems.Add(tsm2);

                // Insert recent projects
                itemRecent = new ToolStripMenuItem(res.GetString("recentMI"));
                // Starts empty; LoadConfig fills it from the saved recent list.
                filesub.DropDownItems.Add( itemRecent);

                ToolStripSeparator tsm3 = new ToolStripSeparator();
                filesub.DropDownItems.Add(tsm3);

                ToolStripMenuItem m5 = new ToolStripMenuItem(res.GetString("exit"), imgStop, new EventHandler(ClickExit));
                m5.ImageTransparentColor = Color.Magenta;
                filesub.DropDownItems.Add( m5);

                // Tools's submenu ///////////////////////////////////////////////////////////////////
                ToolStripMenuItem toolsub = new ToolStripMenuItem( res.GetString("toolsMI"));

                ToolStripMenuItem m6 = new ToolStripMenuItem(res.GetString("runMI"), imgRun, new EventHandler(ClickRun));
                m6.ImageTransparentColor = Color.Magenta;
                toolsub.DropDownItems.Add( m6);
                ToolStripMenuItem m7 = new ToolStripMenuItem(res.GetString("settMI"), imgSett, new EventHandler(ClickSettings), Keys.F7 | Keys.Alt);
                m7.ImageTransparentColor = Color.Magenta;
                toolsub.DropDownItems.Add( m7);
                ToolStripSeparator tsm5 = new ToolStripSeparator();
                toolsub.DropDownItems.Add( tsm5);
                ToolStripMenuItem m8 = new ToolStripMenuItem(res.GetString("logMI"), null, new EventHandler(ClickLog));
                toolsub.DropDownItems.Add( m8);
                ToolStripMenuItem m9 = new ToolStripMenuItem(res.GetString("delLogMI"), imgDel, new EventHandler(ClickDelLog));
                m9.ImageTransparentColor = Color.Magenta;
                toolsub.DropDownItems.Add( m9);

                // Help's submenu ////////////////////////////////////////////////////////////////////
                ToolStripMenuItem helpsub = new ToolStripMenuItem( res.GetString("helpMI"));

                ToolStripMenuItem m10 = new ToolStripMenuItem(res.GetString("helpMI"), imgHelp, new EventHandler(ClickHelp), Keys.F1);
                m10.ImageTransparentColor = Color.Magenta;
                helpsub.DropDownItems.Add( m10);
                ToolStripMenuItem m11 = new ToolStripMenuItem( res.GetString("websiteMI"), null, new EventHandler(ClickWeb));
                helpsub.DropDownItems.Add( m11);
                ToolStripMenuItem m12 = new ToolStripMenuItem(res.GetString("mailMI"), imgSend, new EventHandler(ClickEmail));
                m12.ImageTransparentColor = Color.Magenta;
                helpsub.DropDownItems.Add( m12);
                ToolStripMenuItem m13 = new ToolStripMenuItem( res.GetString("aboutMI"), null, new EventHandler(ClickAbout), Keys.A | Keys.Control);
                helpsub.DropDownItems.Add( m13);

                // Finally, add submenus to main menu //
		ms.Items.Add( filesub);
		ms.Items.Add( toolsub);
		ms.Items.Add( helpsub);

		Controls.Add( ms);

		// tooltips
		tt.SetToolTip( bExit, res.GetString("exit_TT"));
		// The tooltips are set after Tab1 to Tab3 because bDelete, bAdd, bRun, wsub, dropL, dropR,
		// repXLS, repCSV and addnet are created there.
		tt.SetToolTip( bNext, res.GetString("next_TT"));
		tt.SetToolTip( bPrev, res.GetString("prev_TT"));
		tt.SetToolTip( bDelete, res.GetString("del_TT"));
		tt.SetToolTip( bAdd, res.GetString("add_TT"));
		tt.SetToolTip( bRun, res.GetString("run_TT"));
		tt.SetToolTip( wsub, res.GetString("with_TT"));
		tt.SetToolTip( bHtml, res.GetString("html_TT"));
		tt.SetToolTip( dropL, res.GetString("dropL_TT"));
		tt.SetToolTip( dropR, res.GetString("dropR_TT"));
                tt.SetToolTip( bBreak, res.GetString("stop_TT"));
                tt.SetToolTip( repCSV, res.GetString("repcsv_TT"));
                tt.SetToolTip( repXLS, res.GetString("repxls_TT"));
                tt.SetToolTip( addnet, res.GetString("addnet_TT"));


		// ShowButtons selects page CurPage and sets which paging buttons show. LoadConfig must
		// come after the tab builders, which create the controls it fills, and after the menu,
		// which creates itemRecent.
		ShowButtons();
		LoadConfig();

		// get path to help file
		string s = Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
		// The help file is looked up in the folder of the running module.
		HelpNamespace = Path.Combine( Path.GetDirectoryName(s), "FileDupeLess.chm");

		// Title also sets the status text, so it needs statusT and lc to exist already.
		Title();
	}

    /// <summary>
    /// The fallback text depends on the folder list: "ready" when it has folders, "empty_list"
    /// otherwise.
    /// </summary>
    private void StatusText(string msg)
    {
        if (msg == null || msg.Length == 0)
            statusT.Text = lc.Items.Count > 0 ? res.GetString("ready")
                : res.GetString("empty_list");
        else
            statusT.Text = msg;
    }
	
	private void LoadConfig()
	{
		// Layout is restored only when a config exists or a project was given on the command line.
		// A command-line project takes priority over reopening the last one.
		if( Globals.IsConfigExist() || Globals.InitialProject.Length > 0)
		{
			// An explicit project path that doesn't exist gets an error box, whereas LoadProject
			// returns silently for a missing last project.
			if(Globals.InitialProject.Length > 0)
			{
				if(File.Exists(Globals.InitialProject))
			{
						LoadProject(Globals.InitialProject);
					}
					else
					{
						MessageBox.Show(res.GetString("bad_cmdline"),
							res.GetString("warning"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
			}
			else if(Globals.sett.LoadRecentProject)
			{
				LoadProject( Globals.sett.LastProject);
			}


			// The saved position applies only when both coordinates are non-negative.
			// StartPosition must become Manual, or the centred start set in the constructor would
			// override Left and Top.
			if(Globals.sett.mwLeft >= 0 && Globals.sett.mwTop >= 0)
			{
				Left = Globals.sett.mwLeft;
				Top = Globals.sett.mwTop;
				StartPosition = FormStartPosition.Manual;
			}
			
			if( Globals.sett.listWidth > 0)
				lc.SetColumnsWidth( Globals.sett.listWidth);


			if( Globals.sett.mwHeight >= 0 && Globals.sett.mwWidth >= 0)
			{
				Height = Globals.sett.mwHeight;
				Width = Globals.sett.mwWidth;
			}

			
		}
		
		int i = 0;
		// Counts the non-empty recent entries; each becomes a menu item whose text is the path,
		// which ClickRecentFile reads back.
		foreach( string s in Globals.sett.RecentProjects)
		{
			if(s != null && s.Length > 0)
			{
                itemRecent.DropDownItems.Add(s, null, new EventHandler(ClickRecentFile));
				i++;
			}
		}

		// With no recent entries a disabled placeholder is added, with no click handler.
		if( i == 0)
		{
			itemRecent.DropDownItems.Add(res.GetString("no_recent"));
			itemRecent.DropDownItems[0].Enabled = false;
		}
	}


	/// <summary>
	/// Returns false only when the user picks Cancel. Yes calls ClickSaveProject and loops: if Save
	/// As is dismissed or the write fails, isSaved stays false and the question comes again. No
	/// leaves the loop without saving.
	/// </summary>
	private bool CheckSaved()
	{
		while( !Globals.isSaved)
		{
			// Ask for saving
			DialogResult res = MessageBox.Show(
				this.res.GetString("not_saved"),
				this.res.GetString("warning"),				
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question);
			
			if( res == DialogResult.Cancel) return false;			// cancel operation
			if( res == DialogResult.No)		break;					// do exit without saving
			
			// : DialogResult.Yes - save
			ClickSaveProject(null, null);
		}
		return true;
	}

	

	private void LoadProject(string fname)
	{

		// Check for correct string
                if (fname.Length == 0 || !File.Exists(fname))
                        return;

                // Empty or missing paths return above with no message. Here, any exception from
                // opening or deserializing is logged and shown as bad_project.
                try
                {
                        StreamReader sr = new StreamReader(fname);

                        try
                        {
                                proj = (DupeLessProject)xmls.Deserialize( sr);
                        }
                        finally
                        {
                                // The reader is closed in finally, so a failed Deserialize still
                                // releases the file.
                                sr.Close();
                        }

                        // sCurFile takes the new path only once it has loaded, so a failed load
                        // leaves the current project and its file as they were.
                        sCurFile = fname;
                        LoadProjectToForm();
                        // A loaded project goes to the recent list and counts as saved.
                        Globals.sett.AddToRecentProjects( sCurFile);
                        Globals.isSaved = true;
                        Title();
                }
                catch( Exception e)
                {
                        Globals.log.Write( e.Message);
                        MessageBox.Show( res.GetString("bad_project"), res.GetString("warning"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
        }


	// ********************* Event handlers ***********************
	

	private void ClosingForm(object sender, CancelEventArgs e)
	{
		// Cancelling the save prompt keeps the window open, and nothing below runs.
		if( !CheckSaved())
		{
			e.Cancel = true;
			return;
		}

		// save state
		Globals.sett.listResW1 = lcres.Columns[0].Width;
		Globals.sett.listResW2 = lcres.Columns[1].Width;
		Globals.sett.listResW3 = lcres.Columns[2].Width;
		Globals.sett.listWidth = lc.ColumnWidth();
		Globals.sett.mwTop = Top;
		Globals.sett.mwHeight = Height;
		Globals.sett.mwLeft = Left;
		Globals.sett.mwWidth = Width;
		// An untitled project stores an empty path, which LoadProject ignores on the next start.
		Globals.sett.LastProject = sCurFile;

		// Show nag screen
		NagScreen nag = new NagScreen("FileDupeLess");
		// The modal nag dialog shows only after the state has been recorded.
		nag.ShowDialog();
	}
	

	private void ClickWeb(object sender, EventArgs args)
	{
	    // The resource string holds the address, and Process.Start lets the shell open it with its
	    // default handler.
	    System.Diagnostics.Process.Start(Globals.res.GetString("www_URL"));
	}

	private void ClickEmail(object sender, EventArgs args)
	{
	    System.Diagnostics.Process.Start(Globals.res.GetString("mail_URL"));
	}

	private void ClickBreak(object sender, EventArgs args)
	{
		// Only raises the shared flag. ClickRun checks it before each row it fills and again
		// afterwards, to discard the rows.
		Globals.isBreak = true;
	}

	private void ClickNewProject(object sender, EventArgs args)
	{
		// Clears the folders and masks and turns subfolders back on. The compare mode, the results
		// and the isSaved flag are left as they are.
		if( !CheckSaved()) return;

		// clear everything
		lc.Items.Clear();
		inc.Text = exc.Text = "";
		wsub.Checked = true;
		sCurFile = "";
		Title();    
	}

        private void ClickOpenProject(object sender, EventArgs args)
        {
                // open dialog
                if( !CheckSaved()) return;
                OpenFileDialog op = new OpenFileDialog();


                op.DefaultExt = sExt;
                op.Title = res.GetString("open_title");
                op.Filter = sFilter;


                // Any result other than Cancel loads the chosen file.
                if (op.ShowDialog() != DialogResult.Cancel)
                        LoadProject( op.FileName);
        }

        private void ClickRecentFile(object sender, EventArgs args)
        {
                // The clicked item's ToString returns its text, which LoadConfig set to the
                // project path.
                LoadProject( sender.ToString());
        }


	private void ClickDelLog(object sender, EventArgs args)
	{
		Globals.log.Truncate();
	}


	private void ClickLog(object sender, EventArgs args)
	{
		Globals.log.ViewLog();
	}

	/// <summary>
	/// resultMsg is set only by a scan that finished; a broken scan leaves the previous summary in
	/// place.
	/// </summary>
	private bool NoResults()
	{
		// scan empty
		if( resultMsg.Length == 0)
		{
			MessageBox.Show( res.GetString("no_result"), res.GetString("warning"),
				MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return true;
		}

		return false;
	}



	/// <summary>Make a web report about results of the scan.</summary>
	private void ClickReport( Object sender, EventArgs args)
	{
		if( NoResults()) return;

		// Get file name
		SaveFileDialog fg = new SaveFileDialog();

		fg.DefaultExt = "html";
		fg.Title = res.GetString("html_title");
		fg.Filter = res.GetString("html_filter");

		if (fg.ShowDialog() != DialogResult.Cancel)
		{
			CHtml w = new CHtml();
			
			// If Begin returns false, the whole report is skipped.
			if( w.Begin( fg.FileName))
			{
				double sum = 0;

				string title = res.GetString("report_title");
				// The title gets a fixed suffix noting the 25-row limit applied below.
				title += " (D";
				title += "emo version,";
				title += " top 25 files only)"; // DEMO VER

				w.Head( title, "", true);

				w.Write("<h3>"+title+"</h3>");

				w.BoldOn();
				w.Write( "Directories to find dupes:<br>");
				w.BoldOff();
				// Lists the scanned folders separated by a comma and a line break, e.g. two
				// folders give "A,<br>B".
				for(int i=0; i<lc.Items.Count; i++)
				{
					if( i > 0) w.Write(",<br>");
					w.Write( lc.Items[i].Text);
				}
				
				// Summary
				w.BoldOn();
				w.Write("<br>Summary:<br>");
				w.BoldOff();
				// This is the summary built by the last finished ClickRun.
				w.Write( resultMsg);
				
				// Start another table for the ListView contents
				w.TableBegin( 1, "width=90% cellpadding=5 cellspacing=0 style=\"border-collapse: collapse\" bordercolor=black");
				
				// Headers
				w.TableRowBegin( true);
				w.TableElemBegin("");	w.Write("#");	w.TableElemEnd();
				w.TableElemBegin("width=\"30%\"");	w.Write("File 1");	w.TableElemEnd();
				w.TableElemBegin("width=\"15%\"");	w.Write("Date/Time 1");	w.TableElemEnd();
				w.TableElemBegin("width=\"30%\"");	w.Write("File 2");	w.TableElemEnd();
				w.TableElemBegin("width=\"15%\"");	w.Write("Date/Time 2");	w.TableElemEnd();
				w.TableElemBegin("width=\"10%\"");	w.Write("Size (bytes)");	w.TableElemEnd();
				w.TableRowEnd();

				// At most 25 pairs are written: with 40 duplicates the count is 25, with 7 it is
				// 7. The count comes from dless, not from the rows shown in lcres.
				int count = dless.nDupes > 25 ? 25 : dless.nDupes, j; // DEMO VER
				for(j=0; j<count; j++)
				{
					FoundPair p = dless.found[j];
					DirectoryItem d1 = (DirectoryItem)dless.list[p.FirstIdx];
					DirectoryItem d2 = (DirectoryItem)dless.list[p.SecondIdx];

					w.TableRowBegin(false);
					w.TableElemBegin("");	w.Write( (j + 1).ToString());	w.TableElemEnd();
					
					w.TableElemBegin("");
					// Each pair's paths fill columns 2 and 4, with their dates in 3 and 5. The
					// size column uses the first file only.
					w.FileLink(d1.FileWithPath());
					w.TableElemEnd();

					w.TableElemBegin("");	w.Write( d1.fadate.ToString());	w.TableElemEnd();
					
					w.TableElemBegin("");
					w.FileLink(d2.FileWithPath());
					w.TableElemEnd();
					
					w.TableElemBegin("");	w.Write( d2.fadate.ToString());	w.TableElemEnd();
					
					w.TableElemBegin("align=right");
					w.Write( Globals.IntToString( d1.size));
					// The total adds each pair's size divided by 1024 into a double, then is
					// truncated to int below for the rep_total line.
					sum += d1.size / 1024;
					w.TableElemEnd();
					w.TableRowEnd();
				}

				// Close table
				w.TableEnd();

				w.Write( Globals.res.GetString("click_open"));

				// Total size
				w.Write("<br><b>");
				int total = (int)sum;
				string bytes = string.Format( Globals.res.GetString("rep_total"),
					Globals.IntToString(total));
				w.Write( bytes);
				w.Write("</b>");

				// Close this context
				w.End( true);

				// View this page
				w.View();
			}
		}
	}


	private void ClickSaveProject(object sender, EventArgs args)
	{
		// With no file yet, Save As picks one, sets sCurFile and calls back here.
		if(sCurFile.Length == 0)
		{
			ClickSaveProjectAs(sender, args);
			return;
		}

		// Save project file
		SaveProjectFromForm();

		// Overwrites sCurFile with the serialized project. A failed write is shown and leaves the
		// project unsaved.
		try
		{
			StreamWriter sw = new StreamWriter(sCurFile);
			try
			{
				xmls.Serialize( sw, proj);
			}
			finally
			{
				// The writer closes in finally, so a serialize failure doesn't leave the file
				// open.
				sw.Close();
			}
		}
		catch( Exception e)
		{
			Globals.log.Write( e.Message);
			MessageBox.Show( e.Message, res.GetString("warning"),
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		// Only a successful write updates the recent list, the saved flag and the title.
		Globals.sett.AddToRecentProjects(sCurFile);
		Globals.isSaved = true;
		Title();
    }


	private void ClickSaveProjectAs(object sender, EventArgs args)
	{
		SaveFileDialog sa = new SaveFileDialog();
		sa.DefaultExt = sExt;
		sa.Title = res.GetString("save_title");
		sa.Filter = sFilter;


		// Cancel leaves sCurFile unchanged. Otherwise the new path is kept even if the save that
		// follows fails.
		if (sa.ShowDialog() != DialogResult.Cancel)
		{
			sCurFile = sa.FileName;
			ClickSaveProject(sender, args);
		}
    }

	/// <summary>
	/// Next and Back move one page within 0..2. ShowButtons selects that tab, which raises Selected
	/// and runs ShowButtons again through TabSelectionChanged with the same index.
	/// </summary>
	private void ClickNext(object sender, EventArgs args) 
	{ if (CurPage < 2) { CurPage++; ShowButtons(); } }

	private void ClickBack(object sender, EventArgs args) 
	{ if (CurPage > 0) { CurPage--; ShowButtons(); } }

	private void ClickExit(object sender, EventArgs args) 
	{
		// case of modified profile: ClosingForm asks once
		// the class notify a user that the profile was not saved and an user can give an answer
		// positive --> save profile and then exit
		// negative --> exit without saving profile
		// cancel --> ignore message box
		
		// Exit
		Close();
    }

	private void ClickAbout(object sender, EventArgs args)
	{
		AboutBox ab = new AboutBox();
		ab.ShowDialog();
	}

	private void ClickSettings(object sender, EventArgs args)
	{
		ViewSettings sv = new ViewSettings();
		sv.ShowDialog();
	}

	private void ClickHelp(object sender, System.EventArgs args)
	{
		// Opens the help file whose path the constructor built.
		Help.ShowHelp(this, HelpNamespace);
	}			



	void ClickAddNetPath(object sender, EventArgs args)
	{
		// GetFolder returns an empty string on cancel. The project is marked unsaved only when
		// AddPath returns true.
		if( lc.AddPath( GetFolder( true)))
		{
			Globals.isSaved = false;
			Title();
		}	
	}


	void ClickAddFolder(object sender, System.EventArgs args)
	{ 
		if( lc.AddPath( GetFolder( false)))
		{
			Globals.isSaved = false;
			Title();
		}
	}


	void ClickDelFolder(object sender, System.EventArgs args)
	{
		// Title refreshes the caption and the status text, which switches to empty_list once the
		// last folder is gone.
		if(lc.DeleteItems())
			Title();
	}


	void ClickRun(object sender, System.EventArgs args)
	{
            // Clears the pair preview, since the rows it described are rebuilt below.
            finfo1.Text = finfo2.Text = "";

		// When the uses in options page and not in results page
		if( CurPage != 2)
			tc.SelectTab( CurPage = 2);

		// disable all elements of UI and set break button
		UIdisable( true);
		// UIdisable doesn't touch bBreak, which is the only bottom-bar button left enabled during
		// the run.
		bBreak.Visible = true;
		// Old rows are cleared before Search, so no row keeps a FoundPair tag pointing into the
		// previous scan's dless.list.
		lcres.Items.Clear();

		// refresh project
		SaveProjectFromForm();

		// start new scan
		dless.Search( proj, statusT);

		// showing results . . .
		ListViewItem item;
		// A fresh ImageList keyed by extension collects the icons, so the shell is asked once per
		// extension per run.
		Win32.SHFILEINFO shfi = new Win32.SHFILEINFO();
		ImageList il = new ImageList();
		il.ImageSize = new Size(16, 16);
		lcres.SmallImageList = il;

		lcres.BeginUpdate();
		// Same 25-row cap as the HTML report: the list shows at most 25 pairs, while nDupes counts
		// all of them.
		int count = dless.nDupes > 25 ? 25 : dless.nDupes, j; // DEMO VER

		for(j=0; j<count; j++)
		{
			if( Globals.isBreak) // break
				break;

			// With at most 25 rows, j % 50 is zero only at j = 0, so the progress text shows once,
			// e.g. "0 of 25".
			if( j % 50 == 0) // statistics
				statusT.Text = string.Format( res.GetString("filling"), 
					Globals.IntToString(j), Globals.IntToString(count));

			FoundPair p = dless.found[j];
			DirectoryItem d1 = (DirectoryItem)dless.list[p.FirstIdx];
			DirectoryItem d2 = (DirectoryItem)dless.list[p.SecondIdx];
			string fileName = d1.FileWithPath();
			// The image key is the extension; the icon under that key is added just below if it
			// isn't there yet.
			item = new ListViewItem( fileName, d1.Ext);
			item.ToolTipText = fileName;
			item.Tag = p;

			// add icons for file types
			if( !il.Images.ContainsKey( d1.Ext)) // tag not yet added
			{
				// sys icon index | icon | use file attributes | small icon
				Win32.SHGetFileInfo(fileName, 0, ref shfi, (uint)Marshal.SizeOf(shfi), 0x4111u ); 
				// Icon.FromHandle wraps the handle SHGetFileInfo returned for the first file seen
				// with this extension.
				il.Images.Add(d1.Ext, Icon.FromHandle(shfi.hIcon));
			}

			// Column 2 holds the second path and column 3 the first file's size; DropFiles and
			// MakeReport read the columns by these indices.
			item.SubItems.Add( d2.FileWithPath());
			item.SubItems.Add( Globals.IntToString( d1.size));
			lcres.Items.Add(item);
		}
		lcres.EndUpdate();
		
		// enable backed, using project settings page
		UIdisable( false);
                bBreak.Visible = false;

                // write statistics
                if (Globals.isBreak) { // break
                    // On break the filled rows are dropped, and resultMsg keeps the previous
                    // scan's summary.
                    statusT.Text = res.GetString("cancelled");
                    lcres.Items.Clear();
                }
                else {
                    // The summary uses the full counts from dless, not the capped number of rows.
                    resultMsg = String.Format(res.GetString("done"),
                        Globals.IntToString(dless.nDupes),
                        Globals.IntToString(dless.nFiles),
                        Globals.IntToString(dless.nDirs));

                statusT.Text = res.GetString("done_prefix") + resultMsg;
        }
	}



	void ClickDropLeft(object sender, System.EventArgs args)
	{
		// Deletes the File 1 side of the selected rows.
		DropFiles( true);
	}


	void ClickReportExcel(object sender, System.EventArgs args)
	{
		// Tab-separated values, with the dialog filter and extension taken from resources.
		MakeReport("\t", "filter_excel", "ext_excel");
	}

	void ClickReportCSV(object sender, System.EventArgs args)
	{
		// Comma-separated values.
		MakeReport(",", "filter_text", "ext_csv");
	}


	private void DropFiles(bool left)
	{
		// left picks column 1 (the item Text); otherwise SubItems[1], column 2.
		int i, count = lcres.SelectedIndices.Count;
		if( count == 0)
		{
			MessageBox.Show( Globals.res.GetString("no_files_to_del"),
				Globals.res.GetString("warning"), 
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk);
			return;
		}

		// create string of filenames to be removed
		string names = "", msg;
		// Builds the paths for the confirmation text, separated by a comma and a newline.
		for( i= 0; i<count; i++)
		{
			if( names != "") names += ",\n";
			int idx = lcres.SelectedIndices[i];
			names += left ?
				lcres.Items[idx].Text :
				lcres.Items[idx].SubItems[1].Text;
		}

		// Ask user for deleting
		msg = string.Format( res.GetString("ask_delete"), count.ToString());
		msg += "\n\n";
		msg += names;

		// Without AskForDelete, the files are deleted with no prompt.
		if(Globals.sett.AskForDelete)
			if( MessageBox.Show( msg, Globals.res.GetString("warning"), 
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) != DialogResult.Yes)
				return;

		// Drop all selected files
		int count_success = 0;
		int count_failed = 0;
		// Walks the selection from last to first. Removing a row only drops the last entry of
		// SelectedIndices, so the lower entries still hold valid indices.
		for(i= count-1; i>=0; i--)
		{
			try
			{
				int idx = lcres.SelectedIndices[i];
				// A failed delete keeps its row. UnauthorizedAccessException and IOException are
				// logged and counted; any other exception leaves the method.
				File.Delete( left ?
					lcres.Items[idx].Text :
					lcres.Items[idx].SubItems[1].Text);
				
				lcres.Items.RemoveAt( idx);
				
				count_success++;
			}
			catch (UnauthorizedAccessException ue)
			{
			    Globals.log.Write("Drop file: " + ue.Message);
				count_failed++;
			}
			catch (IOException ie)
			{
			    Globals.log.Write("Drop file: " + ie.Message);
				count_failed++;
			}
		}
		
		// Statistics (files dropped)
		msg = string.Format("{0} files was dropped, {1} operations faild. See log for details", count_success, count_failed);
		MessageBox.Show( msg, Globals.res.GetString("warning"), 
			MessageBoxButtons.OK,
			MessageBoxIcon.Asterisk);
	}



	private void ClickDropRight(object sender, System.EventArgs args)
	{
		DropFiles( false);
	}

	
	private string GetFolder(bool network)
	{
		// Returns the chosen path, or an empty string for any result but OK; callers pass it
		// straight to AddPath.
		FolderBrowserDialog d = new FolderBrowserDialog();
		d.Description = res.GetString( network ? "sel_netpath" : "sel_folder");

		if( network == false)
		{
			d.RootFolder = Environment.SpecialFolder.MyComputer;
		}
		else
		{
			// Set root directory to "My Network Places"
			// Use reflection to set this field!
			Type t = d.GetType();
			// The private rootFolder field is set by reflection, bypassing the public RootFolder
			// property, so the CSIDL_NETWORK value can become the root.
			System.Reflection.FieldInfo fi = t.GetField("rootFolder",
				System.Reflection.BindingFlags.Instance | 
				System.Reflection.BindingFlags.NonPublic);
			fi.SetValue( d, (Environment.SpecialFolder)CSIDL_NETWORK);
		}

		d.ShowNewFolderButton = false;

		if( d.ShowDialog() != DialogResult.OK)
			return "";

		return d.SelectedPath;
	}


	private void TabSelectionChanged(object sender, EventArgs args)
	{
		// Keeps CurPage in step when a tab is clicked directly, so Next and Back continue from
		// there.
		CurPage = tc.SelectedIndex;
		ShowButtons();
	}


	/// <summary>
	/// selector is both the field separator and the character ReportField looks for. filter and ext
	/// are resource keys for the dialog.
	/// </summary>
	private void MakeReport( string selector, string filter, string ext)
	{
		// scan empty
		if( NoResults()) return;

		// select file with proper dialog
		SaveFileDialog fg = new SaveFileDialog();

		fg.DefaultExt = res.GetString(ext);
		fg.Title = res.GetString("save_report");
		fg.Filter = res.GetString(filter);
		if (fg.ShowDialog() != DialogResult.Cancel)
		{
			try
			{

				string cont;
				// false overwrites any existing file.
				StreamWriter sw = new StreamWriter(fg.FileName, false);
				try
				{
					// Make header text
					cont = string.Format("{0}{1}{2}{3}{4}", 
						"File 1", selector, 
						"File 2", selector,
						"Size");
					sw.WriteLine(cont);

					// Make contents. Rows are written from lcres, not from dless.found, so the export
					// holds only what the list currently shows.
					for(int i=0; i<lcres.Items.Count; i++)
					{
						// All three columns pass through ReportField, so a path holding a comma
						// stays one field in CSV.
						cont = string.Format("{0}{1}{2}{3}{4}", 
							ReportField( lcres.Items[i].Text, selector), selector,
							ReportField( lcres.Items[i].SubItems[1].Text, selector), selector,
							ReportField( lcres.Items[i].SubItems[2].Text, selector));
						sw.WriteLine(cont);
					}
				}
				finally
				{
					sw.Close();
				}
			}
			catch( IOException e)
			{
				// Only IOException is caught here, and its message is shown.
				MessageBox.Show( e.Message);
			}
		}
	}


	// A field that holds the separator or a quote is quoted, its quotes doubled.
	private static string ReportField( string field, string selector)
	{
		// Example with ",": C:\a,b.txt becomes "C:\a,b.txt", and my "x".txt becomes "my
		// ""x"".txt"; a path with neither passes unchanged.
		if( field.IndexOf( selector) < 0 && field.IndexOf( '"') < 0)
			return field;
		return "\"" + field.Replace( "\"", "\"\"") + "\"";
	}


	private void SelectFoundFile( object sender, EventArgs args)
	{
		// Check selection
		if( lcres.SelectedIndices.Count == 0)
			return;
		// Only the first selected row is previewed.
		int idx = lcres.SelectedIndices[0];
		
		// Get data
		FoundPair p = (FoundPair)lcres.Items[idx].Tag;
		// The Tag indices are valid only against the dless.list of the scan that filled the list.
		DirectoryItem d1 = (DirectoryItem)dless.list[p.FirstIdx];
		DirectoryItem d2 = (DirectoryItem)dless.list[p.SecondIdx];
		
		// Make string 1
		string txt1 = string.Format("{0} Checksum={1}", d1.fadate.ToString(), 
			d1.crc32 == 0 ? "N/A" : d1.crc32.ToString("X"));
		// A crc32 of 0 prints N/A; any other value prints in hexadecimal.
		finfo1.Text = txt1;
		
		// Make string 2
		string txt2 = string.Format("{0} Checksum={1}", d2.fadate.ToString(), 
			d2.crc32 == 0 ? "N/A" : d2.crc32.ToString("X"));
		// Both labels turn green when the two strings match exactly, pink otherwise. Two files
		// with equal dates that both show N/A therefore also count as a match.
		finfo2.Text = txt2;

		// Set colors
		finfo1.BackColor = finfo2.BackColor = (txt1 != txt2) ?
			System.Drawing.Color.Pink : System.Drawing.Color.LightGreen;
	}


	private void Tab1()
	{
		// Tab pages are added in order, so this one is index 0. Page ImageIndex values 0 to 2
		// refer to the first three images in gImageList.
		tc.TabPages.Add( res.GetString("tab_dirs"));
		TabPage p = tc.TabPages[0];
		p.ImageIndex = 0;
		// List view
		Panel lvpan = new Panel();
		// The fill panel is added before the header and the command panel, so those two dock
		// first.
		lvpan.Dock = DockStyle.Fill;
		lvpan.Padding = new Padding(4, 0, 4, 0);
		lc = new FoldersList();
        lc.SmallImageList = gImageList;
        lvpan.Controls.Add( lc);
		p.Controls.Add( lvpan);

		// Header 
		Label header = new Label();
		header.Font = new Font(header.Font, header.Font.Style | FontStyle.Bold);
		header.TextAlign = ContentAlignment.MiddleCenter;
		header.Text = res.GetString("add_folder_text");
		header.Dock = DockStyle.Top;
		p.Controls.Add(header);
			

		// Program's commands
		Panel cmd = new Panel();
		cmd.Dock = DockStyle.Bottom;
		// 36 pixels: DEF_HEIGHT 30 plus PAD_SIZE 3 above and below.
		cmd.Height = DEF_HEIGHT + PAD_SIZE * 2;
		p.Controls.Add( cmd);

		bDelete = new AdvButton(3);
		bDelete.ImageList = gImageList;
		bDelete.Click += new EventHandler( ClickDelFolder);
		bDelete.Text = res.GetString("del");
		bDelete.Anchor = AnchorStyles.Right;
		// Buttons are laid out right to left from cmd's width at creation (Delete, then network,
		// then Add), each PAD_SIZE apart. TabIndex runs Add, network, Delete, then the checkbox.
		bDelete.Left = cmd.Width - bDelete.Width - PAD_SIZE;
		bDelete.TabIndex = 2;
		cmd.Controls.Add( bDelete);

		addnet = new AdvButton(16);
		addnet.ImageList = gImageList;
		addnet.Text = res.GetString("add_net");
		addnet.Click += new EventHandler(ClickAddNetPath);
		addnet.Anchor = AnchorStyles.Right;
		addnet.Left = bDelete.Left - addnet.Width - PAD_SIZE;
		addnet.TabIndex = 1;
		cmd.Controls.Add( addnet);

		bAdd = new AdvButton(4);
		bAdd.ImageList = gImageList;
		bAdd.Text = res.GetString("add");
		bAdd.Click += new EventHandler(ClickAddFolder);
		bAdd.Anchor = AnchorStyles.Right;
		bAdd.TabIndex = 0;
		cmd.Controls.Add( bAdd);
		bAdd.Left = addnet.Left - bAdd.Width - PAD_SIZE;

		wsub = new CheckBox();
		wsub.Checked = true;
		wsub.Text = res.GetString("with_sub");
		wsub.Left = 10; wsub.AutoSize = true;
		wsub.TabIndex = 3;
		cmd.Controls.Add( wsub);

		wsub.Top = bAdd.Top = bDelete.Top = addnet.Top = 3;
	}


	private void Tab2()
	{
		tc.TabPages.Add( res.GetString("tab_settings"));
		TabPage p = tc.TabPages[1];
		p.ImageIndex = 1;
		// Header 
		Label header = new Label();
		header.Font = new Font(header.Font, header.Font.Style | FontStyle.Bold);
		header.TextAlign = ContentAlignment.MiddleCenter;
		header.Text = res.GetString("srch_sett");
		header.Dock = DockStyle.Top;
		p.Controls.Add(header);

		// Included
		Label il = new Label();
		il.Text = res.GetString("inc_label");

		il.Top = header.Top + header.Height + PAD_SIZE;
		il.AutoSize = true;
		p.Controls.Add( il);
		inc = new TextBox();
		inc.Left = 10;
		inc.Top = il.Top + il.Height + PAD_SIZE;
		// The text boxes are 40 pixels narrower than the form width at build time and keep the
		// default anchor.
		inc.Width = Width-40;
		p.Controls.Add( inc);

		// Excluded
		Label el = new Label();
		el.Text = res.GetString("ex_label");

		el.Top = inc.Top + inc.Height + PAD_SIZE;
		el.AutoSize = true;
		p.Controls.Add( el);
		exc = new TextBox();
		exc.Left = 10;
		exc.Top = el.Top + el.Height + PAD_SIZE;
		exc.Width = Width-40;
		p.Controls.Add( exc);

        // Search option
        GroupBox gb1 = new GroupBox();
        gb1.Text = res.GetString("comp_opt");

        gb1.Top = exc.Top + exc.Height + 9;
        gb1.Left = 10;
		gb1.Width = exc.Width;
        p.Controls.Add(gb1);

        // The three radio buttons share gb1, so checking one unchecks the others.
        // SaveProjectFromForm maps them to FDL_SEARCH_MODE.
        nmeq = new RadioButton();
        nmeq.Text = res.GetString("name_size_eq");
        nmeq.Top = 22;
        nmeq.AutoSize = true;
        nmeq.Left = 10;
        nmeq.Checked = true;
        gb1.Controls.Add(nmeq);

        ncrc = new RadioButton();
        ncrc.Text = res.GetString("name_size_crc32");
        ncrc.Top = nmeq.Top + nmeq.Height + PAD_SIZE;
        ncrc.AutoSize = true;
        ncrc.Left = 10;
        ncrc.Checked = false;
        gb1.Controls.Add(ncrc);

        scrc = new RadioButton();
        scrc.Text = res.GetString("size_crc32");
        scrc.Top = ncrc.Top + nmeq.Height + PAD_SIZE;
        scrc.AutoSize = true;
        scrc.Left = 10;
        scrc.Checked = false;
        gb1.Controls.Add(scrc);
    }


	private void Tab3()
	{
		tc.TabPages.Add( res.GetString("tab_res"));
		TabPage p = tc.TabPages[2];
		p.ImageIndex = 2;

		// List view
		ColumnHeader chf1 = new ColumnHeader();
		ColumnHeader chf2 = new ColumnHeader();
		ColumnHeader chf3 = new ColumnHeader();
		chf1.Text = "File 1";
		chf2.Text = "File 2";
		chf3.Text = "File Size";

		// Column widths come from the settings that ClosingForm stored.
		chf1.Width = Globals.sett.listResW1;
		chf2.Width = Globals.sett.listResW2;
		chf3.Width = Globals.sett.listResW3;

		chf3.TextAlign = HorizontalAlignment.Right;

		Panel lvpan = new Panel();
		lvpan.Dock = DockStyle.Fill;
		lvpan.Padding = new Padding(4, 0, 4, 0);
		lcres = new ListView();
		lcres.ShowItemToolTips =  true;
		lcres.View = View.Details;
		lcres.Dock = DockStyle.Fill;
		lcres.Columns.Add( chf1);
		lcres.Columns.Add( chf2);
		lcres.Columns.Add( chf3);
		lcres.GridLines = true;
		// Selecting a row fills the preview labels through SelectFoundFile.
		lcres.SelectedIndexChanged += new EventHandler(SelectFoundFile);
		lcres.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        lcres.FullRowSelect = true;
        lvpan.Controls.Add( lcres);
		p.Controls.Add( lvpan);

		// Header 
		Label header = new Label();
		header.Font = new Font(header.Font, header.Font.Style | FontStyle.Bold);
		header.TextAlign = ContentAlignment.MiddleCenter;
		header.Text = res.GetString("srch_res");
		header.Dock = DockStyle.Top;
		p.Controls.Add(header);

        // Finfo panel
        Panel finfopan = new Panel();
        finfopan.Padding = new Padding(4, 4, 4, 4);
        finfopan.Dock = DockStyle.Bottom;
        finfopan.Height = 20 + PAD_SIZE * 2;
        p.Controls.Add(finfopan);

        // Finfo labels
        finfo1 = new Label();
        // The first file's details dock left and the second's dock right.
        finfo1.Dock = DockStyle.Left;
        finfo1.AutoSize = true;
        finfo1.BorderStyle = BorderStyle.Fixed3D;
        finfo1.TextAlign = ContentAlignment.MiddleLeft;
        finfopan.Controls.Add(finfo1);

        finfo2 = new Label();
        finfo2.Dock = DockStyle.Right;
        finfo2.BorderStyle = BorderStyle.Fixed3D;
        finfo2.AutoSize = true;
        finfo2.TextAlign = ContentAlignment.MiddleLeft;
        finfopan.Controls.Add(finfo2);
        
		// Program's commands
		Panel cmd = new Panel();
		cmd.Dock = DockStyle.Bottom;
		cmd.Height = DEF_HEIGHT + PAD_SIZE * 2;
		p.Controls.Add( cmd);


		bRun = new AdvButton(2);
		bRun.ImageList = gImageList;
		bRun.Click += new EventHandler(ClickRun);
		bRun.Text = res.GetString("run"); 
		bRun.Anchor = AnchorStyles.Right;
		bRun.Top = PAD_SIZE;
		bRun.Left = cmd.Width - bRun.Width - PAD_SIZE;
		cmd.Controls.Add( bRun);

		repXLS = new AdvButton(14);
		repXLS.ImageList = gImageList;
		repXLS.Text = res.GetString("report_excel");
		repXLS.Top = bRun.Top;
		repXLS.Left = bRun.Left - PAD_SIZE - repXLS.Width;
		repXLS.Anchor = AnchorStyles.Right;
		repXLS.Click += new EventHandler(ClickReportExcel);
		cmd.Controls.Add( repXLS);
	
		repCSV = new AdvButton(15);
		repCSV.ImageList = gImageList;
		repCSV.Text = res.GetString("report_CSV");
		repCSV.Top = bRun.Top;
		repCSV.Left = repXLS.Left - PAD_SIZE - repCSV.Width;
		repCSV.Anchor = AnchorStyles.Right;
		repCSV.Click += new EventHandler(ClickReportCSV);
		cmd.Controls.Add( repCSV);

		dropL = new AdvButton(12);
		dropL.ImageList = gImageList;
		dropL.Text = res.GetString("drop_left");
		dropL.Click += new EventHandler(ClickDropLeft);
		dropL.Top = dropL.Left = PAD_SIZE;
		cmd.Controls.Add( dropL);

		dropR = new AdvButton(12);
		dropR.ImageList = gImageList;
		dropR.Text = res.GetString("drop_right");
		dropR.Click += new EventHandler(ClickDropRight);
		dropR.Top = PAD_SIZE;
		dropR.Left = dropL.Left + dropL.Width + PAD_SIZE;
		cmd.Controls.Add( dropR);
	
	}

	private void UIdisable(bool disable)
	{
        // The marquee bar shows while controls are disabled. bBreak isn't handled here, so
        // ClickRun shows and hides it itself.
        statusP.Visible = disable; // add marquee

		bHtml.Enabled = bNext.Enabled = bPrev.Enabled = !disable;
		bExit.Enabled = dropL.Enabled = dropR.Enabled = !disable;
		// Disabling tc, the toolbar and the menu blocks every other command during a scan.
		bRun.Enabled = tc.Enabled = tbar.Enabled = ms.Enabled = 
			repXLS.Enabled = repCSV.Enabled = !disable;
	}

	private void SaveProjectFromForm()
	{
		proj.maksExcluded = exc.Text;
		proj.maskIncluded = inc.Text;
		proj.rec = wsub.Checked;
        // ncrc takes priority over scrc if both are set; with neither, the mode is SM_DEFAULT.
        proj.mode = ncrc.Checked ? FDL_SEARCH_MODE.SM_CRC32 :
            (scrc.Checked ? FDL_SEARCH_MODE.SM_SIZE_CRC : FDL_SEARCH_MODE.SM_DEFAULT);

		// dirs is rebuilt from the folder list, in display order.
		proj.dirs.Clear(); // fill with new data
		foreach( ListViewItem item in lc.Items)
			proj.dirs.Add( item.Text);
	}

	private void LoadProjectToForm()
	{
		exc.Text = proj.maksExcluded;
		inc.Text = proj.maskIncluded;

		// A mode matching none of the three leaves all radio buttons unchecked, and
		// SaveProjectFromForm would then store SM_DEFAULT.
		nmeq.Checked	= proj.mode == FDL_SEARCH_MODE.SM_DEFAULT;
		ncrc.Checked	= proj.mode == FDL_SEARCH_MODE.SM_CRC32;
		scrc.Checked	= proj.mode == FDL_SEARCH_MODE.SM_SIZE_CRC;
		wsub.Checked = proj.rec;

		lc.Items.Clear();

		// Folders go through AddPath, the same call the Add buttons use.
		foreach( string s in proj.dirs)
			lc.AddPath(s);
	}

	private void ShowButtons()
	{
		// Next hides on the last page and Back on the first; Report shows only on the results
		// page.
		bNext.Visible = CurPage < 2;
		bPrev.Visible = CurPage > 0;
		tc.SelectedIndex = CurPage;

		bHtml.Visible = CurPage == 2;
	}

	private void Title()
	{
		// Caption examples: "[untitled *]" for a changed new project, "[path]" once saved; a fixed
		// edition suffix follows.
		string text = string.Format("FileDupeLess [{0}{1}]", (sCurFile.Length > 0 ?
			sCurFile : "untitled"), (Globals.isSaved ? "" : " *"));
		
		text += " De";
		text += "mo Version";
		this.Text = text;
		
		// Resets the status to the "ready" or "empty_list" default.
		StatusText("");
	}


    private void Images()
    {
        // os images
        imgOpen = new Bitmap(this.GetType(), "FileDupeLess.res.Open.bmp");
        imgNewDoc = new Bitmap(this.GetType(), "FileDupeLess.res.NewDocument.bmp");
        imgSave = new Bitmap(this.GetType(), "FileDupeLess.res.Save.bmp");
        imgHelp = new Bitmap(this.GetType(), "FileDupeLess.res.Help.bmp");
        imgFolder = new Bitmap(this.GetType(), "FileDupeLess.res.OpenFolder.bmp");
        imgOptions = new Bitmap(this.GetType(), "FileDupeLess.res.Options.bmp");
        imgFind = new Bitmap(this.GetType(), "FileDupeLess.res.Find.bmp");
        imgRemove = new Bitmap(this.GetType(), "FileDupeLess.res.DeleteFolder.bmp");
        imgAddFolder = new Bitmap(this.GetType(), "FileDupeLess.res.OpenSelectedItem.bmp");
        imgNext = new Bitmap(this.GetType(), "FileDupeLess.res.GoToNextRecord.bmp");
        imgPrev = new Bitmap(this.GetType(), "FileDupeLess.res.GoToPreviousRecord.bmp");
        imgStop = new Bitmap(this.GetType(), "FileDupeLess.res.Refresh_Cancel.bmp");
        imgSett = new Bitmap(this.GetType(), "FileDupeLess.res.Legend.bmp");
        imgRun = new Bitmap(this.GetType(), "FileDupeLess.res.Run.bmp");
        imgHtml = new Bitmap(this.GetType(), "FileDupeLess.res.PublishToWeb.bmp");
        imgDel = new Bitmap(this.GetType(), "FileDupeLess.res.Delete.bmp");
        imgBreak = new Bitmap(this.GetType(), "FileDupeLess.res.Stop.bmp");
        imgSend = new Bitmap(this.GetType(), "FileDupeLess.res.Send.bmp");
        imgExcel = new Bitmap(this.GetType(), "FileDupeLess.res.excel.bmp");
        imgText = new Bitmap(this.GetType(), "FileDupeLess.res.text.bmp");
        imgNet = new Bitmap(this.GetType(), "FileDupeLess.res.Relationships.bmp");

        // Tab page icons //
        gImageList = new ImageList();
        gImageList.TransparentColor = System.Drawing.Color.Magenta;
        // The order fixes the indices: tab pages use 0 to 2, and 4 to 16 are noted beside each
        // line. Adding an image anywhere but the end shifts them.
        gImageList.Images.Add(imgFolder);
        gImageList.Images.Add(imgOptions);
        gImageList.Images.Add(imgFind);
        gImageList.Images.Add(imgRemove);
        gImageList.Images.Add(imgAddFolder);	// 4
        gImageList.Images.Add(imgNext);		// 5
        gImageList.Images.Add(imgPrev);		// 6
        gImageList.Images.Add(imgStop);		// 7
        gImageList.Images.Add(imgSett);		// 8
        gImageList.Images.Add(imgRun);		// 9
	gImageList.Images.Add(imgSave);		// 10
        gImageList.Images.Add(imgHtml);		// 11			
		gImageList.Images.Add(imgDel);		// 12
        gImageList.Images.Add(imgBreak);	// 13
		gImageList.Images.Add(imgExcel);	// 14
		gImageList.Images.Add(imgText);		// 15
		gImageList.Images.Add(imgNet);		// 16

		// The same list is shared through Globals.img.
		Globals.img = gImageList;
	}
}
