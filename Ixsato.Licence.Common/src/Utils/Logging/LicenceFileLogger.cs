using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Ixsato.Licence.Database.FileOperations;

namespace Ixsato.Licence.Common.Utils.Logging;

/// <summary>
/// Dateibasierter Logger mit asynchronem Writer-Thread.
/// Log-Aufrufe befüllen nur eine Queue – der Writer-Thread schreibt seriell in die Datei.
/// Kein Mutex oder File-Lock im Aufrufer-Thread ⇒ deadlock-sicher.
/// Log-Level: Nur Errors werden immer geloggt. Debug + Info nur wenn verbose.
/// Verbose wird über die Umgebungsvariable IXSATO_LICENCE_DEBUG gesteuert.
/// Tägliche Rotation + Größenbegrenzung. Alte Dateien werden automatisch bereinigt.
/// Jede Zeile: Prozess-ID | Threadname | ThreadId | Zeitstempel | Level 'AppId.Context' Message
/// PID zusammen mit ThreadId ermöglicht die geordnete Überlagerung von parallel arbeitenden Sessions
/// mehrerer Prozesse.
/// </summary>
public sealed class LicenceFileLogger : ILicenceLogger, IDisposable
{
    /// <summary>
    /// Read once per process; every formatted line starts with this PID so lines from several
    /// processes sharing a file can be told apart.
    /// </summary>
    private static readonly int CurrentPid = Process.GetCurrentProcess().Id;

    private readonly string _applicationId;
    private readonly string _logDirectory;
    private readonly LicenceLoggerSettings _settings;

    /// <summary>
    /// Unbounded queue: MaxQueueSize is not applied here, so TryAdd only fails after CompleteAdding
    /// has been called.
    /// </summary>
    private readonly BlockingCollection<LogEntry> _logQueue = new(new ConcurrentQueue<LogEntry>());
    private readonly Thread _writerThread;
    private readonly object _fileLock = new();
    /// <summary>
    /// Shared by the startup header, LogLoadedAssemblies and OnAssemblyLoad so each assembly name
    /// is listed once per logger, compared case-insensitively.
    /// </summary>
    private readonly HashSet<string> _loggedAssemblies = new(StringComparer.OrdinalIgnoreCase);
    private readonly Mutex _logMutex;
    private StreamWriter? _currentWriter;
    private string? _currentFilePath;
    private DateTime _currentFileDate;
    private long _currentFileSize;
    private bool _disposed;
    private bool _isVerbose;
    private LogLevel _minimumLevel = LogLevel.Error;

    /// <summary>
    /// Erstellt einen neuen Collective-Logger mit Default-Einstellungen.
    /// </summary>
    /// <param name="applicationId">Eindeutige Anwendungs-ID (z.B. "LicenceCollector"), wird im Dateinamen verwendet.</param>
    /// <param name="logDirectory">Optionales Log-Verzeichnis. Wenn null, wird Default-Verzeichnis verwendet.</param>
    public LicenceFileLogger(string applicationId, string? logDirectory = null) : this(applicationId, new LicenceLoggerSettings { LogDirectory = logDirectory ?? LicenceLoggerSettings.Default.LogDirectory }) { }

