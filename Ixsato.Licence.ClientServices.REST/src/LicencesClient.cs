namespace Ixsato.Licence.ClientServices.REST
{
    using Ixsato.Licence.ClientServices.REST.Common;
    using Database.Enums;
    using Database.Models;
    using Services.Models;
    using System;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    [ApiVersion("2.0")]
    public class LicencesClient
        : ClientBase
    {
        /// <summary>
        /// A client of the licence calls under api/2.0/Licences on the host the options name.
        /// </summary>
        public LicencesClient(RestApiServiceOptions options, IHttpClient httpClient = null)
            : base(options, $"api/{ApiVersionAttribute.GetVersion<LicencesClient>()}/Licences", httpClient)
        {
        }

        #region 2.0

        /// <summary>
        /// Gets licences based on filters.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="ids">Ids used to filter licences.</param>
        /// <param name="orderIds">Order ids used to filter licences.</param>
        /// <param name="userIds">User ids used to filter licences.</param>
        /// <param name="hardwareIds">Hardware ids used to filter licences.</param>
        /// <param name="includeOrder">Include <see cref="Database.Models.Order"/> object in the output.</param>
        /// <param name="includeUser">Include <see cref="Database.Models.User"/> object in the output.</param>
        /// <param name="includePackage">Include <see cref="Database.Models.Package"/> object in the output.</param>
        /// <param name="skip">The number of rows to skip before returning any.</param>
        /// <param name="take">The number of rows to return.</param>
        /// <returns>Licences based on filters.</returns>
        public Database.Models.Licence[] Get(Token token,
                                              int[] ids = null,
                                              int[] orderIds = null,
                                              string[] userIds = null,
                                              string[] hardwareIds = null,
                                              bool? includeOrder = null,
                                              bool? includeUser = null,
                                              bool? includePackage = null,
                                              int? skip = null,
                                              int? take = null)
            => this.Get<Database.Models.Licence[], Token, int[], int[], string[], string[], bool?, bool?, bool?, int?, int?>(token,
                                                                                                                       ids,
                                                                                                                       orderIds,
                                                                                                                       userIds,
                                                                                                                       hardwareIds,
                                                                                                                       includeOrder,
                                                                                                                       includeUser,
                                                                                                                       includePackage,
                                                                                                                       skip,
                                                                                                                       take);

        /// <summary>
        /// Gets licences based on filters.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="ids">Ids used to filter licences.</param>
        /// <param name="orderIds">Order ids used to filter licences.</param>
        /// <param name="userIds">User ids used to filter licences.</param>
        /// <param name="hardwareIds">Hardware ids used to filter licences.</param>
        /// <param name="includeOrder">Include <see cref="Database.Models.Order"/> object in the output.</param>
        /// <param name="includeUser">Include <see cref="Database.Models.User"/> object in the output.</param>
        /// <param name="includePackage">Include <see cref="Database.Models.Package"/> object in the output.</param>
        /// <param name="skip">The number of rows to skip before returning any.</param>
        /// <param name="take">The number of rows to return.</param>
        /// <returns>Licences based on filters.</returns>
        public Task<Database.Models.Licence[]> GetAsync(Token token,
                                                         int[] ids = null,
                                                         int[] orderIds = null,
                                                         string[] userIds = null,
                                                         string[] hardwareIds = null,
                                                         bool? includeOrder = null,
                                                         bool? includeUser = null,
                                                         bool? includePackage = null,
                                                         int? skip = null,
                                                         int? take = null)
            => this.GetAsync<Database.Models.Licence[], Token, int[], int[], string[], string[], bool?, bool?, bool?, int?, int?>(token,
                                                                                                                           ids,
                                                                                                                           orderIds,
                                                                                                                           userIds,
                                                                                                                           hardwareIds,
                                                                                                                           includeOrder,
                                                                                                                           includeUser,
                                                                                                                           includePackage,
                                                                                                                           skip,
                                                                                                                           take);

        /// <summary>
        /// Gets the licence token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application id.</param>
        /// <param name="licenceType">The licence type.</param>
        /// <returns>The licence token.</returns>
        public byte[] GetLicenceToken(Token token, int appId, LicenceType licenceType)
            => this.Get<byte[], Token, int, LicenceType>(token, appId, licenceType);

        /// <summary>
        /// Gets the licence token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application id.</param>
        /// <param name="licenceType">The licence type.</param>
        /// <returns>The licence token.</returns>
        public Task<byte[]> GetLicenceTokenAsync(Token token, int appId, LicenceType licenceType)
            => this.GetAsync<byte[], Token, int, LicenceType>(token, appId, licenceType);

        /// <summary>
        /// Gets the licences from order identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.Get with orderIds filter instead")]
        public Database.Models.Licence[] GetLicencesFromOrderId(Token token, int orderId)
            => this.Get<Database.Models.Licence[], Token, int>(token,
                                                               orderId);

        /// <summary>
        /// Gets the licences from order identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.GetAsync with orderIds filter instead")]
        public Task<Database.Models.Licence[]> GetLicencesFromOrderIdAsync(Token token, int orderId)
            => this.GetAsync<Database.Models.Licence[], Token, int>(token,
                                                                    orderId);

        /// <summary>
        /// Gets the licences from user identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.Get with userIds filter instead")]
        public Database.Models.Licence[] GetLicencesFromUserId(Token token, string userId)
            => this.Get<Database.Models.Licence[], Token, string>(token,
                                                                  userId);

        /// <summary>
        /// Gets the licences from user identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.GetAsync with userIds filter instead")]
        public Task<Database.Models.Licence[]> GetLicencesFromUserIdAsync(Token token, string userId)
            => this.GetAsync<Database.Models.Licence[], Token, string>(token,
                                                                       userId);

        /// <summary>
        /// Gets the licences from package identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="packageId">The package identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.GetAsync with packageIds filter instead")]
        public Database.Models.Licence[] GetLicencesFromPackageId(Token token, int packageId)
            => this.Get<Database.Models.Licence[], Token, int>(token,
                                                               packageId);

        /// <summary>
        /// Gets the licences from package identifier.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="packageId">The package identifier.</param>
        /// <returns>The list of licences.</returns>
        [Obsolete("use LicencesClient.GetAsync with packageIds filter instead")]
        public Task<Database.Models.Licence[]> GetLicencesFromPackageIdAsync(Token token, int packageId)
            => this.GetAsync<Database.Models.Licence[], Token, int>(token,
                                                                    packageId);

        /// <summary>
        /// Creates the hardware licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="hardwareId">The hardware identifier.</param>
        /// <param name="hardwareName">The hardware name.</param>
        /// <returns>The created licence.</returns>
        public Database.Models.Licence CreateHardwareLicence(Token token,
                                                              int orderId,
                                                              string hardwareId,
                                                              string hardwareName)
            => this.Post<Database.Models.Licence,
                         Token,
                         int,
                         string,
                         string>(token,
                                 orderId,
                                 hardwareId,
                                 hardwareName);

        /// <summary>
        /// Creates the hardware licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="hardwareId">The hardware identifier.</param>
        /// <param name="hardwareName">The hardware name.</param>
        /// <returns>The created licence.</returns>
        public Task<Database.Models.Licence> CreateHardwareLicenceAsync(Token token,
                                                                        int orderId,
                                                                        string hardwareId,
                                                                        string hardwareName)
            => this.PostAsync<Database.Models.Licence,
                              Token,
                              int,
                              string,
                              string>(token,
                                      orderId,
                                      hardwareId,
                                      hardwareName);

        /// <summary>
        /// Creates the licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>The created licence.</returns>
        public Database.Models.Licence CreateLicence(Token token,
                                                     int orderId,
                                                     string userId)
            => this.Post<Database.Models.Licence, Token, int, string>(token,
                                                                       orderId,
                                                                       userId);

        /// <summary>
        /// Creates the licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>The created licence.</returns>
        public Task<Database.Models.Licence> CreateLicenceAsync(Token token,
                                                                int orderId,
                                                                string userId)
            => this.PostAsync<Database.Models.Licence, Token, int, string>(token,
                                                                            orderId,
                                                                            userId);

        /// <summary>
        /// Removes a licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="hardwareId">The hardware identifier.</param>
        public void RemoveLicence(Token token,
                                  int orderId,
                                  string userId,
                                  string hardwareId)
            => this.Delete<Token, int, string, string>(token,
                                                       orderId,
                                                       userId,
                                                       hardwareId);

        /// <summary>
        /// Removes a licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="hardwareId">The hardware identifier.</param>
        public Task RemoveLicenceAsync(Token token,
                                       int orderId,
                                       string userId,
                                       string hardwareId)
            => this.DeleteAsync<Token, int, string, string>(token,
                                                            orderId,
                                                            userId,
                                                            hardwareId);

        /// <summary>
        /// Generates the licence file.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="licenceFileInfo">The licence file information.</param>
        /// <returns>The content of the file as a byte[]</returns>
        public byte[] GenerateLicenceFile(Token token, LicenceFileInfo licenceFileInfo)
            => this.Post<byte[], Token, LicenceFileInfo>(token,
                                                         licenceFileInfo);

        /// <summary>
        /// Generates the licence file.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="licenceFileInfo">The licence file information.</param>
        /// <returns>The content of the file as a byte[]</returns>
        public Task<byte[]> GenerateLicenceFileAsync(Token token, LicenceFileInfo licenceFileInfo)
            => this.PostAsync<byte[], Token, LicenceFileInfo>(token,
                                                              licenceFileInfo);

        /// <summary>
        /// Gets the accessible licence type.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        /// <returns>The accessible <see cref="LicenceType"/>.</returns>
        public LicenceType[] GetAccessibleLicenceType(Token token, int appId)
            => this.Get<LicenceType[], Token, int>(token, appId, "GetAccessibleLicenceType");

        /// <summary>
        /// Gets the accessible licence type.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        /// <returns>The accessible <see cref="LicenceType"/>.</returns>
        public Task<LicenceType[]> GetAccessibleLicenceTypeAsync(Token token, int appId)
            => this.GetAsync<LicenceType[], Token, int>(token, appId, "GetAccessibleLicenceType");


        /// <summary>
        /// Uses the shared licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        public void UseSharedLicence(Token token, int appId, DateTime expiredDateBorrowShareLicence)
            => this.Put<Token, int, DateTime>(token, appId, expiredDateBorrowShareLicence);

        /// <summary>
        /// Uses the shared licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        public Task UseSharedLicenceAsync(Token token, int appId, DateTime expiredDateBorrowShareLicence)
            => this.PutAsync<Token, int, DateTime>(token, appId, expiredDateBorrowShareLicence);
        /// <summary>
        /// Releases the shared licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        public void ReleaseSharedLicence(Token token, int appId)
            => this.Put<Token, int>(token, appId, string.Empty);

        /// <summary>
        /// Releases the shared licence.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="appId">The application identifier.</param>
        public Task ReleaseSharedLicenceAsync(Token token, int appId)
            => this.PutAsync<Token, int>(token, appId, string.Empty);

        #endregion
    }
}
