/*
 * Carries the email address for a new account.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.CreateAccount;

public class CreateAccountRequest : IUseCaseRequest
{
    public string Email { get; set; }
}
