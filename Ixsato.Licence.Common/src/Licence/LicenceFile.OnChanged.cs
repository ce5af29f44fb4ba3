using System;
using System.Runtime.CompilerServices;

namespace Ixsato.Licence.Common.Licence;

public partial class LicenceFile
{
    #region OnChanged

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnChanged(EventArgs e)
    {
        Changed?.Invoke(this, e);
    }

    #endregion
}
