/*
 * Keeps a licence token, its state and its type in an AES-encrypted XML file, and keeps each
 * instance in step with that file. Getters reload through UpdateFromFile, ReadFile and
 * Deserialize, and keep cached values when the file is missing, empty or unreadable. Setters write
 * the whole object through Save and Serialize. Besides the in-process lock object, reads and
 * writes take a named system mutex derived from the file path, so separate processes using one
 * file take turns. A FileSystemWatcher, active only after StartFileWatcher, reloads on outside
 * changes and raises Changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;
using Ixsato.Licence.Services.Models;

namespace Ixsato.Licence.Common.Licence
{
    [Serializable]
    public partial class TokenFile
    {
        #region Variables

        /// <summary>
        /// Guards reads and writes within the process and may be shared through the constructor. It
        /// stays null for objects from the private constructor, so Save skips them.
        /// </summary>
        [NonSerialized] private object _lock;
        [NonSerialized] private readonly FileInfo _fileInfo;
        [NonSerialized] private FileSystemWatcher _fileWatcher;
        [NonSerialized] private Mutex _fileMutex;
        private TokenState _tokenState;
        private TokenType _tokenType;
        private Token _token;

        #endregion

        #region Private Methods

        /// <summary>
        /// Leaves lock and file unset; on such an object, Save returns at once and setters write
        /// nothing.
        /// </summary>
        private TokenFile()
        {
        }

        #endregion

        #region Public Properties

        public TokenState TokenState
        {
            get
            {
                // Reloads on every read so a token written by another process is seen; a failed
                // read returns the last cached value.
                UpdateFromFile();
                return _tokenState;
            }
            set
            {
                _tokenState = value;
                // Each setter rewrites the whole file, so changing all three properties saves
                // three times.
                Save();
            }
        }

        public TokenType TokenType
        {
            get
            {
                UpdateFromFile();
                return _tokenType;
            }
            set
            {
                _tokenType = value;
                Save();
            }
        }

        public Token Token
        {
            get
            {
                UpdateFromFile();
                return _token;
            }
            set
            {
                _token = value;
                Save();
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Reads the licence-token from the given file.
        /// Creates the file if not exists.
        /// It is possible to pass a lock object to ensure threadsafety. 
        /// </summary>
        /// <param name="filePath">Token-File-Name</param>
        /// <param name="lock">If this param is null, tokenfile creates it's own lock object</param>
        public TokenFile(string filePath, object @lock)
        {
            // With a null lock an instance only excludes itself; a shared object makes several
            // instances wait for each other.
            _lock = @lock ?? new object();
            _fileInfo = new FileInfo(filePath);

            lock (_lock)
            {
                // A missing file is written from the unset fields, so later reads find a file.
                if (!_fileInfo.Exists)
                    Save();
                
                InitFileWatcher();
            }

            // Loads the stored token into the fields; UpdateFromFile takes the lock itself.
            UpdateFromFile();
        }

        #endregion Constructor

        #region Event

        [NonSerialized]
        private EventHandler _changed;
        /// <summary>
        /// Raised when the licence file was changed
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
        /// Starts the autoupdate if an other instance of tokenfile changes the file (e.g. the tokenmanager)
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
            if (_lock == null)
                return;

            if (_fileInfo == null)
                return;

            lock (_lock)
            {
                // The mutex name is the full path with directory separators turned into
                // underscores, so /var/app/token.dat becomes _var_app_token.dat. On Windows a
                // backslash in a mutex name is reserved for a namespace prefix.
                var fileMutex = new Mutex(false, _fileInfo.FullName.Replace(Path.DirectorySeparatorChar, '_'));
                // Waits up to MutexTimeout for a holder in this or another process; on timeout
                // nothing is written and an IOException carrying the path is thrown.
                if (!fileMutex.WaitOne(MutexTimeout))
                    throw new IOException(_fileInfo.FullName);
                try
                {
                    using Stream stream = _fileInfo.Create();
                    // Create has already truncated the file, and this writes the encrypted XML
                    // into it.
                    Serialize(stream, this);

                    _fileInfo.Refresh();
                    // Returning here still runs the finally block, so the mutex is released on
                    // every platform.
                    if (!OperatingSystem.IsWindows())
                        return;

                    var accessControl = _fileInfo.GetAccessControl();
                    var currentidentity = WindowsIdentity.GetCurrent().User;
                    // Looks for an allow rule, explicit or inherited, that grants the current user
                    // exactly FullControl; a rule with other rights does not count.
                    bool exists = accessControl.GetAccessRules(true, true, typeof(SecurityIdentifier)).OfType<FileSystemAccessRule>().Any(a => a.IdentityReference == currentidentity && a.AccessControlType == AccessControlType.Allow && a.FileSystemRights == FileSystemRights.FullControl);
                    if (!exists)
                    {
                        // SetAccessRule replaces the user's allow rules with this single
                        // FullControl rule, and the next line writes it to the file.
                        accessControl.SetAccessRule(new FileSystemAccessRule(currentidentity, FileSystemRights.FullControl, AccessControlType.Allow));
                        _fileInfo.SetAccessControl(accessControl);
                    }
                }
                finally
                {
                    // Release comes before Close, and both run even when writing or setting access
                    // rules throws.
                    fileMutex.ReleaseMutex();
                    fileMutex.Close();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the licencefile from disk
        /// </summary>
        private void UpdateFromFile()
        {
            lock (_lock)
            {
                _fileInfo.Refresh();

                if (!_fileInfo.Exists)
                    return;
                
                // Reads into a separate instance so only the three data fields are copied below;
                // the lock, file, watcher and handlers stay in place.
                var tokenFileNew = ReadFile();
                if (tokenFileNew == null)
                    return;

                _tokenState = tokenFileNew._tokenState;
                _tokenType = tokenFileNew._tokenType;
                _token = tokenFileNew._token;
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

        private TokenFile ReadFile()
        {
            if (_fileInfo == null)
                return null;

            // Same name as in Save, so a read waits while another instance or process is writing
            // the same path.
            var fileMutex = new Mutex(false, _fileInfo.FullName.Replace(Path.DirectorySeparatorChar, '_'));
            fileMutex.WaitOne(TokenFile.MutexTimeout, true);

            try
            {
                _fileInfo.Refresh();

                // An empty file yields null instead of reaching the decryptor.
                if (_fileInfo.Length <= 0L)
                    return null;

                using Stream stream = _fileInfo.OpenRead();
                return Deserialize(stream);
            }
            catch
            {
                // Any failure while opening or reading gives null, so UpdateFromFile keeps the
                // cached values.
                return null;
            }
            finally
            {
                fileMutex.ReleaseMutex();
                fileMutex.Close();
            }
        }

        /// <summary>
        /// Returns the 128bit key for encryption/decryption
        /// </summary>
        /// <returns>Key</returns>
        private static byte[] NewKey()
        {
            // Serialize and Deserialize must use this same fixed key; changing it makes existing
            // files unreadable, and Deserialize then returns null.
            Guid guid = new Guid("00000000-0000-0000-0000-000000000001");
            return guid.ToByteArray();
        }

        /// <summary>
        /// Returns the 128bit IV for encryption/decryption
        /// </summary>
        /// <returns>IV</returns>
        private static byte[] NewIv()
        {
            // Fixed like the key, so every file is written and read with the same IV.
            Guid guid = new Guid("00000000-0000-0000-0000-000000000002");
            return guid.ToByteArray();
        }

        /// <summary>
        /// Converting license file data structure to encrypted byte stream data
        /// </summary>
        /// <param name="stream">Byte stream where the informatiosn are saved in</param>
        /// <param name="tokenFile">License information object</param>
        private static void Serialize(Stream stream, TokenFile tokenFile)
        {
            //Encryption
            using Aes aes = new AesManaged();
            aes.Key = NewKey();
            aes.IV = NewIv();

            // Disposing the CryptoStream when the method ends writes the final padded block, so
            // the file is complete only after Serialize returns.
            using var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write);
            new XmlSerializer(typeof(TokenFile)).Serialize(cryptoStream, tokenFile);
        }

        private void File_Changed(object sender, FileSystemEventArgs e)
        {
            // Runs on a watcher thread; it reloads under the lock, then raises Changed with empty
            // EventArgs. A single save can cause several notifications.
            UpdateFromFile();
            _changed?.Invoke(this, new());
        }

        /// <summary>
        /// Converts encrypted byte stream data in a token file object data structure
        /// </summary>
        /// <param name="stream">Byte stream to convert</param>
        /// <returns>Converted license file</returns>
        private static TokenFile Deserialize(Stream stream)
        {
            // Any error, such as a wrong key, bad padding or invalid XML, gives null rather than
            // an exception.
            try
            {
                //Encryption
                using (Aes aes = new AesManaged())
                {
                    aes.Key = NewKey();
                    aes.IV = NewIv();

                    using (var cryptoStream = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        return (TokenFile)new XmlSerializer(typeof(TokenFile)).Deserialize(cryptoStream);
                    }
                }
            }
            catch
            {
                return null;
            }
        }
#endregion Private Methods
    }
}
