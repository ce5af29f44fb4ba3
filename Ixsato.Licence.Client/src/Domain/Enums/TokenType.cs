/*
 * Kind of token held: none, web or standalone.
 */
namespace Ixsato.Licence.Client.Domain.Enums;

public enum TokenType
{
    None,
    Web,
    StandAlone
}
