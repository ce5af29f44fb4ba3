/*
 * An exception that carries a WebExceptionStatus, readable through Status, and a helper that turns
 * such a status into a readable message. The helper picks a resource template for each of eleven
 * named statuses and a general template for any other status. It then fills the template's {0}
 * placeholder with the status's numeric value.
 */
namespace Ixsato.Licence.ClientServices.REST.Common.Exceptions
{
	using System.Net;

	public class ApiRequestException : System.Exception
	{
		/// <summary>
		/// Readonly, so the status can only be set while the exception is being constructed.
		/// </summary>
		private readonly WebExceptionStatus status;

		public WebExceptionStatus Status { get { return status; } }

		private static string _getMessage(WebExceptionStatus status)
		{
			string message;

			switch (status)
			{
				case WebExceptionStatus.ConnectFailure:
					message = Resources.ConnectFailure;
					break;
				case WebExceptionStatus.ConnectionClosed:
					message = Resources.ConnectionClosed;
					break;
				case WebExceptionStatus.MessageLengthLimitExceeded:
					message = Resources.MessageLengthLimitExceeded;
					break;
				case WebExceptionStatus.ProtocolError:
					message = Resources.ProtocolError;
					break;
				case WebExceptionStatus.ProxyNameResolutionFailure:
					message = Resources.ProxyNameResolutionFailure;
					break;
				case WebExceptionStatus.ReceiveFailure:
					message = Resources.ReceiveFailure;
					break;
				case WebExceptionStatus.RequestProhibitedByProxy:
					message = Resources.RequestProhibitedByProxy;
					break;
				case WebExceptionStatus.SecureChannelFailure:
					message = Resources.SecureChannelFailure;
					break;
				case WebExceptionStatus.SendFailure:
					message = Resources.SendFailure;
					break;
				case WebExceptionStatus.Timeout:
					message = Resources.Timeout;
					break;
				case WebExceptionStatus.TrustFailure:
					message = Resources.TrustFailure;
					break;
				default:
					message = Resources.UnknownException;
					break;
			}

			// The placeholder receives the enum's integer value as text, not its name, so the
			// message shows the numeric status code.
			return string.Format(message, System.Convert.ToString((int)status));
		}
	}
}
