using System.Net;

namespace Ixsato.Licence.Client.Infrastructure.BffApi;

/// <summary>
/// A backend call answered with an unexpected status; the message is the server's, when it sent one.
/// </summary>
public class BffApiException : Exception
{
    public BffApiException(HttpStatusCode statusCode, string? message)
        : base(message)
    {
        StatusCode = statusCode;
    }

    public HttpStatusCode StatusCode { get; }
}
