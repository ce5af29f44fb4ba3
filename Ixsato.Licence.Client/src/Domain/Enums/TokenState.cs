namespace Ixsato.Licence.Client.Domain.Enums;

/// <summary>
/// Connected is the zero value, so an unset TokenState reads as connected.
/// </summary>
public enum TokenState
{
    Connected,
    Disconnected,
    /// <summary>
    /// There is no token.
    /// </summary>
    None,
    Valid,
    NotConnected,
    BadToken,
    Online,
    Locked
}

public static class TokenStateExtensions
{
    /// <summary>
    /// True when a token in this state can be used for licence operations: connected, valid,
    /// online or locked; false when there is none, it is disconnected, not connected or bad.
    /// </summary>
    public static bool CanOperate(this TokenState tokenState)
    {
        return tokenState is TokenState.Connected or TokenState.Valid or TokenState.Online or TokenState.Locked;
    }
}
