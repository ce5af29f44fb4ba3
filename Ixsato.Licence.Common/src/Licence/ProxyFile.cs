/*
 * Keeps proxy server, port, login and password in an AES-encrypted XML file, and keeps each
 * instance in step with that file. Every property getter first reloads the file through
 * UpdateFromFile, ReadFile and Deserialize. If the file is missing, empty or unreadable, the
 * getter keeps the cached values. Every setter writes the whole object back through Save and
 * Serialize. The constructor creates the file when it is absent and prepares a FileSystemWatcher,
 * which raises nothing until StartFileWatcher; on a change it reloads and raises Changed. All file
 * access runs under one lock object, so instances sharing a lock take turns.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml.Serialization;

namespace Ixsato.Licence.Common.Licence
{
    [Serializable]
    public partial class ProxyFile
    {
        #region Variables

        /// <summary>
        /// Guards every read and write and may be shared with other instances through the
        /// constructor. It stays null in objects built by the private constructor, which is why
        /// Save checks it.
        /// </summary>
        [NonSerialized] private object _lock;
        /// <summary>
        /// FileInfo caches Exists and Length, so the read and write paths call Refresh before
        /// relying on them.
        /// </summary>
        [NonSerialized] private readonly FileInfo _fileInfo;
        [NonSerialized] private FileSystemWatcher _fileWatcher;
        private string _server;
        private string _port;
        private string _login;
        private string _password;

        #endregion

        #region Private Methods

        /// <summary>
        /// Leaves the lock and file unset; on an object made this way, Save returns without
        /// writing, so setting its properties touches no file.
        /// </summary>
        private ProxyFile()
        {
        }

        #endregion

        #region Public Properties

        public string Server
        {
            get
            {
                // Reloads on every read so a value written by another instance is seen; if the
                // file cannot be read, the last cached value is returned.
                UpdateFromFile();
                return _server;
            }
            set
            {
                _server = value;
                // Each setter rewrites the whole file, so setting Server and then Port saves
                // twice.
                Save();
            }
        }

        public string Port
        {
            get
            {
                UpdateFromFile();
                return _port;
            }
            set
            {
                _port = value;
                Save();
            }
        }

        public string Login
        {
            get
            {
                UpdateFromFile();
                return _login;
            }
            set
            {
                _login = value;
                Save();
            }
        }

        public string Password
        {
            get
            {
                UpdateFromFile();
                return _password;
            }
            set
            {
                _password = value;
                Save();
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Reads the proxy-definition from the given file.
        /// Creates the file if not exists.
        /// It is possible to pass a lock object to ensure threadsafety. 
        /// </summary>
        /// <param name="filePath">Proxy-File-Name</param>
        /// <param name="lock">If this param is null, the proxy file creates it's own lock object</param>
        public ProxyFile(string filePath, object @lock)
        {
            // With a null lock an instance only excludes itself; passing one object to several
            // instances makes them wait for each other.
            _lock = @lock ?? new object();
            _fileInfo = new FileInfo(filePath);

            lock (_lock)
            {
                // A missing file is written from the still-unset fields, so later reads find a
                // file.
                if (!_fileInfo.Exists)
                    Save();

                InitFileWatcher();
            }
            
            // Loads the stored values into the fields; UpdateFromFile takes the lock on its own.
            UpdateFromFile();
        }

        #endregion Constructor

        #region Event

        [NonSerialized]
        private EventHandler _changed;
        /// <summary>
        /// Raised when the proxy file was changed
        /// </summary>
        public event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        #endregion

        #region public Methods

        /// <summary>
        /// True if the file-watcher was started
        /// </summary>
        public bool FileWatcherIsStarted
        {
            // False until StartFileWatcher is called, because a new FileSystemWatcher does not
            // raise events.
            get { return _fileWatcher.EnableRaisingEvents; }
        }

        /// <summary>
        /// Starts the autoupdate if an other instance changes the file
        /// </summary>
        public void StartFileWatcher()
        {
            _fileWatcher.EnableRaisingEvents = true;
        }

        public void StopFileWatcher()
        {
            _fileWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Applies all propery changes to disk
        /// </summary>
        public void Save()
        {
            // Objects from the private constructor have neither lock nor file, so Save does
            // nothing for them.
            if (_lock == null)
                return;

            if (_fileInfo == null)
                return;

            lock (_lock)
            {
                // The type-wide lock keeps any two ProxyFile instances in this process from
                // writing at once, even when they hold different instance locks.
                lock (typeof(ProxyFile))
                {
                    // Create truncates an existing file before the encrypted XML is written into
                    // it.
                    using (Stream stream = _fileInfo.Create())
                    {
                        Serialize(stream, this);
                    }
                    _fileInfo.Refresh();

                    // Access rules are only adjusted on Windows; elsewhere the write alone is the
                    // whole save.
                    if (!OperatingSystem.IsWindows())
                        return;

                    var accessControl = _fileInfo.GetAccessControl();
                    var currentidentity = WindowsIdentity.GetCurrent().User;
                    // Looks for an allow rule, explicit or inherited, that grants the current user
                    // exactly FullControl; a rule with narrower or extra rights does not count.
                    bool exists = accessControl.GetAccessRules(true, true, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>().Any(a => a.IdentityReference == currentidentity && a.AccessControlType == AccessControlType.Allow && a.FileSystemRights == FileSystemRights.FullControl);
                    if (!exists)
                    {
                        // SetAccessRule replaces the user's allow rules with this single
                        // FullControl rule, and the next line writes the change to the file.
                        accessControl.SetAccessRule(new FileSystemAccessRule(currentidentity, FileSystemRights.FullControl, AccessControlType.Allow));
                        _fileInfo.SetAccessControl(accessControl);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the proxy file from disk
        /// </summary>
        private void UpdateFromFile()
        {
            lock (_lock)
            {
                _fileInfo.Refresh();

                if (!_fileInfo.Exists)
                    return;

                // Reads into a separate instance and copies only its four fields below, so the
                // lock, file, watcher and handlers of this object stay in place.
                var proxyFileNew = ReadFile();
                if (proxyFileNew == null)
                    return;

                _server = proxyFileNew._server;
                _port = proxyFileNew._port;
                _login = proxyFileNew._login;
                _password = proxyFileNew._password;
            }
        }

        private void InitFileWatcher()
        {
            // Watches just this file name in its directory; an empty string is passed when the
            // path has no directory part.
            _fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(_fileInfo.FullName) ?? string.Empty, Path.GetFileName(_fileInfo.FullName));
            _fileWatcher.Changed += File_Changed;
            _fileWatcher.IncludeSubdirectories = false;
        }

        private ProxyFile ReadFile()
        {
            // Matches both a null FileInfo and a file absent by its cached state; Refresh then
            // updates Length.
            if (_fileInfo is not { Exists: true })
                return null;

            _fileInfo.Refresh();

            // An empty file yields null instead of reaching the decryptor.
            if (_fileInfo.Length <= 0L)
                return null;

            try
            {
                using (Stream stream = _fileInfo.OpenRead())
                    return Deserialize(stream);
            }
            catch
            {
                // Open or read failures also end as null, leaving the caller's values unchanged.
                return null;
            }
        }

        /// <summary>
        /// Returns the 128bit key for encryption/decryption
        /// </summary>
        /// <returns></returns>
        private static byte[] NewKey()
        {
            // Serialize and Deserialize must use the same fixed key; changing it makes existing
            // files unreadable, and Deserialize then returns null.
            return Guid.Parse("00000000-0000-0000-0000-000000000001").ToByteArray();
        }

        /// <summary>
        /// Returns the 128bit IV for encryption/decryption
        /// </summary>
        /// <returns></returns>
        private static byte[] NewIv()
        {
            // Fixed like the key, so every file is written and read with the same IV.
            return Guid.Parse("00000000-0000-0000-0000-000000000002").ToByteArray();
        }

        /// <summary>
        /// Converts encrypted byte stream data in a proxy file object data structure
        /// </summary>
        /// <param name="stream">Byte stream to convert</param>
        /// <returns>Converted proxy file</returns>
        private static ProxyFile Deserialize(Stream stream)
        {
            // Any error, such as a wrong key, bad padding or invalid XML, gives null, which
            // callers treat as keeping their cached values.
            try
            {
                //Encryption
                using (Aes aes = new AesManaged())
                {
                    aes.Key = NewKey();
                    aes.IV = NewIv();

                    using (var cryptoStream = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        return (ProxyFile)new XmlSerializer(typeof(ProxyFile)).Deserialize(cryptoStream);
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converting proxy file data structure to encrypted byte stream data
        /// </summary>
        /// <param name="stream">Byte stream where the informatiosn are saved in</param>
        /// <param name="proxyFile">Proxy information object</param>
        private static void Serialize(Stream stream, ProxyFile proxyFile)
        {
            //Encryption
            using (Aes aes = new AesManaged())
            {
                aes.Key = NewKey();
                aes.IV = NewIv();

                // Disposing the CryptoStream writes the final padded block, so the file is
                // complete only once this using ends.
                using (var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    new XmlSerializer(typeof(ProxyFile)).Serialize(cryptoStream, proxyFile);
                }
            }
        }

        /// <summary>
        /// Runs on a watcher thread: it reloads under the lock, then raises Changed with empty
        /// EventArgs. A single save can cause several notifications, each leading to a reload.
        /// </summary>
        private void File_Changed(object sender, FileSystemEventArgs e)
        {
            UpdateFromFile();
            _changed?.Invoke(this, new());
        }


        #endregion Private Methods
    }
}
