namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Client for the ten-duke licensing service: checkout and release of a licence.
/// </summary>
public interface ITenDukeService
{
    /// <summary>
    /// Checks out the licence for the licensed item.
    /// </summary>
    Task<bool> CheckoutLicenceAsync(string tenDukeUrl, string accessToken, string licensedItem);

    /// <summary>
    /// Releases the licence for the licensed item.
    /// </summary>
    Task ReleaseLicenceAsync(string tenDukeUrl, string accessToken, string licensedItem);

    /// <summary>
    /// Whether this user (email or API key) is routed to the ten-duke backend for this app.
    /// </summary>
    bool IsTenDukeRoutedUser(string email, int appId);

    /// <summary>
    /// Whether starting the process requires the licence check for this API key.
    /// </summary>
    bool RequireValidationForProcessExecution(string apiKey);

    /// <summary>
    /// Gives an earlier validation failure that excuses this refused result, if one is kept.
    /// </summary>
    bool TryGetLastValidationFailure(string apiKey, RequestResult result, out string? failure);

    /// <summary>
    /// Whether a first run may open when the licence cannot be validated.
    /// </summary>
    bool AllowFirstRunOpenOnValidationFailure();
}
