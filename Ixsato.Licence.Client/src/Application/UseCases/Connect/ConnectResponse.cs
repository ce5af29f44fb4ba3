/*
 * Wraps the connection answer from ConnectUseCase. Success is fixed at true and Message at null
 * for every instance.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.Connect;

public class ConnectResponse(ConnectionAnswer answer) : IUseCaseResponse
{
    private readonly ConnectionAnswer _answer = answer;

    public bool Success => true;

    public string? Message => null;

    public ConnectionAnswer Answer => _answer;
}
