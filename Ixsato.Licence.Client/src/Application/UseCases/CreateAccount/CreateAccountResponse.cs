/*
 * Wraps the account-creation answer. Success is fixed at true and Message at null for every
 * instance.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.CreateAccount;

public class CreateAccountResponse(CreateAccountAnswer answer) : IUseCaseResponse
{
    private readonly CreateAccountAnswer _answer = answer;

    public bool Success => true;

    public string? Message => null;

    public CreateAccountAnswer Answer => _answer;
}
