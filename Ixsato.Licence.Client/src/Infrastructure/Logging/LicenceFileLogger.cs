/*
 * Takes log calls from any thread, filters them by a minimum level, and passes them through a
 * bounded queue to one background thread that appends them to a local text file in batches.
 * Callers only enqueue. The writer thread drains the queue, groups entries in a private buffer and
 * writes each entry as one line, working out the file name again for each entry. Dispose stops new
 * entries and lets the writer drain what is already queued. The static factory holds one shared
 * instance from Initialize until Shutdown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Infrastructure.Logging;

namespace Ixsato.Licence.Client.Infrastructure.Storage;

/// <summary>
/// Enqueue runs on caller threads and ProcessQueue on _writerThread; WriteEntry is called from
/// ProcessQueue alone, so the batch buffer is touched by one thread only.
/// </summary>
public sealed class LicenceLogger : ILicenceLogger, IDisposable
{
    /// <summary>
    /// Bounded by MaxQueueSize; when it is full, Enqueue waits up to EnqueueTimeoutMs and then
    /// drops the oldest entry.
    /// </summary>
    private readonly BlockingCollection<LogEntry> _queue;
    private readonly Thread _writerThread;
    private readonly string _logDirectory;
    private readonly int _appId;
    /// <summary>
    /// Set once by InitializeMutexName before the writer thread is named, and read only for that
    /// thread name and by GetMutexName.
    /// </summary>
    private string _mutexName;
    private readonly LicenceLoggerSettings _settings;
    private readonly string _verboseTriggerPath;
    /// <summary>
    /// Volatile because Enqueue and ProcessQueue read it on other threads while Dispose sets it.
    /// </summary>
    private volatile bool _disposed;
    private volatile bool _isWriting;
    /// <summary>
    /// Checked when an entry is enqueued, so raising it later does not remove entries that are
    /// already queued.
    /// </summary>
    private LogLevel _minimumLevel;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first CleanupOldFiles call always runs its pass.
    /// </summary>
    private DateTime _lastCleanup;

    public LogLevel MinimumLevel
    {
        get => _minimumLevel;
        set => _minimumLevel = value;
    }
    /// <summary>
    /// True for Debug and for any level whose enum value is lower.
    /// </summary>
    public bool IsVerbose => _minimumLevel <= LogLevel.Debug;

    public string CurrentLogFilePath
    {
        get
        {
            // The pattern is expanded again on every write, so a {timestamp} placeholder gives a
            // new file name each second, and {0} the day's date.
            var pattern = string.Format(_settings.LogFilePattern
                .Replace("{appId}", _appId.ToString())
                .Replace("{version}", _settings.Version)
                .Replace("{timestamp}", DateTime.UtcNow.ToString("yyyyMMdd_HHmmss"))
                .Replace("{user}", Environment.UserName ?? "unknown"), DateTime.UtcNow);
            // A rooted pattern replaces _logDirectory altogether, because Path.Combine keeps only
            // the last rooted part.
            return Path.Combine(_logDirectory, pattern);
        }
    }

    public LicenceLogger(int appId = 0, LicenceLoggerSettings? settings = null)
    {
        _appId = appId;
        _settings = settings ?? LicenceLoggerSettings.Default;
        // A null LogDirectory falls back to the licence manager's logs folder.
        _logDirectory = _settings.LogDirectory ?? LicenceManager.LogsDirectoryPath;
        _minimumLevel = _settings.MinimumLevel;
        // Must run before the thread is created, because the thread name reads _mutexName.
        InitializeMutexName();
        // BlockingCollection throws ArgumentOutOfRangeException for a MaxQueueSize below one.
        _queue = new BlockingCollection<LogEntry>(_settings.MaxQueueSize);
        _verboseTriggerPath = Path.Combine(
            Path.GetDirectoryName(_settings.LogDirectory) ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Settings", ".enable_verbose_debug");

        // A background thread does not keep the process alive, so entries still queued at exit are
        // lost unless Dispose lets the writer finish first.
        _writerThread = new Thread(ProcessQueue)
        {
            IsBackground = true,
            Name = $"Licence-{appId}-{_mutexName}",
            Priority = ThreadPriority.BelowNormal
        };
        _writerThread.Start();
    }

    private void InitializeMutexName()
    {
        string computerName;
        string osVersion;
        lock (typeof(LicenceLogger))
        {
            computerName = Environment.MachineName;
            osVersion = Environment.OSVersion.ToString();
        }

        var hash = 0;
        foreach (char c in computerName + osVersion)
        {
            // Shifts the value left by five, ORs in the value shifted right by 27, then adds the
            // character code; int arithmetic wraps, so the result may be negative. For the
            // one-character input "A" (65) the result is 65.
            hash = ((hash << 5) | (hash >> 27)) + c;
        }

        // The name stays the same for one user on one machine and OS version across runs.
        _mutexName = $"{Environment.UserName}-{hash}";
    }

    public string GetMutexName()
    {
        return _mutexName;
    }

    public void Debug(string message, string? context = null)
    {
        Enqueue(LogLevel.Debug, message, null, context);
    }

    public void Info(string message, string? context = null)
    {
        Enqueue(LogLevel.Info, message, null, context);
    }

    public void Warn(string message, Exception? exception = null, string? context = null)
    {
        Enqueue(LogLevel.Warn, message, exception, context);
    }

    public void Error(string message, Exception? exception = null, string? context = null)
    {
        Enqueue(LogLevel.Error, message, exception, context);
    }

    public void Flush()
    {
        // Wait for queue to drain
        var sw = System.Diagnostics.Stopwatch.StartNew();
        // Returns once the writer has taken every entry from the queue or FlushTimeoutMs has
        // passed; nothing marks a timeout.
        while (_queue.Count > 0 && sw.ElapsedMilliseconds < _settings.FlushTimeoutMs)
        {
            Thread.Sleep(50);
        }
    }

    private void Enqueue(LogLevel level, string message, Exception? exception, string? context, string? caller = null)
    {
        if (_disposed) return;

        if (level < _minimumLevel) return;

        try
        {
            // Blocks the caller for up to EnqueueTimeoutMs while the queue is full.
            if (!_queue.TryAdd(new LogEntry
            {
                Timestamp = DateTime.UtcNow,
                Level = level,
                Message = message,
                Exception = exception,
                Context = context,
                Caller = caller
            }, _settings.EnqueueTimeoutMs))
            {
                // Queue full — drop oldest entry and retry
                if (_queue.TryTake(out _))
                {
                    // This retry does not wait; if another caller fills the freed slot first, this
                    // entry is lost and the failed add is ignored.
                    _queue.TryAdd(new LogEntry
                    {
                        Timestamp = DateTime.UtcNow,
                        Level = level,
                        Message = message,
                        Exception = exception,
                        Context = context,
                        Caller = caller
                    });
                }
            }
        }
        catch (InvalidOperationException)
        {
            // Dispose ran after the check above (adding completed, or the queue disposed): the
            // entry is dropped, as one logged after Dispose is.
        }
    }

    private void ProcessQueue()
    {
        var buffer = new List<LogEntry>();
        var lastWrite = DateTime.UtcNow;

        // After Dispose, the loop goes on until the queue is empty, so entries accepted before
        // Dispose are still taken.
        while (!_disposed || _queue.Count > 0)
        {
            try
            {
                // The take times out after FlushIntervalMs so a part-filled buffer is still
                // written when traffic stops.
                if (!_queue.TryTake(out var entry, _settings.FlushIntervalMs))
                {
                    // When nothing new arrives, the buffer is written once the interval since the
                    // last write has passed; the timed take has usually waited that long already.
                    if (buffer.Count > 0 && (DateTime.UtcNow - lastWrite).TotalMilliseconds >= _settings.FlushIntervalMs)
                    {
                        // The buffer is copied and cleared before writing, so if WriteEntry
                        // throws, the entries after the failing one are dropped and none is
                        // written twice.
                        var pending = buffer.ToArray();
                        buffer.Clear();
                        foreach (var buffered in pending) WriteEntry(buffered);
                        lastWrite = DateTime.UtcNow;
                    }
                    continue;
                }

                buffer.Add(entry!);

                // A batch is written when it reaches BufferSize or FlushIntervalMs after the last
                // write, whichever comes first.
                if (buffer.Count >= _settings.BufferSize || (DateTime.UtcNow - lastWrite).TotalMilliseconds >= _settings.FlushIntervalMs)
                {
                    var pending = buffer.ToArray();
                    buffer.Clear();
                    foreach (var buffered in pending) WriteEntry(buffered);
                    lastWrite = DateTime.UtcNow;
                }
            }
            catch
            {
                // Swallow — never crash the host
            }
        }

        // Final flush
        try
        {
            // Entries still in the buffer when the loop ends are written here; the first failure
            // drops the rest.
            foreach (var buffered in buffer) WriteEntry(buffered);
        }
        catch
        {
            // Swallow — never crash the host
        }
    }

    private void WriteEntry(LogEntry entry)
    {
        var entryText = new StringBuilder();
        // Timestamps come from UtcNow, so the round-trip form ends in Z and the second stamp shows
        // the same instant in local time.
        entryText.Append(entry.Timestamp.ToUniversalTime().ToString("o"));
        entryText.Append(" ");
        entryText.Append(entry.Timestamp.ToLocalTime().ToString("HH:mm:ss.fff"));
        entryText.Append(" [");
        entryText.Append(entry.Level.ToString());
        entryText.Append("] ");

        if (entry.Context != null)
        {
            entryText.Append("(");
            entryText.Append(entry.Context);
            entryText.Append(") ");
        }

        if (entry.Caller != null)
        {
            entryText.Append("[");
            entryText.Append(entry.Caller);
            entryText.Append("] ");
        }

        entryText.Append(entry.Message);

        if (entry.Exception != null)
        {
            entryText.Append(" | Exception: ");
            entryText.Append(entry.Exception.GetType().FullName);
            entryText.Append(": ");
            entryText.Append(entry.Exception.Message);
            var stack = entry.Exception.StackTrace;
            if (!string.IsNullOrEmpty(stack))
            {
                // Keep stack trace compact
                var lines = stack.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                entryText.Append(" | ");
                // Only the first five non-empty stack lines are kept, joined with " | " so the
                // stack adds no line breaks.
                entryText.Append(string.Join(" | ", lines.Take(5)));
            }
        }

        var filePath = CurrentLogFilePath;
        var dir = Path.GetDirectoryName(filePath);
        // Checked for each entry, so a folder deleted while the program runs is created again on
        // the next write.
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir!);
        }

        // Offline guarantee: local files only — never call cloud or remote services
        lock (typeof(LicenceLogger))
        {
            // The file is opened, appended to and closed for each entry, so a new name from the
            // pattern starts a new file with no closing step.
            File.AppendAllText(filePath, entryText.ToString() + Environment.NewLine, Encoding.UTF8);
        }
    }

    private void CleanupOldFiles()
    {
        // Deletes files older than RetentionDays, at most once an hour. A file that cannot be
        // deleted ends the pass early.
        var cutoff = DateTime.UtcNow.AddDays(-_settings.RetentionDays);
        // With RetentionDays 7, a file last written eight days ago is deleted and one written six
        // days ago is kept.
        if ((DateTime.UtcNow - _lastCleanup).TotalHours < 1)
            return; // Run cleanup at most once per hour

        // Set before the pass, so a pass that throws still waits an hour before the next try.
        _lastCleanup = DateTime.UtcNow;
        try
        {
            var directory = new DirectoryInfo(_logDirectory);
            // Every file at the top level of the log folder is a candidate, whatever its name or
            // extension.
            foreach (var file in directory.GetFiles("*.*", SearchOption.TopDirectoryOnly))
            {
                if (file.LastWriteTimeUtc < cutoff)
                {
                    file.Delete();
                }
            }
        }
        catch
        {
            // Cleanup is best-effort; never crash the host
        }
    }

    /// <summary>
    /// Join waits at most one second; entries not yet written by then may be lost. A writer thread
    /// still running then keeps reading the queue, so the queue is left undisposed under it.
    /// </summary>
    public void Dispose()
    {
        // Set before CompleteAdding, so Enqueue stops adding and the writer loop can end once the
        // queue is empty.
        _disposed = true;
        var writerEnded = true;
        try
        {
            // Completing the queue makes the writer's timed take return at once on an empty queue
            // instead of waiting out FlushIntervalMs.
            _queue.CompleteAdding();
            writerEnded = _writerThread?.Join(1000) ?? true;
        }
        catch
        {
            // Swallow
        }
        if (writerEnded)
            _queue.Dispose();
    }

    /// <summary>
    /// Holds one log call from Enqueue to WriteEntry; a null Context or Caller is left out of the
    /// written line.
    /// </summary>
    private class LogEntry
    {
        public DateTime Timestamp { get; set; }
        public LogLevel Level { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string Context { get; set; }
        public string Caller { get; set; }
    }
}

public static class LicenceLoggerFactory
{
    /// <summary>
    /// Guards Initialize and Shutdown; Logger and CurrentLogFilePath read _logger without taking
    /// it.
    /// </summary>
    private static readonly object _lock = new();
    private static LicenceLogger? _logger;

    /// <summary>
    /// Throws before Initialize has run and again after Shutdown.
    /// </summary>
    public static ILicenceLogger Logger => _logger ?? throw new InvalidOperationException("Logger not initialized. Call LicenceLoggerFactory.Initialize() first.");

    public static string CurrentLogFilePath => _logger?.CurrentLogFilePath ?? throw new InvalidOperationException("Logger not initialized.");

    public static void Initialize(int applicationId, LicenceLoggerSettings? settings = null)
    {
        lock (_lock)
        {
            // A second Initialize is ignored, along with its application id and settings.
            if (_logger != null) return;
            _logger = new LicenceLogger(applicationId, settings);
        }
    }

    public static void Shutdown()
    {
        lock (_lock)
        {
            if (_logger != null)
            {
                // Disposed inside the lock, so a concurrent Initialize waits until the old writer
                // has stopped or its one-second join has run out.
                _logger.Dispose();
                _logger = null;
            }
        }
    }
}
