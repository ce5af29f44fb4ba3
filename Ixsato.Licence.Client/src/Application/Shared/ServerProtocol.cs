using Ixsato.Licence.Client.Application.Constants;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Application.Protocols;

/// <summary>
/// The licence server's protocol as the update and validation use cases ask it. Each request goes
/// through the session's ports; the licences it keeps are the files of the licence folder
/// (PathProvider.LicenceDirectoryPath).
/// </summary>
public class ServerProtocol(LicenceSession session)
{
    private readonly LicenceSession _session = session;

    /// <summary>
    /// True once the licence server answered this client's protocol; the connection check asks
    /// until then.
    /// </summary>
    public bool IsServerProtocolVerified { get; set; }

    public bool IsFirstSuccessfulVerification { get; set; } = true;

    /// <exception cref="TokenNotSetException">The session holds no token.</exception>
    private Token Token => _session.Token ?? throw new TokenNotSetException();

    /// <summary>
    /// Logs the verification state the connection check reached.
    /// </summary>
    public void UpdateVerificationStatus()
    {
        _session.Logger.Info($"Server protocol verified: {IsServerProtocolVerified}; first verification pending: {IsFirstSuccessfulVerification}");
    }

    /// <summary>
    /// Asks the licence server to take the session's token under this client's API version. A
    /// server that no longer supports the version refuses it as UnsupportedApiVersion.
    /// </summary>
    public async Task<ServerProtocolVersionAnswer> AskServerProtocolVersionAsync()
    {
        try
        {
            await _session.AuthService.ValidateTokenAsync(Token);
            return new ServerProtocolVersionAnswer(true);
        }
        catch (ApiException ex) when (ex.ExceptionType == ExceptionType.BadRequestException_UnsupportedApiVersion)
        {
            return new ServerProtocolVersionAnswer(false);
        }
    }

    /// <summary>
    /// Shows the licence server this computer's key: true when it still takes the token and the
    /// licence's hardware is this machine's.
    /// </summary>
    public async Task<bool> ValidateComputerKeyAsync()
    {
        var hardwareId = _session.LicenceHardwareId;
        return await _session.AuthService.ValidateTokenAsync(Token) &&
               (string.IsNullOrEmpty(hardwareId) || hardwareId == _session.Validator.GetHardwareId());
    }

    /// <summary>
    /// The orders of the token's user.
    /// </summary>
    public Task<OrderData[]> AskEntitlementOrdersAsync()
    {
        return _session.OrderApi.GetAsync(Token);
    }

    /// <summary>
    /// Asks the licence server to bind a licence of the order to this machine.
    /// </summary>
    public async Task<(EntitleForLicence Status, LicenceInfo? Licence)> AskEntitleOrdersAsync(OrderData? order)
    {
        if (order == null)
        {
            return (EntitleForLicence.EO_NotEntitlable, null);
        }

        try
        {
            var licence = await _session.LicenceApi.CreateHardwareLicenceAsync(Token, order.Id, _session.Validator.GetHardwareId(), Environment.MachineName);
            return (EntitleForLicence.EO_Entitlable, licence);
        }
        catch (ApiException ex)
        {
            _session.Logger.Warn($"Order {order.Id} not entitled", ex);
            return (EntitleForLicence.EO_NotEntitlable, null);
        }
    }

    /// <summary>
    /// Downloads the licence of each of the user's orders.
    /// </summary>
    public async Task<Domain.Models.Licence[]> AskEntitlementLicenceAsync()
    {
        var licences = new List<Domain.Models.Licence>();
        foreach (var order in await AskEntitlementOrdersAsync())
        {
            licences.Add(await DownloadLicenceAsync(order.LicenceType, order));
        }

        return licences.ToArray();
    }

    /// <summary>
    /// Downloads the licence of the cached licence's type (else the type the product asks for) and
    /// saves it. EntitlementOrder takes it from the user's order of that type:
    /// NoOrderInEntitlement when there is none. A refusal gives the status it maps to.
    /// </summary>
    public async Task<UpdateLicenceAnswer> AskUpdateLicenceAsync(RequestedLicenceObject requestedLicenceObject)
    {
        var cached = _session.GetLicenceFromCache();
        var licenceType = cached is not null && cached.Type != LicenceType.None ? cached.Type : _session.PathProvider.GetFeatures().RequestedType;
        var order = cached?.Order;
        try
        {
            if (requestedLicenceObject == RequestedLicenceObject.EntitlementOrder && order == null)
            {
                order = (await AskEntitlementOrdersAsync()).FirstOrDefault(o => o.IsForOSIxsato(licenceType, _session.PathProvider.GetBitnessOperatingSystem()));
                if (order == null)
                {
                    return new UpdateLicenceAnswer { Status = UpdateLicenceAnswer.NoOrderInEntitlement };
                }
            }

            _session.SaveLicence(await DownloadLicenceAsync(order?.LicenceType ?? licenceType, order));
            return new UpdateLicenceAnswer { Status = UpdateLicenceAnswer.Success };
        }
        catch (ApiException ex)
        {
            return new UpdateLicenceAnswer { Status = StatusOf(ex), Message = ex.Message };
        }
    }

