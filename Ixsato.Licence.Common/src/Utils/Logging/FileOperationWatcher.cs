namespace Ixsato.Licence.Database.FileOperations;

/// <summary>
/// Shared setting of the file-operation watchers: where the collective logger writes.
/// </summary>
public static class FileOperationWatcher
{
    /// <summary>
    /// Search path of the collective log files, e.g. "C:\Logs\Col_*.log"; set by the licence file logger.
    /// </summary>
    public static string? CollectiveLogFilePath { get; set; }
}
