/*
 * Configures the REST clients: the server base address and the request timeout in milliseconds,
 * each with a default.
 */
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Infrastructure.Api.Http
{
	public class RestApiServiceOptions
	{
		public string Hostname { get; set; } = "http://localhost:7004";
		public int ConnectionTimeout { get; set; } = 10000;
	}
}
