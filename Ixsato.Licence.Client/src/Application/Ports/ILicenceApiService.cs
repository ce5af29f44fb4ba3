using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for licence management (get, borrow shared, release shared, create hardware licence).
/// </summary>
public interface ILicenceApiService
{
    /// <summary>
    /// Returns the raw licence bytes, which take the same byte[] form as
    /// ILicenceStorage.LicenceBuffer and ILicenceValidator.LoadLicense.
    /// </summary>
    Task<byte[]> GetLicenceTokenAsync(Token token, int appId, LicenceType licenceType);
    Task<LicenceType[]> GetAccessibleLicenceTypeAsync(Token token, int appId);
    /// <summary>
    /// The borrow is bounded by expirationDate; the server may reject dates outside the order or
    /// token expiration (see ExceptionType).
    /// </summary>
    Task UseSharedLicenceAsync(Token token, int appId, DateTime expirationDate);
    Task ReleaseSharedLicenceAsync(Token token, int appId);
    /// <summary>
    /// Binds an order to one machine by hardware id and name.
    /// </summary>
    Task<LicenceInfo> CreateHardwareLicenceAsync(Token token, int orderId, string hardwareId, string hardwareName);
}
