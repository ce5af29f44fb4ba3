/*
 * Wraps the answer for a browser connection. Success is fixed at true and Message at null.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.ConnectWithBrowser;

public class ConnectWithBrowserResponse(ConnectionAnswer answer) : IUseCaseResponse
{
    private readonly ConnectionAnswer _answer = answer;

    public bool Success => true;

    public string? Message => null;

    public ConnectionAnswer Answer => _answer;
}
