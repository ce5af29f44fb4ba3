namespace Ixsato.Licence.Client.Infrastructure.Api.Http.Responses;

/// <summary>
/// The JSON error body a server sends with a failed status; only its message is read.
/// </summary>
public class RestApiError
{
    public string? Message { get; set; }
}
