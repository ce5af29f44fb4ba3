/*
 * Provides an Initialize method with an empty body, so calling it does nothing.
 */
using System.Runtime.CompilerServices;

namespace Obfuscation
{
    internal class RuntimeStub
    {
        private static bool initialized;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }
    }
}
