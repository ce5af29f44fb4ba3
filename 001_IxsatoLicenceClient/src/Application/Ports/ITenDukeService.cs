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
}
