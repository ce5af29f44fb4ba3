namespace Ixsato.Licence.Client.Domain.Enums;

/// <summary>
/// Connected is the zero value, so an unset TokenState reads as connected.
/// </summary>
public enum TokenState
{
    Connected,
    Disconnected
}
