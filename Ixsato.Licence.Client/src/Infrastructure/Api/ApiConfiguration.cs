/*
 * Holds one process-wide, settable set of REST service options, preset with a hostname and a
 * connection timeout of 200.
 */
using Ixsato.Licence.Client.Infrastructure.Api.Http;

namespace Ixsato.Licence.Client.Infrastructure.Api
{
    public static class ApiConfiguration
    {
        /// <summary>
        /// Opciones del RestApiService end-to-end: hostname + timeout.
        /// </summary>
        public static RestApiServiceOptions Options { get; set; } = new RestApiServiceOptions
            {
                Hostname = "https://licensing-service.example",
                ConnectionTimeout = 200
            };
    }
}
