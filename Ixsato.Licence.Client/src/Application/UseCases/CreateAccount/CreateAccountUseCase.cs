using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.UseCases.CreateAccount;
public class CreateAccountUseCase(LicenceSession session) : IUseCase<CreateAccountRequest, CreateAccountResponse>
{
    private readonly LicenceSession _session = session;

    public async Task<CreateAccountResponse> ExecuteAsync(CreateAccountRequest request)
    {
        // A refused request throws; the account is created once the users service takes it.
        await _session.UserApi.CreateUsersAsync([new CreateUserInfo { Email = request.Email }]);
        return new CreateAccountResponse(CreateAccountAnswer.CreateValid());
    }
}
