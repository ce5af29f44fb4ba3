/*
 * Borrows a shared licence for the session. After the token check, it returns early in two cases:
 * a borrowed licence on file that is still valid or useable, or a caller hardware id that differs
 * from this machine's. Otherwise it registers the borrow at the server, then reads the downloaded
 * licence as Shared, saves it and marks the token with both end dates. A server refusal is mapped
 * to a borrow status, and only a stock refusal leads to counting licences from the user's orders.
 * ApiExceptions come back as responses, while other exceptions propagate.
 */
using System.Threading.Tasks;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Protocols;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence
{
    /// <summary>
    /// Borrows a shared licence from the licence server until a date and keeps it as the borrowed
    /// licence of the licence folder and the stored licence; the token then holds the borrow.
    /// </summary>
    public class BorrowSharedLicenceUseCase : IUseCase<BorrowSharedLicenceRequest, BorrowSharedLicenceResponse>
    {
        private readonly LicenceSession _session;

        public BorrowSharedLicenceUseCase(LicenceSession session)
        {
            _session = session;
        }

        public async Task<BorrowSharedLicenceResponse> ExecuteAsync(BorrowSharedLicenceRequest request)
        {
            // The token is checked first, as for the release.
            _session.CheckTokenBeforeRequest();
            Token token = _session.Token;

            // A borrowed licence that has expired or is missing falls through to a fresh borrow
            // instead of answering SessionAlreadyHasBorrowedLicence.
            if (_session.GetBorrowedLicenceFile()?.Licence is { } borrowed && borrowed.IsValidOrUseable(_session.Logger, token))
            {
                return new BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer.CreateValid(), BorrowLicenceAnswer.SessionAlreadyHasBorrowedLicence);
            }

            // A null or empty hardware id skips this check, so only a set id that differs from
            // this machine's refuses the borrow.
            if (!string.IsNullOrEmpty(request.TokenAttributes?.HardwareId) && request.TokenAttributes.HardwareId != _session.Validator.GetHardwareId())
            {
                var exception = new InvalidSharedLicenceException();
                return new BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer.CreateInvalid(exception), BorrowLicenceAnswer.LicenceBorrowingWorkstationNotVerified, exception);
            }

            // Defaults: None becomes Share, and an unset date (the DateTime default) becomes the
            // token's own expiration.
            LicenceType licenceType = request.LicenceType == LicenceType.None ? LicenceType.Share : request.LicenceType;
            DateTime expirationDate = request.ExpirationDate == default ? token.ExpirationDate : request.ExpirationDate;
            try
            {
                // The borrow is registered before the licence is fetched, so a refusal here leaves
                // nothing saved and the token unchanged.
                await _session.LicenceApi.UseSharedLicenceAsync(token, _session.AppId, expirationDate);

                var licence = _session.ReadLicence(await _session.LicenceApi.GetLicenceTokenAsync(token, _session.AppId, licenceType), LicenceSource.Shared);
                // Type, user and IsStatic are set after reading, overriding whatever the
                // downloaded licence carried.
                licence.Type = licenceType;
                licence.UserId = token.UserId;
                licence.IsStatic = false;
                _session.SaveLicence(licence);

                // The borrow ends at the date asked for; the licence's own end stays readable.
                token.IsBorrowShareLicence = true;
                token.LicenceType = licenceType;
                token.TrueLicenceExpirationDate = licence.ExpirationDate;
                token.LicenceExpirationDate = expirationDate;
                _session.SetToken(token);

                return new BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer.CreateValid(), BorrowLicenceAnswer.Success);
            }
            catch (ApiException ex)
            {
                // NoLicence becomes NotExisting here instead of the NoLicenceInStock that StatusOf
                // gives it. As a result, only the all-used and order-limit refusals reach the
                // counting branch.
                string status = ex.ExceptionType == ExceptionType.NotFoundException_NoLicence ? BorrowLicenceAnswer.NotExisting : ServerProtocol.StatusOf(ex);
                if (status != BorrowLicenceAnswer.NoAvailableSharedLicence)
                {
                    return new BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer.CreateInvalid(ex), status, ex);
                }

                // None is free: the orders of the type tell how many there are.
                var orders = (await _session.OrderApi.GetAsync(token)).Where(o => o.IsForOSIxsato(licenceType, _session.PathProvider.GetBitnessOperatingSystem())).ToArray();
                // Example: two matching orders of 5 and 3 licences, with 4 and 3 already issued,
                // give AllLicences 8 and AvailableLicences 1. An order with null Licences counts
                // as having none issued.
                return new BorrowSharedLicenceResponse(BorrowSharedLicenceAnswer.CreateInvalid(ex), status, ex)
                {
                    AllLicences = orders.Sum(o => o.NumberLicence),
                    AvailableLicences = orders.Sum(o => o.NumberLicence - (o.Licences?.Count() ?? 0))
                };
            }
        }
    }
}
