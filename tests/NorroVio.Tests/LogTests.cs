/*
 * Tests the static Log: where its file goes, which levels are written, and trimming the file from
 * the top once a write would pass the size limit. The tests also check the Profiler's timed lines.
 * Each test calls Log.Init with a new temp directory, which moves LogFileName for every later
 * write in the process.
 */
using System;
using System.IO;
using System.Linq;
using NorroVio;
using Xunit;

// Log is one static log for the process: these tests run one after another.
[Collection("Log")]
public class LogTests
{
    static string NewLogDirectory()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void LevelsFilterAndTheFileIsTrimmedFromTheStart()
    {
        string dir = NewLogDirectory();
        Log.Init(Log.LogLevel.Default, 1, dir + "/");
        // The directory was passed with a trailing "/", so both sides end in the platform
        // separator before they are compared.
        Assert.Equal(dir + Path.DirectorySeparatorChar, Path.GetDirectoryName(Log.LogFileName) + Path.DirectorySeparatorChar);
        // At Default level, Default and Minimal writes are kept and a Maximum write is dropped.
        // Write formats its arguments, so "kept {0}" becomes "kept 1".
        Log.Write("kept {0}", 1);
        Log.Write(Log.LogLevel.Maximum, "dropped");
        Log.Write(Log.LogLevel.Minimal, "minimal");
        string text = File.ReadAllText(Log.LogFileName);
        Assert.Contains("Logging ENABLED", text);
        Assert.Contains("]: kept 1", text);
        Assert.Contains("]: minimal", text);
        Assert.DoesNotContain("dropped", text);

        // Filled to just under 1 MB: the next row drops the oldest lines, as many as it needs.
        File.AppendAllText(Log.LogFileName, new string('p', 1024 * 1024 - 6 - (int)new FileInfo(Log.LogFileName).Length) + "\n");
        // The first line is saved so the test can show it is gone after trimming.
        string first = File.ReadLines(Log.LogFileName).First();
        Log.Write("last row");
        string[] lines = File.ReadAllLines(Log.LogFileName);
        Assert.True(new FileInfo(Log.LogFileName).Length <= 1024 * 1024);
        Assert.NotEqual(first, lines[0]);
        // Dropping the oldest lines frees enough room, so the earlier "kept 1" line survives and
        // the new row is last.
        Assert.Contains(lines, l => l.EndsWith("]: kept 1"));
        Assert.EndsWith("]: last row", lines.Last());
    }

    [Fact]
    public void ProfilerLogsTheTimeOfEachStep()
    {
        Log.Init(Log.LogLevel.Default, 0, NewLogDirectory());
        Profiler p = new Profiler();
        p.Write("step {0}", "one");
        // A Profiler line shows the elapsed milliseconds with two decimals, then " - " and the
        // formatted text.
        Assert.Matches(@"\]:\s+\d+\.\d\dms - step one", File.ReadAllText(Log.LogFileName));
    }
}
