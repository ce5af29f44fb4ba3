/*
 * Kinds of connection a session can use: none, web, application or API key.
 */
namespace Ixsato.Licence.Client.Domain.Enums;

public enum ConnectionType
{
    None,
    Web,
    Application,
    ApiKey
}
