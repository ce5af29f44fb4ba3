namespace Ixsato.Licence.Client.Application.Configuration;

/// <summary>
/// Names of the fields the REST adapters send to the licence API, in the query or in the body.
/// </summary>
public static class Field
{
    public const string Username = "Username";
    public const string Password = "Password";
    public const string ApiKey = "ApiKey";
    public const string Token = "Token";
    public const string AppId = "AppId";
    public const string LicenceType = "LicenceType";
    public const string ExpirationDate = "ExpirationDate";
    public const string OrderId = "OrderId";
    public const string HardwareId = "HardwareId";
    public const string HardwareName = "HardwareName";
    public const string UserId = "UserId";
}
