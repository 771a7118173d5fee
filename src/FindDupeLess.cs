/*
 * Finds duplicate files in a project's folders on a worker thread, while the calling thread polls
 * progress into a status label. Run builds the include and exclude mask lists, then walks the
 * folders through OneDirectory and DoOneMask to fill list with DirectoryItem entries. It sorts
 * that list and compares each entry with the entries after it that have the same size, using
 * isFilesEQ. The worker writes the counters, inScan and curIdx, and the polling loop in Search
 * reads them.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Threading;

internal class FindDupeLess
{
	public ArrayList	list = new ArrayList();
	/// <summary>
	/// Holds the first 25 matches as index pairs into the sorted list; nDupes keeps counting past
	/// 25.
	/// </summary>
	public FoundPair[]	found;
	public int			nFiles = 0;
	public int			nDirs = 0;
	public int			nDupes = 0;
	public int			curIdx = 0;
	private String[]	masks;
	private String[]	skip;
	private bool		inScan = false;

	static private bool		CRCinited = false;
	static private uint[]	Crc32Tab;
	private DupeLessProject	pdp;
	private Thread			thr;
												
    public FindDupeLess()
	{
		found = new FoundPair[25];
	}

	public int Search(DupeLessProject dp, ToolStripStatusLabel text)
	{
		Globals.isBreak = false;
		pdp = dp;
		thr = new Thread(new ThreadStart(Run));
		text.Text = Globals.res.GetString("init");

		thr.Start();

		// Checks every 200 ms whether the worker has ended and refreshes the label in between.
		// "prepare" shows after scanning ends and before curIdx moves past the first entry.
		while (!thr.Join(200)) 
		{
			if (inScan)
				text.Text = String.Format(Globals.res.GetString("scaning"),
					Globals.IntToString(nFiles), Globals.IntToString(nDirs));
			else if (curIdx > 0)
				text.Text = String.Format(Globals.res.GetString("searching"),
					Globals.IntToString(curIdx), Globals.IntToString(list.Count),
					Globals.IntToString(nDupes));
			else
				text.Text = Globals.res.GetString("prepare");
			
		   Application.DoEvents();		
		}

		
		// пугальне эхо

        if ( nDupes > 25 )
        {
            NagScreen ns = new NagScreen("FileDupeLess");
            ns.ShowDialog();
        }                                        

		// конец пугального эха
	
		return 0;
	}

	/// <summary>
	/// Names are compared without regard to case. In SM_CRC32 mode the names and the checksums must
	/// both match. In SM_SIZE_CRC mode the name is ignored and the checksum alone decides. In other
	/// modes a name match is enough. The caller has already checked that the sizes are equal.
	/// </summary>
	private bool isFilesEQ(DirectoryItem one, DirectoryItem second)
	{
		bool result = (String.Compare(one.FileName, second.FileName,true) == 0);
		if (!result && (pdp.mode != FDL_SEARCH_MODE.SM_SIZE_CRC))
			return false;
		
		if (pdp.mode == FDL_SEARCH_MODE.SM_CRC32 || pdp.mode == FDL_SEARCH_MODE.SM_SIZE_CRC)
		 	result = (one.crc32 == second.crc32);
		
		return result;
	}

	private void Run()
	{
		inScan = true;
		list.Clear();
		nFiles = nDirs = nDupes = 0;
		
		// подготовился
		int i;
		masks = skip = null;
		if (pdp.maskIncluded.Length > 0)
		{
			masks = pdp.maskIncluded.Split(new char[]{','});
			for (i = 0; i < masks.Length; i++)
			{
				String s = masks[i].TrimEnd(new char[]{' '});
				s = s.TrimStart(new char[]{' '});
				masks[i] = s;
			}
		}
		
		if (pdp.maksExcluded.Length > 0)
		{
			skip = pdp.maksExcluded.Split(new char[]{','});
			for (i = 0; i < skip.Length; i++)
			{
				String s = skip[i].TrimEnd(new char[]{' '});
				s = s.TrimStart(new char[]{' '});
				skip[i] = s;
			}
		}
		
		foreach(String dir in pdp.dirs)
		   OneDirectory(dir, pdp.rec);

		inScan = false;
		
		list.Sort(new CompareDirItems());

		curIdx = 0;
		
		// The inner loop stops at the first size change, so this assumes the sort puts equal sizes
		// next to each other.
		while (curIdx < list.Count)
		{
			DirectoryItem one = (DirectoryItem)list[curIdx];
			for (i = curIdx + 1; i < list.Count; i++)
			{
				if (Globals.isBreak)
				{
					return;
				}
				DirectoryItem second = (DirectoryItem)list[i];
				if (one.size != second.size)
					break;
				// An entry that is already matched is not paired again, so it counts toward nDupes
				// once.
				if (second.found)
					continue;

				if (isFilesEQ(one, second))
				{
					// For example, 30 matches fill found[0] to found[24] and leave nDupes at 30,
					// which brings up the dialog in Search.
					if (nDupes < 25)
						found[nDupes] = new FoundPair(curIdx, i);
					nDupes++;
					second.found = true;
				}
			}
			curIdx++;
		}

	}								
	
	/// <summary>
	/// The checksum is read before the exclusion check, so excluded files are still read. Ext drops
	/// the dot, so "a.TXT" gives "TXT", and excluded entries are matched against it as whole
	/// extensions.
	/// </summary>
	private void DoOneMask(String dir, String mask)
	{
		foreach (String f in Directory.GetFiles(dir, mask))
		{
		   FileInfo	fi = new FileInfo(f);
		   if (Globals.sett.SkipEmpty && (fi.Length == 0))
		   		continue;
		   DirectoryItem	dirFile = new DirectoryItem();
		   dirFile.fadate = fi.LastWriteTime;
		   dirFile.size = fi.Length;
		   dirFile.FileName = Path.GetFileName(f);
		   dirFile.Folder = Path.GetDirectoryName(f);
		   // The checksum is read in the modes that compare it; in SM_DEFAULT crc32 keeps its
		   // default value.
		   if (pdp.mode == FDL_SEARCH_MODE.SM_CRC32 || pdp.mode == FDL_SEARCH_MODE.SM_SIZE_CRC)
		   		dirFile.crc32 = FileCRC32(dirFile.FileWithPath());
		   if (Path.HasExtension(f))
		   		dirFile.Ext = Path.GetExtension(f).Substring(1);
		   bool isSkip = false;
		   if (skip != null && skip.Length > 0)
		   {
		   		foreach(String skipExt in skip)
		   		{
		   			if (String.Compare(skipExt, dirFile.Ext, true) == 0)
		   			{
		   				isSkip = true;
		   				break;
		   			}
		   		}
		   }
		   
		   if (!isSkip)
		   {
				nFiles++;
				list.Add(dirFile);
		   }
		}

	}
			
	/// <summary>
	/// Subfolders are scanned before the folder's own files. An access or I/O error is logged and
	/// ends the scan of that folder only.
	/// </summary>
	private void OneDirectory(String dir, bool recursive)
	{
		try {
		nDirs++;
		
		if (recursive)
		{
			foreach (String d in Directory.GetDirectories(dir))
			{
				if (Globals.isBreak)
				{
					return;
				}
				OneDirectory(d, true);
			}
		}
		
		if (masks == null || masks.Length == 0)
		{
			DoOneMask(dir, "*.*");
			return;
		}

		foreach (String mask in masks)
		{
			if (Globals.isBreak)
			{
				return;
			}
			DoOneMask(dir, mask);
		}
		}
		catch (UnauthorizedAccessException e)
		{
			Globals.log.Write(e.Message);
		}
        catch (IOException e)
        {
            Globals.log.Write(e.Message);
        }
	}

	
	/// <summary>
	/// Builds the 256-entry table on the first call from the reflected polynomial 0xEDB88320. It
	/// starts from all ones and inverts the result.
	/// </summary>
	public static UInt32 CRC32(Byte[] mem, int size)
    {
        UInt32 Crc, b;
        UInt32 n, c, j;

        if (!CRCinited)
        {
        	Crc32Tab = new uint[256];
        	
		    for (n = 0; n < 256; n++)
		    {
		        c = n;
		        for (j = 8; j > 0; j--)
		        {
		            if ((c & 1) != 0)
		                c = 0xEDB88320 ^ (c >> 1);
		            else
		                c = c >> 1;
		        }
		        Crc32Tab[n] = c;
		    }
		    
		    CRCinited = true;
		}

        unchecked
        {
	        Crc = 0xFFFFFFFF;
	        for (n = 0; n < size; n++)
	        {
	            b = mem[n];
	            // (byte)Crc takes the low byte of the register, and the mask keeps 24 bits of the
	            // shifted value.
	            Crc = Crc32Tab[((byte)Crc ^ b) & 0xFF] ^ ((Crc >> 8) & 0xFFFFFF);
	        };
	    }

	    return (~Crc);
    }
    
    private UInt32 FileCRC32(String sFileName)
    {
        UInt32 Crc;
        Byte[] memory = new Byte[0x200000];//2MB
        int nRead;
        BinaryReader BinFile;
        
        Crc = 0;
        BinFile = new BinaryReader(File.Open(sFileName, FileMode.Open, FileAccess.Read));
        try
        {
	        while ((nRead = BinFile.Read(memory, 0, 0x200000)) > 0)
	        {
	        	if (Globals.isBreak)
	        	{
	        		break;
	        	}
	            // The file value is the sum of one CRC per 2 MB block. A 5 MB file gives CRC(2 MB)
	            // + CRC(2 MB) + CRC(1 MB), which is not the CRC of the whole file.
	            Crc += CRC32(memory, nRead);
	        }
        }
        catch(IOException e)
        {
        	// After a break or a read error, the sum of the blocks read so far is returned.
        	Globals.log.Write(e.Message);
        }
        finally
        {
	        BinFile.Close();
        }
        return Crc;
    }
}
