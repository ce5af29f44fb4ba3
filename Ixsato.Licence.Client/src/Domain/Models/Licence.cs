using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// The licence loaded in the session: what the validator read from the stored licence. Inside
    /// Ixsato.Licence.Client.* write Domain.Models.Licence, since a bare Licence names the namespace
    /// Ixsato.Licence.
    /// </summary>
    public class Licence
    {
        /// <summary>
        /// Hardware id the licence is bound to.
        /// </summary>
        public string? HardwareId { get; set; }

        /// <summary>
        /// DateTime.MinValue while no licence is loaded.
        /// </summary>
        public DateTime ExpirationDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// The licence the update and the validation work on (LicenceSession.GetLicenceFromCache).
        /// </summary>
        public static Licence? Current { get; set; }

        /// <summary>
        /// The licence as the validator reads it.
        /// </summary>
        public byte[]? Buffer { get; set; }
        public string? UserId { get; set; }
        public LicenceType Type { get; set; }
        public LicenceSource Source { get; set; }

        /// <summary>
        /// The order the licence comes from and its serial number; null for a licence not from an
        /// order.
        /// </summary>
        public OrderData? Order { get; set; }
        public string? SerialNo { get; set; }

        /// <summary>
        /// Weighed against the application's (AppVersionProvider.CurrentApplicationMass); null when
        /// the licence names none.
        /// </summary>
        public int? RelativeMass { get; set; }

        /// <summary>
        /// A static licence is kept as it is, a dynamic one is updated from the licence server. Null
        /// counts as static.
        /// </summary>
        public bool? IsStatic { get; set; }
        public bool IsDynamic => IsStatic == false;

        /// <summary>
        /// Useable, and bound to the token's machine when a token is given and the licence names a
        /// hardware id.
        /// </summary>
        public bool IsValid(ILicenceLogger logger, Token? token)
        {
            if (!IsValidOrUseable(logger, token))
            {
                return false;
            }

            if (token != null && !string.IsNullOrEmpty(HardwareId) && HardwareId != token.Attributes.HardwareId)
            {
                logger.Info($"The {Type} licence is bound to another machine.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// It holds a licence that has not expired.
        /// </summary>
        public bool IsValidOrUseable(ILicenceLogger logger, Token? token)
        {
            if (Buffer is not { Length: > 0 })
            {
                return false;
            }

            if (ExpirationDate < DateTime.Now)
            {
                logger.Info($"The {Type} licence expired on {ExpirationDate}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the licence grants the licence type. Licences name no platform, so the
        /// bitness does not decide.
        /// </summary>
        public bool IsForOSIxsato(LicenceType licenceType, int bitness)
        {
            return (Type & licenceType) != 0;
        }

        /// <summary>
        /// The file of the licence in the licence folder: one per source and type.
        /// </summary>
        public string GetLicencePath(string directoryPath)
        {
            return Path.Combine(directoryPath, $"{Source}.{Type}.lic");
        }

        /// <summary>
        /// Two licences are the same licence when they have the same source, type and serial
        /// number; of the same licence, the one that expires later ranks higher.
        /// </summary>
        public static bool operator ==(Licence? left, Licence? right)
        {
            return ReferenceEquals(left, right) ||
                   left is not null && right is not null && left.Source == right.Source && left.Type == right.Type && left.SerialNo == right.SerialNo;
        }

        public static bool operator !=(Licence? left, Licence? right) => !(left == right);

        public static bool operator <(Licence left, Licence right) => left.ExpirationDate < right.ExpirationDate;

        public static bool operator >(Licence left, Licence right) => left.ExpirationDate > right.ExpirationDate;

        public override bool Equals(object? obj) => obj is Licence licence && this == licence;

        public override int GetHashCode() => HashCode.Combine(Source, Type, SerialNo);
    }
}
