/*
 * Exception subtype with no members; it does not implement IException.
 */
namespace Ixsato.Licence.Client.Domain.Exceptions
{
    public class TenDukeAuthRequiredException : Exception
    {
    }
}
