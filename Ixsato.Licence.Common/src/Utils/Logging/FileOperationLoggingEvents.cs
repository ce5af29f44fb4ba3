using System;

namespace Ixsato.Licence.Database.FileOperations;

/// <summary>
/// Log events of the file operations; each passes its source, the message and, for warnings, the
/// exception if any. The licence logger factory subscribes to them.
/// </summary>
public static class FileOperationLoggingEvents
{
    public static event Action<string, string, Exception?>? OnWarn;

    public static event Action<string, string>? OnInfo;

    public static event Action<string, string>? OnDebug;
}
