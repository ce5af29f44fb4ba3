namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente les types possibles d'un jeton de licence.
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// Non défini.
        /// </summary>
        None,
        /// <summary>
        /// Jeton web s'authentifiant avec le login + mdp ou avec une apikey.
        /// </summary>
        Web,
        /// <summary>
        /// Cle usb jeton autonome, pas de possibilité de s'authentifier sur une plateforme web.
        /// </summary>
        StandAlone,
    }
}
