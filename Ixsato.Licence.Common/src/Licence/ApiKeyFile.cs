/*
 * Keeps an API key's name and value in memory in step with a binary-serialized key file on disk.
 * The constructor points a FileSystemWatcher at the file's folder, filtered to the file name, and
 * loads the file once if it exists. Every later create, change, delete or rename event re-reads
 * the whole file through ReadFile and Deserialize, copies the name and key into this object and
 * raises Changed. A read that yields nothing leaves the last values in place. StopFileWatcher
 * detaches and disposes the watcher, and StartFileWatcher then builds a new one.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Ixsato.Licence.Common.Utils;
using Ixsato.Licence.Database.Models;

namespace Ixsato.Licence.Common.Licence;

[Serializable]
public partial class ApiKeyFile
{
    #region Attributes

    [NonSerialized]
    private readonly object _lock;

    /// <summary>
    /// Path of the key file; when it is null, StartFileWatcher returns without watching anything.
    /// </summary>
    [NonSerialized]
    private FileInfo? _fileInfo;

    /// <summary>
    /// Null while no watcher runs; FileWatcherIsStarted reports this, and StartFileWatcher checks
    /// it so a second watcher is never built.
    /// </summary>
    [NonSerialized]
    private FileSystemWatcher? _fileWatcher;

    /// <summary>
    /// These three fields are the serialized state; UpdateFromFile refreshes the name and key from
    /// the file but leaves _adminCreated as it is.
    /// </summary>
    private string? _apiKey;
    private string? _name;
    private bool _adminCreated;

    #endregion

    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ApiKeyFile()
    {
    }

    /// <summary>
    /// The watcher starts before the first read, so a write that lands between the two steps still
    /// raises an event and is picked up. If the file is absent nothing is loaded and the properties
    /// stay null until it appears.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ApiKeyFile(string filePath, object @lock)
    {
        _lock = @lock;
        _fileInfo = new FileInfo(filePath);

        StartFileWatcher();

        if (_fileInfo.Exists)
        {
            UpdateFromFile();
        }
    }

    #endregion

    #region Properties

    public string? Name
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _name;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _name = value;
    }

    public string? ApiKey
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _apiKey;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _apiKey = value;
    }

    public bool AdminCreated
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _adminCreated;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _adminCreated = value;
    }

    /// <summary>
    /// True from StartFileWatcher until StopFileWatcher.
    /// </summary>
    public bool FileWatcherIsStarted
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _fileWatcher != null;
    }

    #endregion

    #region StartFileWatcher

    /// <summary>
    /// Does nothing if a watcher already exists or no path is set. All four event kinds go to the
    /// same handler, which re-reads the whole file.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartFileWatcher()
    {
        if (_fileWatcher != null)
        {
            return;
        }

        if (_fileInfo == null)
        {
            return;
        }

        // FileSystemWatcher needs this folder to exist and throws on construction otherwise.
        _fileWatcher = new FileSystemWatcher(_fileInfo?.DirectoryName!);
        _fileWatcher.NotifyFilter = NotifyFilters.Attributes
                                    | NotifyFilters.CreationTime
                                    | NotifyFilters.DirectoryName
                                    | NotifyFilters.FileName
                                    // On Linux every read is an access, so the watcher's own reads would raise Changed without end.
                                    | (OperatingSystem.IsWindows() ? NotifyFilters.LastAccess : default)
                                    | NotifyFilters.LastWrite
                                    | NotifyFilters.Security
                                    | NotifyFilters.Size;

        _fileWatcher.Changed += _onFileChanged;
        _fileWatcher.Created += _onFileChanged;
        _fileWatcher.Deleted += _onFileChanged;
        _fileWatcher.Renamed += _onFileChanged;

        // The filter is the bare file name, so other files in the same folder raise no events.
        _fileWatcher.Filter = _fileInfo!.Name;
        // Events start flowing from here, and they arrive on thread-pool threads, not on the
        // caller's thread.
        _fileWatcher.EnableRaisingEvents = true;
        _fileWatcher.IncludeSubdirectories = false;
    }

    #endregion

    #region StopFileWatcher

    /// <summary>
    /// Events are turned off first, then the handlers are detached and the watcher disposed.
    /// Setting the field to null lets a later StartFileWatcher build a fresh watcher, and a second
    /// call returns at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopFileWatcher()
    {
        if (_fileWatcher == null)
        {
            return;
        }

        _fileWatcher.EnableRaisingEvents = false;

        _fileWatcher.Changed -= _onFileChanged;
        _fileWatcher.Created -= _onFileChanged;
        _fileWatcher.Deleted -= _onFileChanged;
        _fileWatcher.Renamed -= _onFileChanged;

        _fileWatcher.Dispose();
        _fileWatcher = null;
    }

    #endregion

    #region SetFilePath

    /// <summary>
    /// Only replaces the path. A running watcher keeps its old folder and filter until
    /// StopFileWatcher and StartFileWatcher are called.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetFilePath(string filepath)
    {
        _fileInfo = new FileInfo(filepath);
    }

    #endregion

    #region UpdateFromFile

    /// <summary>
    /// Copies Name and ApiKeyData from the deserialized ApiKey and raises Changed through
    /// OnChanged. When ReadFile returns null, nothing is copied and no event is raised. One write
    /// can raise several watcher events, so listeners may see Changed more than once for a single
    /// save.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateFromFile()
    {
        var loadedInstance = ReadFile();

        if (loadedInstance == null)
        {
            return;
        }

        Name = loadedInstance.Name;
        ApiKey = loadedInstance.ApiKeyData;

        OnChanged(
            new EventArgs()
        );
    }

    #endregion

    #region InitFileWatcher

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitFileWatcher()
    {
    }

    #endregion

    #region ReadFile

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ApiKey? ReadFile()
    {
        // An empty file, just created by its writer, is left alone as in TokenFile; otherwise waits
        // while the writer still holds the file it has just changed, as LicenceFile does. A missing,
        // half-written or unreadable file gives null, as in TokenFile, so the watcher keeps running
        // and the last key read stays.
        try
        {
            // Refresh drops cached file data so that Length reflects the disk now. For a deleted
            // file Length throws, and the catch turns that into null.
            _fileInfo!.Refresh();

            if (_fileInfo.Length <= 0L)
                return null;

            // The open helper returns an awaitable; GetResult blocks the watcher thread until the
            // file opens or the two-second wait ends. The stream is disposed when the try block is
            // left.
            using var stream = _fileInfo.Open(FileMode.Open, FileAccess.Read, TimeSpan.FromSeconds(2)).GetAwaiter().GetResult();
            return Deserialize(stream);
        }
        catch
        {
            return null;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Subscribers are kept out of the serialized data, so only the key fields are written.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler? Changed;

    #endregion

    #region _onFileChanged

    /// <summary>
    /// Every watcher event kind lands here; the event data is ignored and the file is simply
    /// re-read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void _onFileChanged(object sender, FileSystemEventArgs e)
    {
        UpdateFromFile();
    }

    #endregion

    #region Deserialize

    /// <summary>
    /// TypeFilterLevel.Low and a binder limited to ApiKey's assembly and the core library restrict
    /// which types the stream may create. A rejected type throws SerializationException, which
    /// ReadFile turns into null, and a root object that is not an ApiKey gives null through the as
    /// cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static ApiKey? Deserialize(Stream stream)
    {
        var formatter = new BinaryFormatter();
        formatter.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
        formatter.Binder = new RestrictedSerializationBinder(typeof(ApiKey));
        formatter.Context = new StreamingContext(StreamingContextStates.File);

        return formatter.Deserialize(stream) as ApiKey;
    }

    #endregion
}
