namespace Ixsato.Licence.Common.Licence
{
    public partial class TokenFile
    {
        /// <summary>
        /// Milliseconds to wait for the token file's mutex, as long as Save waits.
        /// </summary>
        private const int MutexTimeout = 10000;
    }
}
