namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Log levels for licence operations.
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// Levels run from least to most severe, so their numeric order can serve as a threshold.
    /// </summary>
    Debug,
    Info,
    Warn,
    Error
}

/// <summary>
/// Port for logging licence operations.
/// </summary>
public interface ILicenceLogger
{
    /// <summary>
    /// Log a debug message.
    /// </summary>
    void Debug(string message, string context = null);

    /// <summary>
    /// Log an informational message.
    /// </summary>
    void Info(string message, string context = null);

    /// <summary>
    /// Log a warning message.
    /// </summary>
    void Warn(string message, Exception exception = null, string context = null);

    /// <summary>
    /// Log an error message.
    /// </summary>
    void Error(string message, Exception exception = null, string context = null);
}
