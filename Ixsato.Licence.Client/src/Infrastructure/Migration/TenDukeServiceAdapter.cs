/*
 * Routes users to the TenDuke service using the migration config, and checks licences out and back
 * in over HTTP with a bearer token. Routing asks IMigrationConfigProvider afresh on each call.
 * Checkout and release each post the licensed item as JSON to a path under the given base URL.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Infrastructure.Networking.Http;

public class TenDukeService : ITenDukeService
{
    private readonly IMigrationConfigProvider _migrationConfig;

    public TenDukeService(IMigrationConfigProvider migrationConfig)
    {
        _migrationConfig = migrationConfig;
    }

    public bool IsTenDukeRoutedUser(string email, int appId)
    {
        // Only an explicit TenDuke entry routes the user there; with no entry the target is Legacy
        // and this returns false.
        return _migrationConfig.GetTargetForUser(email, appId) == MigrationTarget.TenDuke;
    }

    /// <summary>
    /// Every process start of a routed user goes through the licence check.
    /// </summary>
    public bool RequireValidationForProcessExecution(string apiKey)
    {
        return true;
    }

    /// <summary>
    /// No earlier validation failure is kept, so a refused refresh is never excused by one.
    /// </summary>
    public bool TryGetLastValidationFailure(string apiKey, RequestResult result, out string? failure)
    {
        failure = null;
        return false;
    }

    /// <summary>
    /// A first run with a refused or unreachable licence server stays closed.
    /// </summary>
    public bool AllowFirstRunOpenOnValidationFailure()
    {
        return false;
    }

    public async Task<bool> CheckoutLicenceAsync(
        string tenDukeUrl,
        string accessToken,
        string licensedItem)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
        var json = JsonConvert.SerializeObject(new { product = licensedItem });
        var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

        // A failure status gives false; transport errors and malformed JSON throw to the caller.
        var response = await http.PostAsync($"{tenDukeUrl}/licence/checkout", content).ConfigureAwait(false);
        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return false;
        }

        var data = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(result);
        // True when isAvailable or success in the body is true; a body with neither, or a literal
        // null, gives false.
        return data?.isAvailable == true || data?.success == true;
    }

    public async Task ReleaseLicenceAsync(
        string tenDukeUrl,
        string accessToken,
        string licensedItem)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
        var json = JsonConvert.SerializeObject(new { product = licensedItem });
        var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

        // The response status is not checked, so to the caller a refused release looks like a
        // successful one; only an exception shows a failure.
        await http.PostAsync($"{tenDukeUrl}/licence/release", content).ConfigureAwait(false);
    }
}