    /// <summary>
    /// Erstellt einen neuen Collective-Logger mit benutzerdefinierten Einstellungen.
    /// </summary>
    /// <param name="applicationId">Eindeutige Anwendungs-ID (z.B. "LicenceCollector"), wird im Dateinamen verwendet.</param>
    /// <param name="settings">Konfiguration: Dateigröße, Retentiontage, Flush-Intervall etc.</param>
    public LicenceFileLogger(string applicationId, LicenceLoggerSettings settings)
    {
        _applicationId = applicationId;
        _settings = settings;
        // When settings give no directory, logs go under LocalApplicationData/IXSATO/Logs.
        _logDirectory = settings.LogDirectory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXSATO", "Logs");

        // Mutex für Multiprozess-Singleton; the writer thread takes it (see WriterLoop).
        var mutexName = $@"Local\Ixsato_Logger_Writer_{applicationId}";
        // The mutex name includes the application id, so only processes using the same id contend
        // for it.
        _logMutex = new Mutex(false, mutexName);

        _isVerbose = CheckVerboseMode();

        EnsureLogDirectoryExists();

        // Subscribed before the writer thread starts; entries queued now are held in the queue
        // until the writer begins taking.
        AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;

        var logDir = _logDirectory!;
        var pattern = settings.LogFilePattern.Replace("{AppId}", applicationId);
        // Turns the file pattern into a search pattern, e.g. "{AppId}_{Date}.log" with id "Col"
        // becomes "Col_*.log".
        var searchPattern = pattern.Replace("{Date}", "*");
        var defaultLogFile = Path.Combine(logDir, searchPattern);
        FileOperationWatcher.CollectiveLogFilePath = defaultLogFile;

        // A background thread, so a process that never calls Shutdown can still exit; Dispose
        // completes the queue and lets the loop drain it.
        _writerThread = new Thread(WriterLoop)
                        {
                            Name = $"LicenceFileLogger_Writer_{applicationId}",
                            IsBackground = true
                        };
        _writerThread.Start();

        // Runs after the writer thread has started; the file lock keeps the writer and this call
        // from using the day's file at the same time.
        WriteStartupHeader();
    }

    /// <summary>
    /// Never changed from Error; filtering actually uses _isVerbose in WriteLogEntry.
    /// </summary>
    public LogLevel MinimumLevel => _minimumLevel;

    /// <summary>
    /// Prüft ob der Logger im verbose-Modus ist.
    /// Verbose wird über die Umgebungsvariable IXSATO_LICENCE_DEBUG gesteuert.
    /// </summary>
    public bool IsVerbose => _isVerbose;

    /// <summary>
    /// Debug-Meldungen loggen. Werden nur geschrieben wenn verbose aktiv ist.
    /// </summary>
    /// <param name="message">Debug-Meldung.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Debug(string message, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Debug, message, null, context, caller);

    /// <summary>
    /// Info-Meldungen loggen. Werden nur geschrieben wenn verbose aktiv ist.
    /// </summary>
    /// <param name="message">Informations-Meldung.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Info(string message, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Info, message, null, context, caller);

    /// <summary>
    /// Warn-Meldungen loggen. Werden nur geschrieben wenn verbose aktiv ist.
    /// </summary>
    /// <param name="message">Warn-Meldung.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Warn(string message, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Warn, message, null, context, caller);

    /// <summary>
    /// Warn-Meldungen mit Exception loggen.
    /// </summary>
    /// <param name="message">Warn-Meldung.</param>
    /// <param name="ex">Optionale Exception.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Warn(string message, Exception ex, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Warn, message, ex, context, caller);

    /// <summary>
    /// Error-Meldungen loggen. Werden immer geschrieben (auch ohne verbose).
    /// </summary>
    /// <param name="message">Error-Meldung.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Error(string message, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Error, message, null, context, caller);

    /// <summary>
    /// Error-Meldungen mit Exception loggen. Werden immer geschrieben (auch ohne verbose).
    /// </summary>
    /// <param name="message">Error-Meldung.</param>
    /// <param name="ex">Optionale Exception.</param>
    /// <param name="context">Optionale Kontextinformation (z.B. Methodenname).</param>
    /// <param name="caller">Automatisch gesetzter Caller (CallerMemberName).</param>
    public void Error(string message, Exception ex, string? context = null, [CallerMemberName] string? caller = null) => EnqueueLog(LogLevel.Error, message, ex, context, caller);

    /// <summary>
    /// Flush erzwingt das Schreiben der gepufferten Log-Einträge in die Datei.
    /// </summary>
    public void Flush()
    {
        var flushEntry = new LogEntry
                         {
                             Timestamp = DateTime.Now,
                             Level = LogLevel.Info,
                             Message = "",
                             IsFlushSignal = true
                         };
        // The writer skips flush signals; the actual flush is the direct FlushWriter call below,
        // which runs on the caller's thread under the file lock once the writer has taken the
        // signal, so every entry queued before it has been written.
        _logQueue.TryAdd(flushEntry);
        SpinWait.SpinUntil(() => !_logQueue.Contains(flushEntry), TimeSpan.FromSeconds(5));
        lock (_fileLock)
            FlushWriter();
    }

