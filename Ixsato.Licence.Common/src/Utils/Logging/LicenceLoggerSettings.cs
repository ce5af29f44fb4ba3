using System;
using Ixsato.Licence.Common.Utils.Logging;

namespace Ixsato.Licence.Common.Utils.Logging;

/// <summary>
/// Konfigurationsparameter für den Collective-Logger.
/// </summary>
public class LicenceLoggerSettings
{
    /// <summary>
    /// Maximale Log-Dateigröße in Bytes. Wird bei Überschreitung rotiert.
    /// </summary>
    public int MaxFileSizeBytes { get; set; } = 5 * 1024 * 1024;

    /// <summary>
    /// Anzahl Tage bis alte Log-Dateien gelöscht werden.
    /// </summary>
    public int RetentionDays { get; set; } = 14;

    /// <summary>
    /// Flush-Intervall in Millisekunden. Standard: 1 Sekunde.
    /// </summary>
    public int FlushIntervalMs { get; set; } = 1000;

    /// <summary>
    /// Maximale Queue-Größe.
    /// </summary>
    public int MaxQueueSize { get; set; } = 10_000;

    /// <summary>
    /// Dateiname der Verbose-Trigger-Datei.
    /// </summary>
    public string VerboseTriggerFileName { get; set; } = "LogManagerLicences_LogLevel_Debug.txt";

    /// <summary>
    /// Dateinamensmuster für Log-Dateien. Platzhalter: {Date} und {AppId}.
    /// </summary>
    public string LogFilePattern { get; set; } = "{AppId}_{Date}.log";

    /// <summary>
    /// Verzeichnis für log-Dateien. Wenn null, wird das Default-Verzeichnis verwendet:
    /// %LOCALAPPDATA%\IXSATO\Logs
    /// </summary>
    public string? LogDirectory { get; set; } = null;

    /// <summary>
    /// Default-Einstellungen für den Collective-Logger.
    /// </summary>
    public static LicenceLoggerSettings Default => new();

    /// <summary>
    /// Validiert, ob die Einstellungen gültig sind.
    /// </summary>
    public void Validate()
    {
        // Validate is only applied when a caller calls it; the logger does not.
        if (MaxFileSizeBytes < 10 * 1024)
            throw new ArgumentException("MaxFileSizeBytes muss mindestens 10 KB sein.");
        if (RetentionDays < 1)
            throw new ArgumentException("RetentionDays muss mindestens 1 Tag sein.");
        if (MaxQueueSize < 10)
            throw new ArgumentException("MaxQueueSize muss mindestens 10 sein.");
    }
}
