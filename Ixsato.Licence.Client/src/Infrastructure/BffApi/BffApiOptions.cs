/*
 * Carries the base URL and connection timeout for the backend API clients, with factory methods
 * for the local and UAT endpoints.
 */
namespace Ixsato.Licence.Client.Infrastructure.BffApi
{
    public class BffApiOptions
    {
        public const string BaseUrlLocal = "http://localhost:5001";
        public const string BaseUrlUat = "https://licensing-api-uat.example";

        private readonly string _baseUrl;

        /// <summary>
        /// The URL is stored as given, without validation, so null is accepted.
        /// </summary>
        public BffApiOptions(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        public string BaseUrl => _baseUrl;

        /// <summary>
        /// Defaults to 20 when not set.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 20;

        public static BffApiOptions CreateLocal()
        { return new BffApiOptions(BaseUrlLocal); }
        public static BffApiOptions CreateUat()
        { return new BffApiOptions(BaseUrlUat); }
    }
}
