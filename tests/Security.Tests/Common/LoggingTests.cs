/*
 * Checks the licence file logger: the shared logger set up by LicenceLoggerFactory,
 * LicenceFileLogger instances made directly, size-based rotation, and start-up when its named
 * mutex was left held. Every test logs into its own temporary folder, and DayFile reads the file
 * named applicationId_yyyyMMdd.log for today's local date.
 */
using Ixsato.Licence.Common.Utils.Logging;
using Xunit;

namespace Security.Tests.Common;

/// <summary>
/// Classes in one xUnit collection don't run in parallel, which matters because the factory's
/// logger and the debug environment variable are process-wide.
/// </summary>
[Collection("LicenceLogger")]
public class LoggingTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("licence-log-").FullName;

    public void Dispose()
    {
        // Cleared so later tests start with the quiet logger, which writes errors only.
        Environment.SetEnvironmentVariable("IXSATO_LICENCE_DEBUG", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Uses the local date, so a run that crosses midnight looks for the next day's name.
    /// </summary>
    private string DayFile(string applicationId) => File.ReadAllText(Path.Combine(_dir, $"{applicationId}_{DateTime.Now:yyyyMMdd}.log"));

    [Fact]
    public void VerboseLoggerWritesEachLevelToTheDaysFile()
    {
        // With this variable set, Debug and Info lines are written too.
        Environment.SetEnvironmentVariable("IXSATO_LICENCE_DEBUG", "1");
        var logger = LicenceLoggerFactory.Initialize("VerboseTest", _dir);
        logger.Debug("debug line");
        // The second argument is appended to the application name after a dot.
        logger.Info("info line", "Files");
        logger.Warn("warn line", new IOException("disk full"));
        logger.Error("error line");
        // Flushed before reading so buffered lines reach the file.
        LicenceLoggerFactory.Flush();

        var text = DayFile("VerboseTest");
        Assert.Contains("DEBUG 'VerboseTest' debug line", text);
        Assert.Contains("INFO 'VerboseTest.Files' info line", text);
        Assert.Contains("WARN 'VerboseTest' warn line", text);
        Assert.Contains("System.IO.IOException: disk full", text);
        Assert.Contains("ERROR 'VerboseTest' error line", text);
        LicenceLoggerFactory.Shutdown();
        // After Shutdown the factory holds no logger and the getter throws.
        Assert.Throws<InvalidOperationException>(() => LicenceLoggerFactory.Logger);
    }

    [Fact]
    public void QuietLoggerWritesErrorsOnly()
    {
        // Debug variable unset, so only Error lines are kept.
        var logger = new LicenceFileLogger("QuietTest", _dir);
        using (logger)
        {
            logger.Info("info line");
            logger.Error("error line");
            // Written without a Flush: the writer flushes every FlushIntervalMs.
            var path = Path.Combine(_dir, $"QuietTest_{DateTime.Now:yyyyMMdd}.log");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(path) && DayFile("QuietTest").Contains("error line"), 5000));
        }

        // A line logged after Dispose is dropped, not thrown into the caller.
        logger.Error("late line");
        var text = DayFile("QuietTest");
        Assert.Contains("ERROR 'QuietTest' error line", text);
        Assert.DoesNotContain("info line", text);
        Assert.DoesNotContain("late line", text);
    }

    [Fact]
    public void FullFileIsMovedAsideAndTheDaysFileStartsAgain()
    {
        // A 4096-byte cap with 200 lines forces several moves aside.
        using (var logger = new LicenceFileLogger("RotateTest", new LicenceLoggerSettings { LogDirectory = _dir, MaxFileSizeBytes = 4096 }))
            for (var i = 0; i < 200; i++)
                logger.Error($"error line {i}");

        // Moved-aside files keep the RotateTest_ prefix and .log extension, so this pattern finds
        // them together with today's file.
        var files = Directory.GetFiles(_dir, "RotateTest_*.log");
        Assert.True(files.Length > 1);
        Assert.True(new FileInfo(Path.Combine(_dir, $"RotateTest_{DateTime.Now:yyyyMMdd}.log")).Length < 4096);
        // All 200 lines must appear exactly once across the files.
        Assert.Equal(200, files.Sum(f => File.ReadAllLines(f).Count(l => l.Contains("ERROR 'RotateTest' error line"))));
    }

    [Fact]
    public void LoggerStartsWhenTheLastHolderOfItsMutexEndedWithoutReleasingIt()
    {
        Mutex? left = null;
        // The thread takes the mutex and ends without releasing it, leaving it abandoned; the name
        // is the one used for the AbandonedTest logger.
        var holder = new Thread(() => (left = new Mutex(false, @"Local\Ixsato_Logger_Writer_AbandonedTest")).WaitOne());
        holder.Start();
        holder.Join();

        // Join guarantees left was assigned; the handle is disposed when the block ends.
        using (left)
        using (var logger = new LicenceFileLogger("AbandonedTest", _dir))
        {
            logger.Error("error line");
            logger.Flush();
            Assert.Contains("ERROR 'AbandonedTest' error line", DayFile("AbandonedTest"));
        }
    }
}