    /// <summary>
    /// Loggt alle beim Start bereits geladenen Assemblies mit Version, PEVersion und Location.
    /// Wird einmalig beim Startup aufgerufen. Neu geladene Assemblies werden über <see cref="OnAssemblyLoad" /> geloggt.
    /// </summary>
    public void LogLoadedAssemblies()
    {
        var headerEntry = new LogEntry
                          {
                              Timestamp = DateTime.Now,
                              Level = LogLevel.Error,
                              Message = "--- Loaded Assemblies ---",
                              Context = "",
                              Caller = "LogLoadedAssemblies",
                              ThreadId = Thread.CurrentThread.ManagedThreadId
                          };
        // Header and footer are formatted here and queued as raw lines, so they keep the timestamp
        // of this call rather than that of the write.
        EnqueueRawMessage(FormatLogEntry(headerEntry));

        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        var sorted = assemblies.Select(AssemblyInfo.FromAssembly).OrderBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToArray();
        foreach (var info in sorted)
        {
            // Assemblies already listed in the startup header or by a load event are skipped.
            lock (_loggedAssemblies)
                if (!_loggedAssemblies.Add(info.Name))
                    continue;
            // Level Error on raw entries means these lines are written even when verbose is off.
            EnqueueRawMessage($"  {info.Name,-45} Version: {info.Version,-15} PEVersion: {info.PEVersion,-15} Location: {info.Location.Replace("\\", "/")}");
        }

        var separatorEntry = new LogEntry
                             {
                                 Timestamp = DateTime.Now,
                                 Level = LogLevel.Error,
                                 Message = "--- End of Loaded Assemblies ---",
                                 Context = "",
                                 Caller = "LogLoadedAssemblies",
                                 ThreadId = Thread.CurrentThread.ManagedThreadId
                             };
        EnqueueRawMessage(FormatLogEntry(separatorEntry));
    }

    /// <summary>
    /// Loggt das ASSEMBLY_LOAD Event.
    /// </summary>
    private void OnAssemblyLoad(object? sender, AssemblyLoadEventArgs args)
    {
        var info = AssemblyInfo.FromAssembly(args.LoadedAssembly);
        // The HashSet is touched from whatever thread loads the assembly, so only under its lock.
        lock (_loggedAssemblies)
            if (!_loggedAssemblies.Add(info.Name)) return;

        var entry = new LogEntry
                    {
                        Timestamp = DateTime.Now,
                        Level = LogLevel.Debug,
                        Message = $"Loaded Assembly: {info.Name} Version: {info.Version} PEVersion: {info.PEVersion} Location: {info.Location.Replace("\\", "/")}",
                        Context = "AssemblyLoad",
                        Caller = "OnAssemblyLoad",
                        ThreadId = Thread.CurrentThread.ManagedThreadId
                    };
        try { _logQueue.TryAdd(entry); } catch (InvalidOperationException) { }
    }

    private void EnsureLogDirectoryExists()
    {
        if (!Directory.Exists(_logDirectory))
            Directory.CreateDirectory(_logDirectory!);
    }

    /// <summary>
    /// Globale Singleton-Verbose-Prüfung: NUR die IXSATO_LICENCE_DEBUG
    /// Umgebungsvariable entscheidet. Die Trigger-Datei wird ignoriert,
    /// damit alle Prozesse (Collector + Watcher + Processors) einheitlich loggen.
    /// </summary>
    private bool CheckVerboseMode()
    {
        try
        {
            var envValue = Environment.GetEnvironmentVariable("IXSATO_LICENCE_DEBUG");
            // Accepts "true", "1" or "yes" (case-insensitive except "1"); any other non-empty
            // value means not verbose.
            if (!string.IsNullOrEmpty(envValue))
                return envValue.Equals("true", StringComparison.OrdinalIgnoreCase)
                       || envValue.Equals("1")
                       || envValue.Equals("yes", StringComparison.OrdinalIgnoreCase);
            return false;
        }
        catch
        {
            return false;
        }
    }

