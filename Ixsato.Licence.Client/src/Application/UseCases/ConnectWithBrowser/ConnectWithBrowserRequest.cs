/*
 * Carries an optional email for a browser-based connection.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.ConnectWithBrowser;

public class ConnectWithBrowserRequest : IUseCaseRequest
{
    public string? Email { get; set; }
}
