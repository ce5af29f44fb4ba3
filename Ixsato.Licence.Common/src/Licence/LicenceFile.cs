/*
 * Keeps a user id and licence bytes in memory in step with a binary-serialized licence file, and
 * writes them back. If the file's folder exists at construction, a FileSystemWatcher filtered to
 * the file name is started and the file is read once. Each later watcher event re-reads the file
 * through ReadFile and Deserialize, copies the two values and raises Changed. Save serializes this
 * object to memory and stops the watcher so its own write does not trigger a reload. It then
 * writes the bytes, on Windows after setting owner and access rules on the folder and file, and
 * restarts the watcher in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Ixsato.Licence.Common.Licence.Helper;
using Ixsato.Licence.Common.Utils;
using Ixsato.Licence.Database.Models;
using Ixsato.Licence.Services.Common.Services;

namespace Ixsato.Licence.Common.Licence;

[Serializable]
public partial class LicenceFile
{
    #region Attributes

    [NonSerialized]
    private readonly object _lock;

    /// <summary>
    /// Fixed at construction; both the watcher and Save work on this path.
    /// </summary>
    [NonSerialized]
    private readonly FileInfo _fileInfo;

    /// <summary>
    /// Null while not watching; Save sets it to null and back through StopFileWatcher and
    /// StartFileWatcher.
    /// </summary>
    [NonSerialized]
    private FileSystemWatcher? _fileWatcher;

    [NonSerialized]
    private Mutex _fileMutex;

    /// <summary>
    /// Only _userId and _licenceBuffer go into the file, because the other fields are
    /// NonSerialized. A reader therefore gets back just these two values.
    /// </summary>
    private string? _userId;
    private byte[]? _licenceBuffer;

    #endregion

    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    private LicenceFile()
    {
    }

    /// <summary>
    /// When the file's folder is missing, the constructor returns at once, leaving the watcher off
    /// and the properties null. A later Save creates the folder and starts the watcher in its
    /// finally block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LicenceFile(string filePath, object @lock)
    {
        _lock = @lock;
        _fileInfo = new FileInfo(filePath);

        if (!_fileInfo.Directory!.Exists)
        {
            return;
        }

        StartFileWatcher();

        if (_fileInfo.Exists)
        {
            UpdateFromFile();
        }

        // The rest runs only on Windows and inspects the access rules of the folder above the
        // licence folder.
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        // Rules, both explicit and inherited, are read with their identities as SecurityIdentifier
        // values.
        foreach (var fileSecurity in _fileInfo.Directory.Parent!.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier)))
        {
            var identity = (SecurityIdentifier)((FileSystemAccessRule)fileSecurity!).IdentityReference;

            // The first rule whose identity has no account domain SID ends the whole check, so the
            // rules after it are never looked at.
            if (identity.AccountDomainSid == null)
            {
                return;
            }

            var currentidentity = WindowsIdentity.GetCurrent().User;

            if (currentidentity == null)
            {
                continue;
            }

            if (identity.AccountDomainSid.Equals(currentidentity))
            {
                continue;
            }

            // Only when this process runs as administrator and the rule names an administrator is
            // the licence folder deleted, with everything in it, including the file just read.
            if (LocalAdministratorService.IsAdministrator() && LocalAdministratorService.IsAdministrator(identity))
            {
                if (_fileInfo.Directory.Exists)
                {
                    _fileInfo.Directory.Delete(true);
                }
            }
        }
    }

    #endregion

    #region Properties

    public string? UserId
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _userId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _userId = value;
    }

    public byte[]? LicenceBuffer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _licenceBuffer;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => _licenceBuffer = value;
    }

    /// <summary>
    /// False when the constructor found no folder, and for the span of a Save.
    /// </summary>
    public bool FileWatcherIsStarted
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _fileWatcher != null;
    }

    #endregion

    #region StartFileWatcher

    /// <summary>
    /// A second call while a watcher runs does nothing. The folder must exist, because
    /// FileSystemWatcher throws otherwise.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartFileWatcher()
    {
        if (_fileWatcher != null)
        {
            return;
        }

        _fileWatcher = new FileSystemWatcher(_fileInfo.DirectoryName!);

        _fileWatcher.NotifyFilter = NotifyFilters.Attributes
                                    | NotifyFilters.CreationTime
                                    | NotifyFilters.DirectoryName
                                    | NotifyFilters.FileName
                                    // On Linux every read is an access, so the watcher's own reads would raise Changed without end.
                                    | (OperatingSystem.IsWindows() ? NotifyFilters.LastAccess : default)
                                    | NotifyFilters.LastWrite
                                    | NotifyFilters.Security
                                    | NotifyFilters.Size;

        _fileWatcher.Changed += File_Changed;
        _fileWatcher.Created += File_Changed;
        _fileWatcher.Deleted += File_Changed;
        _fileWatcher.Renamed += File_Changed;

        // The filter is the bare file name, so other files in the folder raise no events.
        _fileWatcher.Filter = _fileInfo.Name;
        _fileWatcher.EnableRaisingEvents = true;
        _fileWatcher.IncludeSubdirectories = false;
    }

    #endregion

    #region StopFileWatcher

    /// <summary>
    /// Events are turned off before the handlers are detached and the watcher disposed. The field
    /// is then set to null so StartFileWatcher can build a new watcher, and a second call returns
    /// at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopFileWatcher()
    {
        if (_fileWatcher == null)
        {
            return;
        }

        _fileWatcher.EnableRaisingEvents = false;

        _fileWatcher.Changed -= File_Changed;
        _fileWatcher.Created -= File_Changed;
        _fileWatcher.Deleted -= File_Changed;
        _fileWatcher.Renamed -= File_Changed;

        _fileWatcher.Dispose();
        _fileWatcher = null;
    }

    #endregion

    #region Save

    /// <summary>
    /// The watcher is stopped first so this write does not come back as a change event and reload
    /// the file. The finally block restarts it whether the write succeeds, throws or returns early.
    /// Exceptions from serialization or file access are not caught and reach the caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save()
    {
        try
        {
            StopFileWatcher();

            // The whole object is serialized to memory before any file or folder is touched,
            // leaving out the NonSerialized fields and the event's subscribers.
            var stream = new MemoryStream();
            Serialize(stream, this);

            // Off Windows no access rules are set: the folder is created if needed and the bytes
            // are written from the start of the file.
            if (!OperatingSystem.IsWindows())
            {
                _fileInfo.Directory?.Create();
                using var file = _fileInfo.Open(FileMode.OpenOrCreate);
                // GetBuffer returns the whole internal array, which can be longer than the data,
                // so only stream.Length bytes are written.
                file.Write(stream.GetBuffer(), 0, (int)stream.Length);
                return;
            }

            // The file's rules are built up here: the current user is made owner with full
            // control, and Administrators also get full control.
            var fileSecurity = new FileSecurity();

            #region CurrentIdentity
            var fileSystemAccessRules = fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>();
            var currentidentity = WindowsIdentity.GetCurrent().User;

            // Without a user SID for this process nothing is written, but the finally block still
            // restarts the watcher.
            if (currentidentity == null)
            {
                return;
            }

            foreach (var a in fileSystemAccessRules)
            {
                if (!a.IdentityReference.Equals(currentidentity))
                {
                    continue;
                }

                fileSecurity.RemoveAccessRule(a);
            }

            // The SID is turned into an account name to set the owner, then back into a SID for
            // the access rule.
            var identity = currentidentity.Translate(typeof(NTAccount));

            fileSecurity.SetOwner(identity);

            if (identity.Translate(typeof(SecurityIdentifier)) is SecurityIdentifier securityIdentifier)
            {
                fileSecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            }

            fileSecurity.AddAccessRule(new FileSystemAccessRule(currentidentity, FileSystemRights.FullControl, AccessControlType.Allow));
            #endregion

            #region Administrators
            // Built-in Administrators and Users are given by well-known SIDs rather than by
            // account names.
            var administratorsIdentity = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var usersIdentity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(administratorsIdentity, FileSystemRights.FullControl, AccessControlType.Allow));
            #endregion

            #region SetAccessControl

            // The parent folder's security is changed to make Administrators the owner and to give
            // full control to Users and Administrators. This security object is used only when the
            // licence folder has to be created.
            var directoryParent = _fileInfo.Directory?.Parent;
            System.Security.AccessControl.DirectorySecurity? c = null;

            if (directoryParent != null && directoryParent.Exists)
            {
                c = directoryParent.GetAccessControl();

                if (c != null)
                {
                    c.SetOwner(administratorsIdentity);
                    c.AddAccessRule(new FileSystemAccessRule(usersIdentity, FileSystemRights.FullControl, AccessControlType.Allow));
                    c.AddAccessRule(new FileSystemAccessRule(administratorsIdentity, FileSystemRights.FullControl, AccessControlType.Allow));
                }
            }

            if (_fileInfo.Directory is { Exists: false })
            {
                _fileInfo.Directory.Create(c);
            }

            System.Security.AccessControl.DirectorySecurity? directoryAccessSecurity = null;

            // Rules on an existing folder are stripped. If this process is an administrator all of
            // them go; otherwise every rule goes except those naming an administrator.
            if (_fileInfo.Directory is { Exists: true } directoryInfo)
            {
                directoryAccessSecurity = directoryInfo.GetAccessControl();

                if (directoryAccessSecurity != null)
                {
                    foreach (var a in directoryAccessSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>().Where(a => ProcessHelper.IsCurrentProcessAdmin() || !LocalAdministratorService.IsAdministrator(a.IdentityReference as SecurityIdentifier)))
                    {
                        directoryAccessSecurity.RemoveAccessRule(a);
                    }
                }
            }

            // SetAccessRuleProtection(true, false) turns inheritance off and drops the inherited
            // rules. As administrator, Administrators own the folder with full control and Users
            // may read. Otherwise the current user owns it, and both that user and Administrators
            // get full control.
            if (directoryAccessSecurity != null)
            {
                if (ProcessHelper.IsCurrentProcessAdmin())
                {
                    directoryAccessSecurity.SetOwner(administratorsIdentity);
                    directoryAccessSecurity.SetAccessRuleProtection(true, false);
                    directoryAccessSecurity.AddAccessRule(new FileSystemAccessRule(administratorsIdentity, FileSystemRights.FullControl, AccessControlType.Allow));
                    directoryAccessSecurity.AddAccessRule(new FileSystemAccessRule(usersIdentity, FileSystemRights.Read | FileSystemRights.Synchronize, AccessControlType.Allow));
                }
                else
                {
                    directoryAccessSecurity.SetOwner(identity);
                    directoryAccessSecurity.SetAccessRuleProtection(true, false);
                    directoryAccessSecurity.AddAccessRule(new FileSystemAccessRule(administratorsIdentity, FileSystemRights.FullControl, AccessControlType.Allow));

                    if (currentidentity != null)
                    {
                        directoryAccessSecurity.AddAccessRule(new FileSystemAccessRule(currentidentity, FileSystemRights.FullControl, AccessControlType.Allow));
                    }
                }

                _fileInfo.Directory?.SetAccessControl(directoryAccessSecurity);
            }

            #endregion

            // The file is opened with OpenOrCreate. The rules built above are applied to it only
            // when the process is not an administrator, and they are applied before the bytes are
            // written.
            var fs = _fileInfo.Open(FileMode.OpenOrCreate);

            if (!ProcessHelper.IsCurrentProcessAdmin())
            {
                fs.SetAccessControl(fileSecurity);
            }

            fs.Write(stream.GetBuffer(), 0, (int)stream.Length);
            fs.Close();
        }
        finally
        {
            StartFileWatcher();
        }
    }

    #endregion

    #region UpdateFromFile

    /// <summary>
    /// Copies UserId and LicenceBuffer from a freshly deserialized LicenceFile and raises Changed
    /// through OnChanged. A null read changes nothing and raises nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateFromFile()
    {
        var loadedInstance = ReadFile();

        if (loadedInstance == null)
        {
            return;
        }

        UserId = loadedInstance.UserId;
        LicenceBuffer = loadedInstance.LicenceBuffer;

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
    private LicenceFile? ReadFile()
    {
        // Waits while the writer still holds the file it has just changed. A missing, half-written or
        // unreadable file gives null, as in TokenFile, so the watcher keeps running and the last
        // licence read stays.
        try
        {
            // GetResult blocks the watcher thread for up to two seconds while the file is held
            // elsewhere. A missing file makes Open throw, and the catch turns that into null.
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
    /// Subscribers are kept out of the serialized data, so Save never writes delegates into the
    /// file.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler? Changed;

    #endregion

    #region File_Changed

    /// <summary>
    /// Every watcher event kind ends here and the event data is ignored. Because the whole file is
    /// re-read each time, one save that raises several events reloads several times.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void File_Changed(object sender, FileSystemEventArgs e)
    {
        UpdateFromFile();
    }

    #endregion

    #region Deserialize

    /// <summary>
    /// The binder admits only types from LicenceFile's assembly and the core library, and
    /// TypeFilterLevel.Low narrows what may be built further. A rejected type throws, which
    /// ReadFile turns into null, and a root object of another type gives null through the as cast.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static LicenceFile? Deserialize(Stream stream)
    {
        var formatter = new BinaryFormatter();
        formatter.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
        formatter.Binder = new RestrictedSerializationBinder(typeof(LicenceFile));
        var deSerializationContext = new StreamingContext(StreamingContextStates.File);
        formatter.Context = deSerializationContext;

        object result;
        result = formatter.Deserialize(stream);

        return result as LicenceFile;
    }

    #endregion

    #region Serialize

    /// <summary>
    /// Uses the same File streaming context as Deserialize and writes the whole object graph of
    /// licenceFile, minus its NonSerialized fields.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void Serialize(Stream stream, LicenceFile licenceFile)
    {
        var formatter = new BinaryFormatter();
        formatter.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
        var deSerializationContext = new StreamingContext(StreamingContextStates.File);
        formatter.Context = deSerializationContext;

        formatter.Serialize(stream, licenceFile);
    }

    #endregion
}
