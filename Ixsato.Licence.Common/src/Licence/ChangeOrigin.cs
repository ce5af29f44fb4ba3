namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente l'origine d'un changement.
    /// </summary>
    public enum ChangeOrigin
    {
        /// <summary>
        /// Initialisation.
        /// </summary>
        Initialize = 0,
        /// <summary>
        /// Action de l'utilisateur.
        /// </summary>
        User = 1,
        /// <summary>
        /// Traitement interne.
        /// </summary>
        Internal = 2,
        /// <summary>
        /// Fichier de licence.
        /// </summary>
        File = 3,
        /// <summary>
        /// Autre origine.
        /// </summary>
        Other = 4,
    }
}
