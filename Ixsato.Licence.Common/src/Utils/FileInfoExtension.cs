/*
 * Opens a file as a FileStream, retrying while the open fails with an I/O error, until a timeout
 * runs out. The shorter overloads only pick defaults, access from the mode and sharing from the
 * access, and then pass down to the overload with the retry loop.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ixsato.Licence.Common.Utils.Logging;

namespace Ixsato.Licence.Common.Utils
{
    public static class FileInfoExtension
    {
        public static async Task<FileStream> Open(this FileInfo fileInfo, FileMode mode, TimeSpan timeOut)
        {
            // FileStream accepts Append only with write access, so Append and the other creating
            // or truncating modes get Write; Open and OpenOrCreate get ReadWrite.
            var fileAccess = mode switch

            {
                FileMode.Create => FileAccess.Write,
                FileMode.CreateNew => FileAccess.Write,
                FileMode.Truncate => FileAccess.Write,
                FileMode.Append => FileAccess.Write,
                _ => FileAccess.ReadWrite
            };

            return await Open(fileInfo, mode, fileAccess, timeOut);
        }

        public async static Task<FileStream> Open(this FileInfo fileInfo, FileMode mode, FileAccess access, TimeSpan timeOut)
        {
            var fileShare = access switch
            {
                FileAccess.Read => FileShare.Read,
                FileAccess.Write => FileShare.Write,
                FileAccess.ReadWrite => FileShare.ReadWrite,
                _ => FileShare.None
            };

            return await Open(fileInfo, mode, access, fileShare, timeOut);
        }

        public async static Task<FileStream> Open(this FileInfo fileInfo, FileMode mode, FileAccess access, FileShare share, TimeSpan timeOut)
        {
            // Tries are spaced a tenth of the timeout apart, so a 5-second timeout gives a try
            // about every 500 ms, about ten tries in all.
            var waitDelay = timeOut.TotalMilliseconds / 10;
            var delayTimeOut = Task.Delay(timeOut);
            // This starts completed, so the first try happens at once; with a zero timeout the
            // loop never runs and the TimeoutException is thrown straight away.
            var delayFileOpen = Task.Delay(TimeSpan.Zero);

            while (!delayTimeOut.IsCompleted)
            {
                await delayFileOpen;

                delayFileOpen = Task.Delay(TimeSpan.FromMilliseconds(waitDelay));

                try
                {
                    return new FileStream(fileInfo.FullName, mode, access, share);
                }
                catch (IOException ex)
                {
                    var cantOpenMessage = "Impossible to open '" + fileInfo.FullName + "'. Error : '" + ex.Message + "'. Try again...";
                    if (LicenceLoggerFactory.IsInitialized)
                        LicenceLoggerFactory.Logger.Info(cantOpenMessage);

                    // This one error code is rethrown at once instead of retried; other
                    // IOExceptions are logged and retried, and exceptions that are not
                    // IOExceptions pass straight out.
                    if (ex.HResult == -2147024894) //nofile
                        throw new IOException(cantOpenMessage, ex);
                }
            }

            throw new TimeoutException("Time out attaining during '" + timeOut.TotalMilliseconds + "' ms. Impossible to open file : '" + fileInfo.FullName + "'");
        }
    }
}
