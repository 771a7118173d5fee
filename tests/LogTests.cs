/*
 * Checks the CLog file format. Every entry line is a 24-hour time, a tab and the text, Begin adds
 * to an existing file instead of replacing it, and Truncate empties the file once its dialog is
 * answered Yes.
 */
using System;
using System.IO;
using Xunit;

public class LogTests {
	[Fact]
	public void WriteUsesTwentyFourHourClock() {
		// A zone where it is now 13 o'clock, so a 12-hour clock would print 01
		int offset = (13 + 24 - DateTime.UtcNow.Hour) % 24;
		// Folds the offset into the -10 to 14 range of real zones; for example, at 20 UTC the
		// offset is (13+24-20)%24 = 17, which becomes -7, and 20-7 gives 13.
		if (offset > 14)
			offset -= 24;
		string oldTz = Environment.GetEnvironmentVariable("TZ");
		// The Etc/GMT zone names invert the sign, so an offset of -7 becomes Etc/GMT+7.
		Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
		// Without this, cached local-zone data would keep the old TZ for the log's timestamps.
		TimeZoneInfo.ClearCachedData();
		string file = Path.Combine(TestApp.NewFolder(), "t.log");
		try {
			CLog log = new CLog();
			log.Begin(file, "title");
			log.Write("entry");
			log.End();
		} finally {
			Environment.SetEnvironmentVariable("TZ", oldTz);
			TimeZoneInfo.ClearCachedData();
		}
		string[] lines = File.ReadAllLines(file);
		Assert.StartsWith("13:", lines[1]);
		Assert.EndsWith("\tentry", lines[1]);
	}

	[Fact]
	public void BeginAppendsAndTruncateEmptiesTheLog() {
		TestApp.Start();
		string file = Path.Combine(TestApp.NewFolder(), "t.log");
		File.WriteAllText(file, "old\n");
		CLog log = new CLog();
		log.Begin(file, "title");
		log.Write("entry");
		string[] lines = File.ReadAllLines(file);
		Assert.Equal("old", lines[0]);
		Assert.EndsWith("\ttitle", lines[1]);
		// The old line stays first and the title line second, so the entry is the third line.
		Assert.Matches("^[0-2][0-9]:[0-5][0-9]:[0-5][0-9]\tentry$", lines[2]);

		TestApp.Answer(null, "Yes");
		log.Truncate();
		log.Write("after");
		log.End();
		lines = File.ReadAllLines(file);
		Assert.Single(lines);
		Assert.EndsWith("\tafter", lines[0]);
	}
}
