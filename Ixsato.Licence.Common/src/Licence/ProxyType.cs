namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente les types de Proxy possibles.
    /// </summary>
    public enum ProxyType
    {
        /// <summary>
        /// Proxy simple, pas d'authentification
        /// </summary>
        Simple,
        /// <summary>
        /// Proxy avancé avec authentification
        /// </summary>
        Advanced
    }
}
