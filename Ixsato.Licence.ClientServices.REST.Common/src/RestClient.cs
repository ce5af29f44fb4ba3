using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Runs a prepared <see cref="RestRequest"/> and hands back its answer read as T.
/// </summary>
public class RestClient
{
    public RestResponse<T> Execute<T>(RestRequest request)
    {
        return ExecuteAsync<T>(request).GetAwaiter().GetResult();
    }

    public async Task<RestResponse<T>> ExecuteAsync<T>(RestRequest request)
    {
        var response = await request.ExecuteAsync<object>().ConfigureAwait(false);
        return new RestResponse<T>(response != null ? LogijaHelper.GetLogijaResponse<T>(response) : default(T));
    }
}
