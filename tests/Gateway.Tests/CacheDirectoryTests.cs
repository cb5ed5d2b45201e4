/*
 * xUnit tests for the cache-directory data source and piCacheFiles. Each test runs in a fresh temp
 * folder set as the data path, with a new environment whose stable count is 1. Thread.Sleep
 * between writes gives files distinct creation times, which decide their order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using bralaVo;
using Xunit;

public class CacheDirectoryTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, created here and
    /// deleted in Dispose.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "cache-tests-" + Guid.NewGuid().ToString("N"));

    public CacheDirectoryTests()
    {
        Directory.CreateDirectory(dir);
        piFiles.PATH_DATA = dir + "/";
        // The numbers of checkInput calls in the first test depend on this stable count.
        piEnvironment.environment = new piEnvironment { stableCount = 1 };
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    piDataSourceCacheDirectory source(string path)
    {
        piDataSourceCacheDirectory s = new piDataSourceCacheDirectory { cacheDirectory = path };
        // checkCacheDir runs after init so that exists reflects the folder.
        s.init("test");
        s.checkCacheDir();
        return s;
    }

    [Fact]
    public void StableBatchIsHandedOnOldestFirstDeletedOnAcceptAndBackToMonitoringOnPending()
    {
        string cache = Directory.CreateDirectory(Path.Combine(dir, "cache")).FullName;
        // the older file sorts last by name: the order must come from creation time; a stem of
        // seven characters is searched by its first three
        File.WriteAllText(Path.Combine(cache, "zulu_run_0002.id"), "{\"n\":1}");
        // Keeps the two creation times apart so that the oldest-first order is certain.
        Thread.Sleep(50);
        File.WriteAllText(Path.Combine(cache, "alf0001.id"), "{\"n\":2}");
        piDataSourceCacheDirectory s = source(cache);
        s.journaling = piDataSource.journalingType.ALL;
        s.journalPath = Path.Combine(dir, "journal.txt");
        List<string> handed = new List<string>();
        int answer = piDataSource.acceptResultType.ACCEPTED;
        s.fileHandler = (id, data) => { handed.Add(id + "=" + data); return new piPackage { generalResult = answer }; };

        // Four polls hand on only the older file, and the accepted file is deleted.
        for (int i = 0; i < 4; i++)
            s.checkInput("test");
        Assert.Equal(new[] { "zulu_run_0002={\"n\":1}" }, handed);
        Assert.False(File.Exists(Path.Combine(cache, "zulu_run_0002.id")));

        // A PENDING answer leaves the file on disk.
        answer = piDataSource.acceptResultType.PENDING;
        s.checkInput("test");
        Assert.Equal(new[] { "zulu_run_0002={\"n\":1}", "alf0001={\"n\":2}" }, handed);
        Assert.True(File.Exists(Path.Combine(cache, "alf0001.id")));

        // back to monitoring: the pending file waits for a stable batch again before it is retried
        answer = piDataSource.acceptResultType.ACCEPTED;
        // After a pending answer, two polls hand on nothing and the third one does.
        s.checkInput("test");
        s.checkInput("test");
        Assert.Equal(2, handed.Count);
        s.checkInput("test");
        Assert.Equal(3, handed.Count);
        Assert.Equal("alf0001={\"n\":2}", handed[2]);
        Assert.Empty(Directory.GetFiles(cache, "*.id"));
        // Journaling ALL writes one line for each of the three hand-ons.
        Assert.Equal(3, File.ReadAllLines(s.journalPath).Length);
    }

    [Fact]
    public void SettingsRoundTripThroughXml()
    {
        piDataSourceCacheDirectory s = new piDataSourceCacheDirectory { cacheDirectory = Path.Combine(dir, "x"), fileType = piFileType.BINARY };
        XmlDocument xd = new XmlDocument();
        XmlNode xn = xd.AppendChild(xd.CreateElement("dataSource"));
        s.ToXML(ref xd, ref xn);

        piDataSourceCacheDirectory back = new piDataSourceCacheDirectory();
        back.FromXML(xd.DocumentElement);
        Assert.Equal(s.cacheDirectory, back.cacheDirectory);
        // The file type comes back as the same static instance, not a copy.
        Assert.Same(piFileType.BINARY, back.fileType);

        xd.DocumentElement[piDataSourceCacheDirectory.ITEM_FILE_TYPE].InnerText = "ASCII";
        // A type name that is not known makes FromXML throw ArgumentException.
        Assert.Throws<ArgumentException>(() => back.FromXML(xd.DocumentElement));
    }

    [Fact]
    public void MissingFolderMakesNoPollFail()
    {
        string cache = Path.Combine(dir, "later");
        piDataSourceCacheDirectory s = source(cache);
        // With no folder, polling and clearing must not throw.
        s.checkInput("test");
        s.checkOutput("test");
        s.clearPendingData();
        Assert.False(s.exists);

        Directory.CreateDirectory(cache);
        s.checkCacheDir();
        Assert.True(s.exists);
    }

    [Fact]
    public void PendingCopyWaitsForTheOtherSideAndResultsComeFirstByName()
    {
        piCacheFiles output = new piCacheFiles(new piCacheFiles(dir, false).getOutputDirectory(), false);
        File.WriteAllText(Path.Combine(output.directory, "first0001.id"), "a");
        Thread.Sleep(50);
        File.WriteAllText(Path.Combine(output.directory, "aaaa0002.id"), "b");

        // The oldest .id file, not the first by name, is moved to .pending. No second copy is made
        // while one is pending.
        Assert.True(output.copyPending());
        Assert.Equal("a", File.ReadAllText(Path.Combine(output.directory, "first0001.pending")));
        Assert.False(File.Exists(Path.Combine(output.directory, "first0001.id")));
        Assert.False(output.copyPending());
        Assert.True(output.PendingLockCheck());
        output.clearPending();
        Assert.False(output.PendingLockCheck());
        Assert.True(output.copyPending());
        Assert.True(File.Exists(Path.Combine(output.directory, "aaaa0002.pending")));

        // The first result by name is read trimmed, so a.result gives 3. No result or an
        // unparsable one gives 0, as c.result does, while it still counts as existing.
        Assert.Equal(0, output.ResultsFirstInt());
        File.WriteAllText(Path.Combine(output.directory, "b.result"), "7");
        File.WriteAllText(Path.Combine(output.directory, "a.result"), " 3\n");
        File.WriteAllText(Path.Combine(output.directory, "c.result"), "x");
        Assert.Equal(3, output.ResultsFirstInt());
        output.ResultsDeleteFirst();
        Assert.Equal(7, output.ResultsFirstInt());
        output.ResultsDeleteFirst();
        Assert.True(output.resultsExist());
        Assert.Equal(0, output.ResultsFirstInt());
        output.clearResults();
        Assert.False(output.resultsExist());

        // the source's output side, polled: a pending copy, its result, the other side's delete, the next copy
        output.clearPending();
        piDataSourceCacheDirectory s = source(dir);
        File.WriteAllText(Path.Combine(output.directory, "alpha_batch_0001.id"), "c");
        Thread.Sleep(50);
        File.WriteAllText(Path.Combine(output.directory, "beta_batch_0002.id"), "d");
        s.checkOutput("test");
        s.checkOutput("test");
        Assert.True(File.Exists(Path.Combine(output.directory, "alpha_batch_0001.pending")));
        File.WriteAllText(Path.Combine(output.directory, "r1.result"), "1");
        // The result is read into pendingResult and its file is deleted.
        s.checkOutput("test");
        Assert.Equal(1, s.pendingResult);
        Assert.False(output.resultsExist());
        s.checkOutput("test");
        // The second file stays .id while the first copy is still pending.
        Assert.True(File.Exists(Path.Combine(output.directory, "beta_batch_0002.id")));
        // the pending copy stays locked and another result comes: it is read once the wait times out
        File.WriteAllText(Path.Combine(output.directory, "r2.result"), "2");
        // Polls about every half second for up to 15 s, until the wait times out and the new
        // result is read.
        Assert.True(SpinWait.SpinUntil(() => { s.checkOutput("test"); Thread.Sleep(500); return s.pendingResult == 2; }, 15000));
        // Deleting the .pending file stands for the other side taking it, and the next copy then
        // follows.
        File.Delete(Path.Combine(output.directory, "alpha_batch_0001.pending"));
        s.checkOutput("test");
        s.checkOutput("test");
        Assert.True(File.Exists(Path.Combine(output.directory, "beta_batch_0002.pending")));
    }
}
