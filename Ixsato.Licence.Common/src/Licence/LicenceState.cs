using System;

namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente les état possibles d'une licence.
    /// </summary>
    [Flags]
    public enum LicenceState
    {
        /// <summary>
        /// La licence est valide.
        /// </summary>
        Valid = 1 << 1,
        /// <summary>
        /// La licence est invalide.
        /// </summary>
        Invalid = 1 << 2,
        /// <summary>
        /// Le hardware de l'appareil ayant servi à générer la licence n'est pas le même que celui de l'appareil sur lequel on est en train de vérifier la licence.
        /// </summary>
        InvalidHID = 1 << 3,
        /// <summary>
        /// La date d'expiration de la licence est dépassée.
        /// </summary>
        LicenceExpired = 1 << 4,
    }
}
