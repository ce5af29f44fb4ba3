/*
 * Drives the licence, token, API-key and proxy file classes against a temporary folder. Each test
 * writes through one instance and checks that another instance on the same path reads the same
 * values back. Some reads happen on a fresh instance, others after the reader's file watcher
 * raises Changed. Eventually polls a condition every 20 ms for up to five seconds, and Settles
 * builds on it to wait until an event counter holds still across a 300 ms pause. Tests that start
 * a watcher stop it after their assertions, before Dispose deletes the folder.
 */
using System.Runtime.Serialization.Formatters.Binary;
using Ixsato.Licence.Common.Licence;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Models;
using Xunit;

namespace Security.Tests.Common;

public class LicenceFilesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own folder and
    /// same-named files never collide across tests.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("licence-files-").FullName;

    /// <summary>
    /// Recursive delete, so subfolders such as Licences are removed too.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    private static bool Eventually(Func<bool> condition)
    {
        // The condition is checked before the deadline, so it always gets at least one try; false
        // comes back only once it still fails after five seconds. A condition that turns true on
        // the third check returns after about 40 ms.
        for (var end = DateTime.UtcNow.AddSeconds(5); !condition(); Thread.Sleep(20))
            if (DateTime.UtcNow > end)
                return false;
        return true;
    }

    // Late watcher events of a write may still come in; endless events (a watcher that fires on its own reads) never settle.
    private static bool Settles(Func<int> count) => Eventually(() =>
    {
        // Equal counts before and after the pause mean no event arrived in that window; a counter
        // still rising after five seconds of retries fails.
        var seen = count();
        Thread.Sleep(300);
        return count() == seen;
    });

    [Fact]
    public void LicenceFileSavedByOneInstanceIsReadBackByTheOneWatchingIt()
    {
        // The Licences subfolder doesn't exist yet, so the first Save has to succeed without it.
        var path = Path.Combine(_dir, "Licences", "licence.lic");
        var writer = new LicenceFile(path, new object());
        Assert.False(writer.FileWatcherIsStarted);
        writer.UserId = "user-1";
        writer.LicenceBuffer = [1, 2, 3];
        writer.Save();
        // The watcher is off after construction and on after the first Save.
        Assert.True(writer.FileWatcherIsStarted);

        // The reader never calls StartFileWatcher; the assertion below depends on it seeing the
        // second save anyway.
        var reader = new LicenceFile(path, new object());
        var changed = 0;
        // Interlocked, since the handler may run on a thread other than the test's.
        reader.Changed += (_, _) => Interlocked.Increment(ref changed);
        writer.LicenceBuffer = [4, 5, 6, 7];
        writer.Save();

        // UserId was set only before the first save, so it must survive the second; the list
        // pattern needs exactly these four elements in this order.
        Assert.True(Eventually(() => changed > 0 && reader.UserId == "user-1" && reader.LicenceBuffer is [4, 5, 6, 7]));
        Assert.True(Settles(() => changed));
        writer.StopFileWatcher();
        reader.StopFileWatcher();
    }

    [Fact]
    public void TokenFileWrittenByOneInstanceIsReadEncryptedByAnother()
    {
        var path = Path.Combine(_dir, "token.dat");
        // Passes null for the second constructor argument.
        var first = new TokenFile(path, null!);
        first.Token = new Token("user-1", "user@example.org", new DateTime(2030, 1, 2), true, [9, 8, 7]);
        first.TokenType = TokenType.Web;
        first.TokenState = TokenState.Disconnected;

        var second = new TokenFile(path, null!);
        // A new instance reads what the first instance's property setters wrote, with no Save
        // call.
        Assert.Equal(("user-1", "user@example.org", TokenType.Web, TokenState.Disconnected), (second.Token.UserId, second.Token.UserMail, second.TokenType, second.TokenState));
        Assert.Equal([9, 8, 7], second.Token.PrivateToken);
        // The file read as text must not contain the user id in clear.
        Assert.DoesNotContain("user-1", File.ReadAllText(path));

        using var changed = new ManualResetEventSlim();
        second.Changed += (_, _) => changed.Set();
        second.StartFileWatcher();
        first.TokenState = TokenState.Connected;
        // Waits up to 5 s for the watcher to report the setter's write.
        Assert.True(changed.Wait(5000));
        Assert.Equal(TokenState.Connected, second.TokenState);
        second.StopFileWatcher();
    }

    [Fact]
    public void EmptyTokenFileReadsAsNoTokenAndStaysWritableFromAnotherThread()
    {
        var path = Path.Combine(_dir, "empty-token.dat");
        // A zero-length file, not a missing one.
        File.WriteAllBytes(path, []);
        var reader = new TokenFile(path, null!);
        Assert.Null(reader.Token);

        // Written from a worker thread through a new instance; a write that hangs fails after 5 s
        // instead of blocking the test.
        var write = Task.Run(() => new TokenFile(path, null!).TokenType = TokenType.StandAlone);
        Assert.True(write.Wait(5000));
        // The reader picks up the other instance's write without any watcher started.
        Assert.Equal(TokenType.StandAlone, reader.TokenType);
    }

    [Fact]
    public void ApiKeyFileReadsTheKeyPutInItsPlace()
    {
        var path = Path.Combine(_dir, "apikey.dat");
        var file = new ApiKeyFile(path, new object());
        var changed = 0;
        file.Changed += (_, _) => Interlocked.Increment(ref changed);

        // Copied into place as a loaded API-key file is; the watcher's read waits for the copy to end.
        using (var stream = File.Create(path + ".export"))
            new BinaryFormatter().Serialize(stream, new ApiKey { Name = "build-server", ApiKeyData = "k-123" });
        // The content is serialized into a side file first, so the watched path is created only by
        // this copy.
        File.Copy(path + ".export", path);

        Assert.True(Eventually(() => changed > 0));
        // Name and ApiKey come from the serialized object's Name and ApiKeyData.
        Assert.Equal(("build-server", "k-123"), (file.Name, file.ApiKey));
        Assert.True(Settles(() => changed));
        file.StopFileWatcher();
    }

    [Fact]
    public void ProxySettingsAreKeptEncryptedInTheProxyFileAndNeedServerAndPort()
    {
        var path = Path.Combine(_dir, "proxy.dat");
        var settings = new ProxySettings("proxy.example.org", "3128", "login", "secret");
        // Each initializer setter writes the file; the instance itself is discarded.
        _ = new ProxyFile(path, null!) { Server = settings.Server, Port = settings.Port, Login = settings.Login, Password = settings.Password };

        var again = new ProxyFile(path, null!);
        Assert.Equal(("proxy.example.org", "3128", "login", "secret"), (again.Server, again.Port, again.Login, again.Password));
        Assert.DoesNotContain("secret", File.ReadAllText(path));

        // Two-argument constructor with a blank port; the exception names Port as its parameter.
        var error = Assert.Throws<ArgumentException>(() => new ProxySettings("proxy.example.org", " "));
        Assert.Equal("Port", error.ParamName);
    }

    [Fact]
    public void ProxyFileWatchedByAnotherInstanceRaisesChangedForEachSave()
    {
        var path = Path.Combine(_dir, "proxy.dat");
        var writer = new ProxyFile(path, null!);
        // Only this instance watches; the writer instance just writes.
        var watcher = new ProxyFile(path, new object());
        using var changed = new ManualResetEventSlim();
        watcher.Changed += (_, _) => changed.Set();
        watcher.StartFileWatcher();

        // Twenty saves, 9000 through 9019, so the last value read back is 9019.
        for (var port = 9000; port < 9020; port++)
        {
            Thread.Sleep(50); // late events of the last save come in before the reset
            changed.Reset();
            // A save is refused while the watcher still reads the last one; it is tried again.
            while (true)
                try { writer.Port = port.ToString(); break; }
                catch (IOException) { Thread.Sleep(20); }
            // Each save must raise Changed at least once within 5 s.
            Assert.True(changed.Wait(5000), $"no Changed for port {port}");
        }
        Assert.Equal("9019", watcher.Port);
        watcher.StopFileWatcher();
    }
}
