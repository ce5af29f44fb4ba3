// Stand-in for the obfuscator's runtime class that Ixsato.Licence.Common's RuntimeInitializers.cs calls. The real
// runtime ships with the obfuscated build only; this one does nothing and decodes nothing.
// Compiled into Ixsato.Licence.Common (see its project file).

namespace CeFcm4kuMpCvdFmV8C
{
    internal static class uTJxbl9WRAXV6jfcAd
    {
        /// <summary>No-op.</summary>
        internal static void K9otpUdIVy()
        {
        }

        /// <summary>No-op.</summary>
        internal static void WKeWCatUs()
        {
        }
    }
}