    private void EnqueueLog(
        LogLevel level,
        string message,
        Exception? ex,
        string? context,
        string? caller)
    {
        var entry = new LogEntry
                    {
                        Timestamp = DateTime.Now,
                        Level = level,
                        Message = message,
                        Exception = ex,
                        Context = context,
                        Caller = caller,
                        ThreadId = Thread.CurrentThread.ManagedThreadId
                    };

        // Dropped once Dispose has completed or disposed the queue (TryAdd then throws).
        try { _logQueue.TryAdd(entry); } catch (InvalidOperationException) { }
    }

    /// <summary>
    /// Fügt einen einfachen, rohen Message-String in die Log-Queue ein (ohne Prefix-Formatierung).
    /// Wird für das Logging geladener Assemblies verwendet.
    /// </summary>
    private void EnqueueRawMessage(string message)
    {
        var entry = new LogEntry
                    {
                        Timestamp = DateTime.Now,
                        Level = LogLevel.Error,
                        Message = message,
                        IsRawMessage = true
                    };

        try { _logQueue.TryAdd(entry); } catch (InvalidOperationException) { }
    }

    /// <summary>
    /// Writer-Loop: Konsumiert Einträge aus der Queue und schreibt sie seriell in die Datei.
    /// Rotation und Datei-Öffnung passieren hier.
    /// Kein Mutex von außen nötig, da Writer single-threaded ist.
    /// </summary>
    private void WriterLoop()
    {
        // Mutex für Multiprozess-Singleton: WaitOne mit Timeout, falls ein anderer Prozess den Mutex crasht.
        // Taken on this thread, which runs until Dispose and releases it at its end; a mutex left
        // by a crashed holder is owned all the same. After the 5 second timeout the writer goes on
        // without owning it.
        bool ownsMutex;
        try { ownsMutex = _logMutex.WaitOne(TimeSpan.FromSeconds(5)); }
        catch (AbandonedMutexException) { ownsMutex = true; }

        // The take waits at most FlushIntervalMs, so the writer is flushed that often; after
        // CompleteAdding it fails once the queue is empty, which ends the loop.
        var lastFlush = DateTime.Now;
        while (!_disposed || !_logQueue.IsCompleted)
        {
            try
            {
                if (_logQueue.TryTake(out var entry, _settings.FlushIntervalMs > 0 ? _settings.FlushIntervalMs : Timeout.Infinite) && !entry.IsFlushSignal)
                {
                    lock (_fileLock)
                        WriteLogEntry(entry);
                }

                if (_settings.FlushIntervalMs > 0 && (DateTime.Now - lastFlush).TotalMilliseconds >= _settings.FlushIntervalMs)
                {
                    lock (_fileLock)
                        FlushWriter();
                    lastFlush = DateTime.Now;
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (InvalidOperationException) when (_logQueue.IsCompleted)
            {
                break;
            }
            catch (Exception exception)
            {
                // Writer-Thread darf nicht sterben — loggt in die Datei, nicht in die Queue
                try
                {
                    // Needs an open writer; if none exists the null access is swallowed by the
                    // inner catch.
                    WriteHeaderDirectly();
                    _currentWriter!.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}|WRITER ERROR|ERROR '{Assembly.GetExecutingAssembly().GetName().Name}' Writer-Loop Exception: {exception.Message}");
                }
                catch
                {
                    // Letzte Fehlerbehandlung – ignorieren
                }
            }
        }

        // Alle verbleibenden Einträge in der Queue schreiben
        try
        {
            // Writes whatever the loop left behind; normally empty because the loop only exits
            // once the queue is drained. Under the file lock, as a Flush may still be running.
            lock (_fileLock)
            {
                foreach (var entry in _logQueue)
                {
                    if (!entry.IsFlushSignal)
                        WriteLogEntry(entry);
                }

                FlushWriter();
                CloseWriter();
            }
        }
        catch
        {
            // Beim Shutdown alle Fehler ignorieren
        }

        if (ownsMutex)
            _logMutex.ReleaseMutex();
    }

    /// <summary>
    /// Schreibt einen einzelnen Log-Eintrag in die Datei.
    /// Rotation: Prüfung auf neuen Tag, Dateigröße-Limit.
    /// </summary>
    private void WriteLogEntry(LogEntry entry)
    {
        // Nur Error immer, Debug+Info nur wenn verbose
        if (entry.Level < LogLevel.Error && !_isVerbose)
            return;

        // Raw entries with an empty message are dropped here.
        var formatted = FormatLogEntry(entry);
        if (string.IsNullOrEmpty(formatted))
            return;

        EnsureWriterReady(entry.Timestamp);

        // Size counts UTF-8 bytes including the newline, matching the default StreamWriter
        // encoding.
        var bytesWritten = Encoding.UTF8.GetByteCount(formatted + Environment.NewLine);
        _currentWriter!.WriteLine(formatted);
        _currentFileSize += bytesWritten;

        // Rotations-Check
        if (_currentFileSize >= _settings.MaxFileSizeBytes)
            RotateLogFile();
    }

    /// <summary>
    /// Stellt sicher, dass der Writer gebunden und bereit zum Schreiben ist.
    /// Prüft Datum (Mitternachts-Rotation) und erstellt neue Datei wenn nötig.
    /// </summary>
    private void EnsureWriterReady(DateTime timestamp)
    {
        // A timestamp on a new calendar day switches to that day's file.
        if (_currentWriter == null || _currentFileDate.Date != timestamp.Date)
            OpenNewLogFile(timestamp);
    }

    /// <summary>
    /// Schreibt eine Hinweiszeile direkt in den Writer (ohne Queue).
    /// </summary>
    private void WriteHeaderDirectly()
    {
        _currentWriter!.WriteLine("=== [Note printed this way appear in the logfile!] === ");
    }

    /// <summary>
    /// Öffnet eine neue Log-Datei für den gegebenen Tag.
    /// Dateiname: <AppId>_<yyyyMMdd>.log
    /// </summary>
    private void OpenNewLogFile(DateTime date)
    {
        CloseWriter();
        var logDir = _logDirectory!;
        var dateStr = date.ToString("yyyyMMdd");
        var fileName = _settings.LogFilePattern.Replace("{AppId}", _applicationId).Replace("{Date}", dateStr);
        _currentFilePath = Path.Combine(logDir, fileName);
        try
        {
            // Append mode with shared read/write so other processes and viewers can use the same
            // file; 64 KB buffer.
            var stream = new FileStream(
                                        _currentFilePath,
                                        FileMode.Append,
                                        FileAccess.Write,
                                        FileShare.ReadWrite,
                                        1024 * 64,
                                        FileOptions.None);
            _currentWriter = new StreamWriter(stream)
                             {
                                 AutoFlush = _settings.FlushIntervalMs <= 0
                             };
            _currentFileDate = date;
            // Starts the size count at the existing length, so reopening an existing file keeps
            // counting toward the limit.
            _currentFileSize = new FileInfo(_currentFilePath).Length;
        }
        catch (Exception exception)
        {
            try
            {
                // After CloseWriter the writer is null here, so this attempt normally lands in the
                // inner catch.
                WriteHeaderDirectly();
                _currentWriter!.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}|LicenceFileLogger|ERROR '{Assembly.GetExecutingAssembly().GetName().Name}' Failed to open log file '{_currentFilePath}': {exception.Message}");
            }
            catch
            {
                // Letzter Fehler – Logger wird nutzlos, aber App soll weiterlaufen
            }
        }
    }

