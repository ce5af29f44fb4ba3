/*
 * Immutable flag telling whether a file passed validation, set once in the constructor. It does
 * not derive from EventArgs.
 */
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public class FileValidEventArgs
{
    private readonly bool _successfullyValided;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FileValidEventArgs(bool successfullyValided)
    {
        _successfullyValided = successfullyValided;
    }

    public bool SuccessfullyValided
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => _successfullyValided;
    }
}
