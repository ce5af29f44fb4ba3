using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Database.Models;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST
{
    [ApiVersion("2.0")]
    public class LanguagesClient : ClientBase
    {
        /// <summary>
        /// A client of the language calls under api/2.0 on the host the options name.
        /// </summary>
        public LanguagesClient(RestApiServiceOptions options, IHttpClient httpClient = null)
            : base(options, null, httpClient)
        {
        }

        /// <summary>
        /// Returns all languages.
        /// </summary>
        /// <returns></returns>
        public Language[] GetLanguages()
        {
            // The languages endpoint needs no session token, so the query string is left out
            // entirely.
            string url = UrlHelper.Combine(ClientServiceUrl, "Languages");
            return CallServiceAndMapResult<Language[]>(url);
        }

        /// <summary>
        /// Returns all languages.
        /// </summary>
        /// <returns></returns>
        public async Task<Language[]> GetLanguagesAsync()
        {
            string url = UrlHelper.Combine(ClientServiceUrl, "Languages");
            // Wrapping the blocking call in Task.Run keeps the caller's thread free, but the
            // request itself still runs synchronously.
            return await Task.Run(() => CallServiceAndMapResult<Language[]>(url));
        }
    }
}