    /// <summary>
    /// The licence files of the licence folder.
    /// </summary>
    public IEnumerable<(string Path, Domain.Models.Licence Licence)> GetLicenceFilesFromLocalDir()
    {
        return Directory.EnumerateFiles(_session.PathProvider.LicenceDirectoryPath, "*.lic")
            .Select(path => (path, JsonConvert.DeserializeObject<Domain.Models.Licence>(File.ReadAllText(path))!))
            .ToArray();
    }

    /// <summary>
    /// The valid licence of the folder with the most relative mass that belongs to the serial
    /// number (the user), borrowed licences aside.
    /// </summary>
    public Domain.Models.Licence? GetValidLicenceFromLocalDir(string serialNumber, Token token)
    {
        return GetLicenceFilesFromLocalDir()
            .Select(file => file.Licence)
            .Where(licence => licence.Source != LicenceSource.Shared && licence.UserId == serialNumber && licence.IsValid(_session.Logger, token))
            .OrderByDescending(licence => licence.RelativeMass)
            .FirstOrDefault();
    }

    /// <summary>
    /// The useable licence of the folder of the given type with the most relative mass that
    /// belongs to the serial number (the user), borrowed licences aside.
    /// </summary>
    public Domain.Models.Licence? GetMostSuitableAvailableLicenceFile(LicenceType licenceType, string serialNumber, Token token)
    {
        return GetLicenceFilesFromLocalDir()
            .Select(file => file.Licence)
            .Where(licence => licence.Source != LicenceSource.Shared && licence.UserId == serialNumber &&
                              licence.IsForOSIxsato(licenceType, _session.PathProvider.GetBitnessOperatingSystem()) &&
                              licence.IsValidOrUseable(_session.Logger, token))
            .OrderByDescending(licence => licence.RelativeMass)
            .FirstOrDefault();
    }

    /// <summary>
    /// Checks the borrowed shared licence: it must exist, hold a licence the validator takes, be
    /// issued to the given hardware, and the licence server must still take the token.
    /// </summary>
    public async Task<ValidateLicenceAnswer> ValidateSharedLicenceAsync(HardwareAttributes? attributes)
    {
        var borrowed = _session.GetBorrowedLicenceFile();
        if (borrowed == null)
        {
            return new ValidateLicenceAnswer { Status = ValidateLicenceAnswer.DoesNotExist };
        }

        var licence = borrowed.Value.Licence;
        if (licence.Buffer is not { Length: > 0 })
        {
            return new ValidateLicenceAnswer { Status = ValidateLicenceAnswer.NotFound };
        }

        if (!string.IsNullOrEmpty(attributes?.HardwareId) && !string.IsNullOrEmpty(licence.HardwareId) && licence.HardwareId != attributes.HardwareId)
        {
            return new ValidateLicenceAnswer { Status = ValidateLicenceAnswer.LicenceNotIssuedToWorkstation };
        }

        try
        {
            _session.ReadLicence(licence.Buffer, LicenceSource.Shared);
            if (!_session.Validator.IsLicensed)
            {
                return new ValidateLicenceAnswer { Status = ValidateLicenceAnswer.Error, Exception = new InvalidSharedLicenceException() };
            }

            return new ValidateLicenceAnswer
            {
                Status = await _session.AuthService.ValidateTokenAsync(Token) ? ValidateLicenceAnswer.Success : ValidateLicenceAnswer.NotFound
            };
        }
        catch (Exception ex)
        {
            return new ValidateLicenceAnswer { Status = ValidateLicenceAnswer.Error, Exception = ex };
        }
    }

    /// <summary>
    /// The message to show for a failure.
    /// </summary>
    public string GetMessage(Exception? error)
    {
        return error?.Message ?? LicenseMessages.LicenceServerConnectionDidNotRespond;
    }

    /// <summary>
    /// The update status a refusal of the licence server maps to.
    /// </summary>
    public static string StatusOf(ApiException exception)
    {
        return exception.ExceptionType switch
        {
            ExceptionType.NotFoundException_InvalidUserId => UpdateLicenceAnswer.UserNotFound,
            ExceptionType.NotFoundException_InvalidHardwareId => UpdateLicenceAnswer.WorkstationNotFound,
            ExceptionType.NotFoundException_NoLicence or ExceptionType.UnauthorizedException_AllLicenceAreUsed or ExceptionType.UnauthorizedException_OrderLimitLicence => UpdateLicenceAnswer.NoLicenceInStock,
            ExceptionType.BadRequestException_PackageNotAcceptLicenceType => UpdateLicenceAnswer.InsufficientLicenceType,
            ExceptionType.UnauthorizedException_InvalidConnectionType => UpdateLicenceAnswer.LicenceModeDisabled,
            _ => UpdateLicenceAnswer.Failure
        };
    }

    /// <summary>
    /// Downloads the token user's licence of the type, from the order when one is given.
    /// </summary>
    private async Task<Domain.Models.Licence> DownloadLicenceAsync(LicenceType licenceType, OrderData? order)
    {
        var token = Token;
        var licence = _session.ReadLicence(await _session.LicenceApi.GetLicenceTokenAsync(token, _session.AppId, licenceType), LicenceSource.Server);
        if (licence.Type == LicenceType.None)
        {
            licence.Type = licenceType;
        }

        licence.UserId = token.UserId;
        licence.Order = order;
        licence.SerialNo = order?.SerialNo;
        licence.IsStatic = false;
        return licence;
    }
}
