/*
 * Contract for exception types that expose a readable message.
 */
namespace Ixsato.Licence.Client.Domain.Exceptions;

public interface IException
{
    string Message { get; }
}
