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
    /// True when the user (email or API key) is routed to ten-duke for this application.
    /// </summary>
    bool IsTenDukeRoutedUser(string email, int appId);

    /// <summary>
    /// True when this process may run only after its licence has been validated.
    /// </summary>
    bool RequireValidationForProcessExecution(string apiKey);

    /// <summary>
    /// True when a failed validation of this key is already on record; failure then tells it.
    /// </summary>
    bool TryGetLastValidationFailure(string apiKey, RequestResult result, out string? failure);

    /// <summary>
    /// True when the first run may open although the validation failed.
    /// </summary>
    bool AllowFirstRunOpenOnValidationFailure();
}
