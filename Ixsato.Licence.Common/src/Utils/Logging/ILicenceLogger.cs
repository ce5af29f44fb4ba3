using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Utils.Logging;

/// <summary>
/// Log levels, from least to most severe; the file logger writes those below Error only when verbose.
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    Warn,
    Error
}

/// <summary>
/// The logger that <see cref="LicenceLoggerFactory" /> hands out.
/// </summary>
public interface ILicenceLogger
{
    void Debug(string message, string? context = null, [CallerMemberName] string? caller = null);

    void Info(string message, string? context = null, [CallerMemberName] string? caller = null);

    void Warn(string message, string? context = null, [CallerMemberName] string? caller = null);

    void Warn(string message, Exception ex, string? context = null, [CallerMemberName] string? caller = null);

    void Error(string message, string? context = null, [CallerMemberName] string? caller = null);

    void Error(string message, Exception ex, string? context = null, [CallerMemberName] string? caller = null);
}