    /// <summary>
    /// Führt die Datei-Rotation durch: schließt aktuelle Datei, erstellt neue.
    /// </summary>
    private void RotateLogFile()
    {
        // Captured before CloseWriter resets the date and path.
        var date = _currentFileDate;
        var path = _currentFilePath!;
        CloseWriter();
        // Moves the full file aside under the pattern with the time after the id, e.g.
        // "Col_1530001234567_20240101.log", so the cleanup still reads its date, and starts the
        // day's name again empty. If the move fails (another process holds the file), it appends on.
        try { File.Move(path, Path.Combine(_logDirectory, _settings.LogFilePattern.Replace("{AppId}", $"{_applicationId}_{DateTime.Now:HHmmssfffffff}").Replace("{Date}", date.ToString("yyyyMMdd")))); }
        catch { /* ignore */ }
        OpenNewLogFile(date);
    }

    private void FlushWriter()
    {
        try
        {
            _currentWriter?.Flush();
        }
        catch
        {
            /* ignore */
        }
    }

    private void CloseWriter()
    {
        try
        {
            _currentWriter?.Flush();
            _currentWriter?.Close();
        }
        catch
        {
            /* ignore */
        }

        _currentWriter = null;
        _currentFilePath = null;
        // Resetting the date makes the next EnsureWriterReady reopen a file.
        _currentFileDate = default;
        _currentFileSize = 0;
    }

