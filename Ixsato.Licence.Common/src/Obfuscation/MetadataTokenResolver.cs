/*
 * Turns integer metadata tokens into runtime type and field handles, resolving each one against
 * the first module of the assembly that holds this class.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obfuscation
{
    internal class MetadataTokenResolver
    {
        /// <summary>
        /// Fetched once, when the class is first used, and shared by both resolve methods.
        /// </summary>
        internal static ModuleHandle Module = typeof(MetadataTokenResolver).Assembly.GetModules()[0].ModuleHandle;
        /// <summary>
        /// A token that is not valid in this module makes the resolve call throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle ResolveTypeHandle(Int32 token)
        {
            return Module.ResolveTypeHandle(token);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle ResolveFieldHandle(Int32 token)
        {
            return Module.ResolveFieldHandle(token);
        }
    }
}
