using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.CreateAccount;
public class CreateAccountUseCase(LicenceSession session) : IUseCase<CreateAccountRequest, CreateAccountResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<CreateAccountResponse> ExecuteAsync(CreateAccountRequest request)
    {
        // First() throws when the service returns no answer; only the first answer is kept.
        IEnumerable<CreateAccountAnswer> result = await _session.Service.CreateNewAccountAsync(request.Email);
        return new CreateAccountResponse(result.First());
    }
}
