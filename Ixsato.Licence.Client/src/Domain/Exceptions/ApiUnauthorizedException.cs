/*
 * ApiException subtype with no members, created only through its parameterless constructor.
 */
namespace Ixsato.Licence.Client.Domain.Exceptions
{
    public class ApiUnauthorizedException : ApiException
    {
    }
}
