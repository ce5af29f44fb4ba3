/*
 * Fixed message texts kept as compile-time constants, so every caller shares one wording;
 * NoMoreLicencesInUse is the only one with placeholders.
 */
namespace Ixsato.Licence.Client.Application.Constants;

/// <summary>
/// Messages the connection check, licence update and licence validation give.
/// </summary>
public static class LicenseMessages
{
    public const string LicenceServerFailure = "The licence server cannot be reached";
    public const string IncompatibleServerProtocolVersion = "The licence server's protocol version does not match this client's";
    public const string LicenceServerConnectionDidNotRespond = "The licence server did not respond";
    public const string DeviceConfigurationHardwareIdMisssmatch = "The device's hardware ids do not match the registered ones";
    public const string HardwareIdRegistrationFailed = "The hardware id could not be registered";
    public const string NoLicenceInStock = "No licence is in stock";
    /// <summary>
    /// A composite format string: string.Format fills {0} and {1} in argument order, so 2 and 5
    /// give "No shared licence is free (2 of 5 available)".
    /// </summary>
    public const string NoMoreLicencesInUse = "No shared licence is free ({0} of {1} available)";
    public const string ModifiedLicenceFile = "The licence file was modified";
    public const string LicenceNotIssuedToWorkstation = "The licence was not issued to this workstation";
}
