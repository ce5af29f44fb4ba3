using System;
using System.Runtime.CompilerServices;
using Ixsato.Licence.Common.Utils.Logging;
using Ixsato.Licence.Database.FileOperations;

namespace Ixsato.Licence.Common.Utils.Logging;

/// <summary>
/// Factory zum Erstellen und Initialisieren des Collective-Loggers.
/// Wird beim Programstart aufgerufen, damit der Logger frühe Ereignisse nicht verpasst.
/// Verbose wird über die Umgebungsvariable IXSATO_LICENCE_DEBUG gesteuert.
/// </summary>
public static class LicenceLoggerFactory
{
    private static readonly object _lock = new();
    /// <summary>
    /// Same instance as _fileLogger while initialized; kept as the interface for callers.
    /// </summary>
    private static ILicenceLogger? _logger;
    private static LicenceFileLogger? _fileLogger;
    private static bool _initialized;
    private static bool _fileOperationLoggerConnected;

    // ----- Öffentliche API ---------------------------------
    public static ILicenceLogger Logger => _logger ?? throw new InvalidOperationException("Logger not initialized. Call Initialize() first.");

    public static bool IsInitialized => _initialized;

    /// <summary>
    /// Prüft ob der Logger im verbose-Modus ist.
    /// Verbose wird über die Umgebungsvariable IXSATO_LICENCE_DEBUG gesteuert.
    /// </summary>
    public static bool IsVerbose => _fileLogger?.IsVerbose == true;

    /// <summary>
    /// Initialisiert den Logger für den Collective-Service. Sollte einmal beim Systemstart aufgerufen werden.
    /// </summary>
    /// <param name="applicationId">Eindeutige Anwendungs-ID (z.B. "LicenceCollector"), wird im Dateinamen verwendet.</param>
    /// <param name="logDirectory">Optionales Log-Verzeichnis. Wenn null, wird Default-Verzeichnis verwendet.</param>
    /// <returns>Der initialisierte Logger.</returns>
    public static ILicenceLogger Initialize(string applicationId, string? logDirectory = null)
    {
        return Initialize(applicationId, new LicenceLoggerSettings { LogDirectory = logDirectory ?? LicenceLoggerSettings.Default.LogDirectory });
    }

    /// <summary>
    /// Initialisiert den Logger für den Collective-Service. Sollte einmal beim Systemstart aufgerufen werden.
    /// </summary>
    /// <param name="applicationId">Eindeutige Anwendungs-ID (z.B. "LicenceCollector"), wird im Dateinamen verwendet.</param>
    /// <param name="settings">Konfiguration: Dateigröße, Retentiontage, Flush-Intervall etc.</param>
    /// <returns>Der initialisierte Logger.</returns>
    public static ILicenceLogger Initialize(string applicationId, LicenceLoggerSettings settings)
    {
        lock (_lock)
        {
            // Later calls return the first logger and ignore their own id and settings.
            if (_initialized)
                return _logger!;

            // Settings.Validate is not called here, so invalid values reach the logger unchanged.
            _fileLogger = new LicenceFileLogger(applicationId, settings);
            _logger = _fileLogger;
            _initialized = true;

            // Collective-Logger für FileOperations verbinden
            ConnectFileOperationLogger();

            return _logger;
        }
    }

    /// <summary>
    /// Verbindet den Collective-Logger mit FileOperations-Loggern.
    /// </summary>
    private static void ConnectFileOperationLogger()
    {
        // Handlers are added once per process: they log through whichever logger is current, so
        // after Shutdown and a new Initialize each event is still logged once.
        if (_fileOperationLoggerConnected)
            return;
        _fileOperationLoggerConnected = true;

        FileOperationLoggingEvents.OnWarn += (source, message, ex) =>
        {
            if (ex != null)
                _logger?.Warn(message, ex, context: source);
            else
                _logger?.Warn(message, context: source);
        };

        FileOperationLoggingEvents.OnInfo += (source, message) => _logger?.Info(message, context: source);
        FileOperationLoggingEvents.OnDebug += (source, message) => _logger?.Debug(message, context: source);
    }

    /// <summary>
    /// Erzwingt das Schreiben aller gepufferten Log-Einträge in die Datei.
    /// Typischerweise beim System-Shutdown aufgerufen.
    /// </summary>
    public static void Flush() => _fileLogger?.Flush();

    /// <summary>
    /// Loggt alle beim Start geladenen Assemblies.
    /// Sollte direkt nach Initialize() aufgerufen werden.
    /// </summary>
    public static void LogLoadedAssemblies() => _fileLogger?.LogLoadedAssemblies();

    /// <summary>
    /// Fährt den Logger herunter und schreibt alle verbleibenden Einträge.
    /// </summary>
    public static void Shutdown()
    {
        lock (_lock)
        {
            if (_fileLogger != null)
            {
                // Blocks until the writer thread has drained the queue.
                _fileLogger.Dispose();
                _fileLogger = null;
            }

            _logger = null;
            _initialized = false;
        }
    }

    /// <summary>
    /// Setzt die Factory zurück (für Tests).
    /// </summary>
    internal static void Reset()
    {
        lock (_lock)
        {
            if (_fileLogger != null)
            {
                _fileLogger.Dispose();
                _fileLogger = null;
            }

            _logger = null;
            _initialized = false;
        }
    }
}
