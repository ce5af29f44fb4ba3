namespace Ixsato.Licence.ClientServices.REST.Common.Exceptions
{
	using System.Net;
	using Ixsato.Licence.Services.Exceptions;

	/// <summary>
	/// A licence the server refuses, with the reason it gives (the x-ExceptionMessage header after "ERROR-").
	/// </summary>
	public class LicenceException : ApiException
	{
		public LicenceException(string message)
			: base(HttpStatusCode.Unauthorized, "Licence", message)
		{
		}
	}
}