    private string FormatLogEntry(LogEntry entry)
    {
        if (entry.IsRawMessage)
            return entry.Message;

        var sb = new StringBuilder();
        var pid = CurrentPid.ToString();
        var threadName = string.IsNullOrEmpty(entry.Caller) ? "???" : entry.Caller;
        var level = entry.Level.ToString().ToUpperInvariant();
        // "D5" pads with zeros, e.g. thread id 42 gives "00042"; the Replace has nothing to
        // change.
        var threadId = entry.ThreadId.ToString("D5").Replace(" ", "0");

        // PID + Threadname (Caller) + ThreadId [5-stellig] + Timestamp + Level + 'AppId[.Context]' + Message
        // Format: PID|Threadname|ThreadId|Timestamp|Level 'AppId.Context' Message
        // Änder das nie, werden die Parameter PID|Threadname|ThreadId verschoben geht das Logparsing (Common, Collector, Watcher) kaputt!
        sb.Append(pid).Append('|');
        // The column is labelled thread name but holds the caller member name, "???" when empty.
        sb.Append(threadName).Append('|');
        sb.Append(threadId).Append('|');
        sb.Append(entry.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        sb.Append('|');
        sb.Append(level);
        sb.Append(' ');
        if (string.IsNullOrEmpty(entry.Context))
            sb.Append('\'').Append(_applicationId).Append('\'');
        else
            sb.Append('\'').Append(_applicationId).Append('.').Append(entry.Context).Append('\'');
        sb.Append(' ').Append(entry.Message);

        // Each inner exception is indented by two more spaces; the full ToString of the outer one
        // already contains the inner text as well.
        if (entry.Exception != null)
            FormatException(sb, entry.Exception, "  ");

        return sb.ToString();
    }

    private void FormatException(StringBuilder sb, Exception ex, string indent)
    {
        sb.AppendLine();
        sb.Append(indent).Append("Exception: ").AppendLine(ex.ToString());

        if (ex.InnerException != null)
            FormatException(sb, ex.InnerException, indent + "  ");
    }

    /// <summary>
    /// Schreibt den Startup-Header mit Build-Datum und Assembly-Infos.
    /// Direkt in den Writer geschrieben (nicht über die Queue),
    /// damit der Header vor dem ersten Log-Eintrag am Anfang der Datei steht.
    /// </summary>
    private void WriteStartupHeader()
    {
        var header = BuildStartupHeader();
        if (string.IsNullOrEmpty(header))
            return;

        try
        {
            lock (_fileLock)
            {
                // Opens today's file on the constructor thread; the writer thread takes the same
                // lock for each entry.
                OpenNewLogFile(DateTime.Now);
                _currentWriter!.Write(header);
                _currentWriter.WriteLine();
                // A fixed estimate of 1024 bytes instead of the real header size.
                _currentFileSize += 1024; // Header schätzen
            }
        }
        catch
        {
            // Header-Ausgabe nicht kritisch
        }
    }

    private string BuildStartupHeader()
    {
        var sb = new StringBuilder();
        sb.AppendLine("=== CONTOSO.COLLECTIVE'S LOGGER — STARTUP HEADER ===");
        sb.AppendLine();
        sb.Append("Log Build: ");
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            var location = assembly.Location;
            var loc = !string.IsNullOrEmpty(location) && File.Exists(location)
                          ? Path.GetDirectoryName(location)
                          : AppContext.BaseDirectory;

            if (!string.IsNullOrEmpty(loc) && Directory.Exists(loc))
            {
                var dirInfo = new DirectoryInfo(loc);
                // Reports the creation time of the assembly directory as build date, not a value
                // from the assembly itself.
                var creationTime = dirInfo.CreationTimeUtc;
                sb.AppendLine($"Log Build Date: {creationTime:yyyy-MM-dd HH:mm:ss} UTC ({creationTime.ToLocalTime():yyyy-MM-dd HH:mm:ss} Local)");
            }
            else
            {
                sb.AppendLine("Log Build Date: Unknown (directory not available)");
            }
        }
        catch
        {
            sb.AppendLine("Log Build Date: Unknown");
        }

        sb.AppendLine();
        sb.AppendLine("--- CONTOSO.COLLECTIVE Common Assemblies Loaded ---");
        sb.AppendLine();

        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        var sorted = assemblies.Select(AssemblyInfo.FromAssembly).OrderBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToArray();
        foreach (var info in sorted)
        {
            sb.AppendLine($"  {info.Name,-45} Version: {info.Version,-15} PEVersion: {info.PEVersion,-15} Location: {info.Location.Replace("\\", "/")}");
            // Marks these assemblies as logged so later listings and load events skip them.
            lock (_loggedAssemblies)
                _loggedAssemblies.Add(info.Name);
        }

        sb.AppendLine();
        sb.AppendLine("=== LOG START ===");
        return sb.ToString();
    }

