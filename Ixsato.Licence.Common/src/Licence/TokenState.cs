namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente les état possibles d'un jeton de licence.
    /// </summary>
    public enum TokenState
    {
        /// <summary>
        /// Le jeton de licence est connecté.
        /// </summary>
        Connected,
        /// <summary>
        /// Le jeton de licence est déconnecté.
        /// </summary>
        Disconnected,
    }
}
