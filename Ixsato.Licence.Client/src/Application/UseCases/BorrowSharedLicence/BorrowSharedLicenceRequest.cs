using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence
{
    /// <summary>
    /// The date the shared licence is borrowed until (the token's expiration when unset), the
    /// licence type asked for (Share when None) and the hardware attributes of the borrowing machine
    /// (not checked when unset).
    /// </summary>
    public class BorrowSharedLicenceRequest : IUseCaseRequest
    {
        public DateTime ExpirationDate { get; set; }
        public LicenceType LicenceType { get; set; }
        public HardwareAttributes? TokenAttributes { get; set; }
    }
}
