/*
 * Static constructors that call routines of another class once, before their own class is first
 * used; the first class calls two routines in order, the second only one.
 */
using System.Runtime.CompilerServices;

internal sealed class ModuleStaticInitializer
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ModuleStaticInitializer()
    {
        CeFcm4kuMpCvdFmV8C.uTJxbl9WRAXV6jfcAd.K9otpUdIVy();
        CeFcm4kuMpCvdFmV8C.uTJxbl9WRAXV6jfcAd.WKeWCatUs();
    }
}
internal class StaticInitializer
{
    static StaticInitializer()
    {
        CeFcm4kuMpCvdFmV8C.uTJxbl9WRAXV6jfcAd.K9otpUdIVy();
    }
}
