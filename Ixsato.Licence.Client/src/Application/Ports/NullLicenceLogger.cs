/*
 * Implements ILicenceLogger with methods that discard every message, exception and context, so
 * nothing is ever written.
 */
using System;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>ILicenceLogger no-op (does nothing).</summary>
public class NullLicenceLogger : ILicenceLogger
{
    /// <summary>
    /// Shared instance; the class holds no state, so one object can serve every caller.
    /// </summary>
    public static readonly NullLicenceLogger Instance = new();

    public void Debug(String message, String? context = null) { }
    public void Info(String message, String? context = null) { }
    public void Warn(String message, Exception? exception = null, String? context = null) { }
    public void Error(String message, Exception? exception = null, String? context = null) { }
}