    /// <summary>
    /// Löscht Log-Dateien, die älter als (heute - RetentionDays) sind.
    /// </summary>
    private void CleanupOldLogFiles()
    {
        try
        {
            var logDir = _logDirectory!;
            if (!Directory.Exists(logDir)) return;

            // Cutoff as yyyyMMdd; with RetentionDays 14 on 20240115 files dated before 20240101
            // are deleted.
            var cutoffStr = DateTime.Now.AddDays(-_settings.RetentionDays).ToString("yyyyMMdd");

            var dir = new DirectoryInfo(logDir);
            // Matches only names starting with the application id and an underscore, independent
            // of LogFilePattern.
            var logFiles = dir.GetFiles(_applicationId + "_*.log");

            foreach (var file in logFiles)
            {
                var name = Path.GetFileNameWithoutExtension(file.Name);
                if (name.Length < 10) continue;

                // Takes the last 8 characters, e.g. "Col_20240101" gives "20240101".
                var datePart = name[(name.Length - 8)..];
                var index = datePart.IndexOf("_", StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                    datePart = datePart[(index + 1)..];

                // Non-digit suffixes are skipped, so names not ending in a date are kept.
                if (!datePart.All(char.IsDigit)) continue;
                // yyyyMMdd strings compare correctly as numbers because the digits run from year
                // to day.
                if (double.TryParse(datePart, out var _) && double.Parse(datePart) < double.Parse(cutoffStr))
                {
                    try { file.Delete(); }
                    catch { /* ignore */ }
                }
            }
        }
        catch
        {
            // Log retention cleanup failures are non-critical
        }
    }

    public void Dispose()
    {
        // Not thread-safe: two concurrent callers can both pass this check.
        if (_disposed) return;
        _disposed = true;

        // Lets the writer drain the queue and exit its loop.
        _logQueue.CompleteAdding();

        try
        {
            // Waits until the writer has written the queue out and closed the file, so nothing
            // below closes the writer or disposes the queue under it.
            _writerThread.Join();
        }
        catch
        {
            // ignore
        }

        // Cleanup only happens on dispose, never at startup or rotation.
        CleanupOldLogFiles();

        try
        {
            lock (_fileLock)
            {
                FlushWriter();
                CloseWriter();
            }
        }
        catch
        {
            // ignore
        }

        AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad;
        _logQueue.Dispose();

        // The writer thread has released the mutex; only the handle is left to close.
        _logMutex.Dispose();
    }

    /// <summary>
    /// Interne Log-Entry-Struktur für den Writer-Thread.
    /// </summary>
    private class LogEntry
    {
        public DateTime Timestamp { get; set; }
        public LogLevel Level { get; set; }
        public string Message { get; set; } = null!;
        public Exception? Exception { get; set; }
        public string? Context { get; set; }
        public string? Caller { get; set; }
        public int ThreadId { get; set; }
        public bool IsFlushSignal { get; set; }
        public bool IsRawMessage { get; set; }
    }
}
