namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Answer of the shared licence check; Exception tells why it failed.
/// </summary>
public class ValidateLicenceAnswer
{
    public const string Success = "Success";
    public const string NotFound = "NotFound";
    public const string DoesNotExist = "DoesNotExist";
    public const string LicenceNotIssuedToWorkstation = "LicenceNotIssuedToWorkstation";
    public const string Error = "Error";

    public string Status { get; set; } = Error;
    public Exception? Exception { get; set; }
}
