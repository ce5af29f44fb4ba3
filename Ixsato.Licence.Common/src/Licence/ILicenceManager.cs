using Ixsato.Licence.Database.Enums;
using System;
using System.Threading.Tasks;

namespace Ixsato.Licence.Common.Licence
{
    /// <summary>
    /// Représente une instance de gestion de la licence.
    /// </summary>
    public interface ILicenceManager
    {
        /// <summary>
        /// Retourne le login du jeton de licence.
        /// </summary>
        string Login { get; }

        /// <summary>
        /// Retourne la date d'expiration du jeton de licence.
        /// </summary>
        DateTime TokenExpirationDate { get; }

        /// <summary>
        /// Retourne l'état du jeton de licence.
        /// </summary>
        TokenState TokenState { get; }

        /// <summary>
        /// Retourne le type du jeton de licence.
        /// </summary>
        TokenType TokenType { get; }

        /// <summary>
        /// Retourne les applications accessibles en fonction de la licence.
        /// </summary>
        LicenceType[] AccessibleLicenceTypes { get; }

        /// <summary>
        /// Retourne le type de la licence.
        /// </summary>
        LicenceType LicenceType { get; }

        /// <summary>
        /// Retourne true si la licence est empruntée sous licence partagée.
        /// </summary>
        bool IsBorrowShareLicence { get; }

        /// <summary>
        /// Retourne true si la licence est une licence d'essai.
        /// </summary>
        bool IsTrialLicence { get; }

        /// <summary>
        /// Retourne true si le jeton de licence est autonome.
        /// </summary>
        bool IsStandAloneToken { get; }

        /// <summary>
        /// Retourne true si le jeton de licence est web.
        /// </summary>
        bool IsWebToken { get; }

        /// <summary>
        /// Retourne true si la licence est valide.
        /// </summary>
        bool IsValidToken { get; }

        /// <summary>
        /// Retourne la date d'expiration de la licence.
        /// </summary>
        DateTime LicenceExpirationDate { get; }

        /// <summary>
        /// Retourne la date d'expiration de la licence.
        /// </summary>
        DateTime TrueLicenceExpirationDate { get; }

        /// <summary>
        /// Retourne l'état de la licence.
        /// </summary>
        LicenceState LicenceState { get; }

        /// <summary>
        /// Retourne le hardware id de la licence.
        /// </summary>
        string LicenceHardwareId { get; }

        /// <summary>
        /// Retourne l'url de l'api boutique.
        /// </summary>
        string ShopURL { get; }

        /// <summary>
        /// Retourne le text à afficher dans la boutique.
        /// </summary>
        string ShopText { get; }

        /// <summary>
        /// Créer et connecte un compte.
        /// </summary>
        Task<CreateAccountAnswer> CreateAccountAsync(string email);


        /// <summary>
        /// Connecte un compte avec la clé d'api.
        /// </summary>
        Task<ConnectionAnswer> ConnectionAsync(string apikey);
        /// <summary>
        /// Connecte un compte avec la clé d'api.
        /// </summary>
        Task<ConnectionAnswer> ConnectionAsync(string apikey, bool updateAccessibleLicenceTypes, bool updateLicence);

        /// <summary>
        /// Connecte un compte avec le login et le mot de passe.
        /// </summary>
        Task<ConnectionAnswer> ConnectionAsync(string login, string password);
        /// <summary>
        /// Connecte un compte avec le login et le mot de passe
        /// </summary>
        Task<ConnectionAnswer> ConnectionAsync(string login, string password, bool updateAccessibleLicenceTypes, bool updateLicence);

        /// <summary>
        /// Synchronise les données disponibles sur le serveur et la licence.
        /// </summary>
        Task<ConnectionAnswer> VerifConnectionAsync();

        /// <summary>
        /// Synchronise les données disponibles sur le serveur et la licence.
        /// </summary>
        Task<ConnectionAnswer> VerifConnectionAsync(
            ChangeOrigin changeOrigin, bool updateAccessibleLicenceTypes, bool updateLicence);

        /// <summary>
        /// Déconnecte le jeton de la licence.
        /// </summary>
        Task<DisconnectionAnswer> DisconnectAsync();

        /// <summary>
        /// Tente de mettre à jour la liste des applications accessibles,
        /// suivant les informations communiquées par le serveur.
        /// </summary>
        Task<UpdateAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync();
        /// <summary>
        /// Tente de mettre à jour la liste des applications accessibles,
        /// suivant les informations communiquées par le serveur
        /// </summary>
        Task<UpdateAccessibleLicenceTypesAnswer> UpdateAccessibleLicenceTypesAsync(
            ChangeOrigin changeOrigin, bool updateLicence);

        /// <summary>
        /// Tente d'emprunter une licence pour une durée donnée.
        /// </summary>
        Task<BorrowSharedLicenceAnswer> BorrowShareLicenceAsync(DateTime expirationDateborrowShareLicence);

        /// <summary>
        /// Tente de libérer la licence partagée en cours.
        /// </summary>
        Task<ReleaseBorrowedLicenceAnswer> ReleaseBorrowShareLicenceAsync();

        /// <summary>
        /// Tente de mettre à jour la licence.
        /// </summary>
        Task<UpdateLicenceAnswer> UpdateLicenceAsync();
        /// <summary>
        /// Tente de mettre à jour la licence.
        /// </summary>
        Task<UpdateLicenceAnswer> UpdateLicenceAsync(ChangeOrigin changeOrigin);

        /// <summary>
        /// Charge la licence à partir du chemin d'accès du fichier.
        /// </summary>
        Task<LoadLicenceFileAnswer> LoadLicenceFileAsync(string filePath);

        /// <summary>
        /// Raised after a connection attempt, whether it came from a login, an api key or a check.
        /// </summary>
        event EventHandler<ConnectionEventArgs> ConnectionEvent;
        /// <summary>
        /// Raised when the token is disconnected; the TokenState property should then read
        /// Disconnected.
        /// </summary>
        event EventHandler<DisconnectionEventArgs> DisconnectionEvent;
        /// <summary>
        /// Raised when the list of accessible licence types changes. This can happen through
        /// UpdateAccessibleLicenceTypesAsync or through a connection call that asks for that list
        /// to be refreshed.
        /// </summary>
        event EventHandler<AccessibleLicenceTypesEventArgs> AccessibleLicenceTypesChanged;
        /// <summary>
        /// Raised when the token's state, type, login or expiry changes. Callers should re-read
        /// those properties rather than keep cached values.
        /// </summary>
        event EventHandler<TokenChangedEventArgs> TokenChanged;
        /// <summary>
        /// Raised when the licence changes. A change can come from UpdateLicenceAsync, from
        /// borrowing or releasing a shared licence, or from LoadLicenceFileAsync. ChangeOrigin lets
        /// handlers tell these cases apart, for example File for a loaded licence file or User for
        /// an action the user took. LicenceState is a flags enum, so a handler should test single
        /// bits, not compare whole values: Invalid together with LicenceExpired gives 4 | 16 = 20.
        /// No member has the value zero, so a default LicenceState matches no named state.
        /// </summary>
        event EventHandler<LicenceChangedEventArgs> LicenceChanged;
    }
}
