/*
 * Carries the input for a connect call: either an API key or a login and password, with IsApiKey
 * choosing between them. The two factory methods set the matching fields and the flag together.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.Connect;

public class ConnectRequest : IUseCaseRequest
{
    public string
        Login
    {
        get;
        set;
    }

    public string
        Password
    {
        get;
        set;
    }

    public string
        ApiKey
    {
        get;
        set;
    }

    /// <summary>
    /// ConnectUseCase takes the API key path only when this is true and ApiKey is not null.
    /// </summary>
    public bool IsApiKey { get; set; }

    public static ConnectRequest WithApiKey(string apiKey)
    {
        return new ConnectRequest
        {
            ApiKey = apiKey,
            IsApiKey = true
        };
    }

    public static ConnectRequest WithCredentials(string login, string password)
    {
        return new ConnectRequest
        {
            Login = login,
            Password = password,
            IsApiKey = false
        };
    }
}
