namespace Ixsato.Licence.Common.Licence
{
	/// <summary>
	/// Represents the result of a proxy update.
	/// </summary>
	public class UpdateProxyAnswer
	{
		/// <summary>
		/// Private setters and the internal constructor mean only the factory methods below decide
		/// success, so an answer never changes after it is created.
		/// </summary>
		private bool successfullyUpdated;

		private Exception exception;

		public bool SuccessfullyUpdated
		{
			get
			{
				return successfullyUpdated;
			}
			private set
			{
				successfullyUpdated = value;
			}
		}

		public Exception Exception
		{
			get
			{
				return exception;
			}
			private set
			{
				exception = value;
			}
		}

		internal UpdateProxyAnswer()
		{
		}

		/// <summary>
		/// Create a valid result.
		/// </summary>
		/// <returns>Result.</returns>
		public static UpdateProxyAnswer CreateValid()
		{
			// A successful answer always has a null Exception.
			return new UpdateProxyAnswer { SuccessfullyUpdated = true };
		}

		/// <summary>
		/// Create an invalid result.
		/// </summary>
		/// <param name="exception">Exception.</param>
		/// <returns>Result.</returns>
		public static UpdateProxyAnswer CreateInvalid(Exception exception)
		{
			// The caller's exception is stored as given, so an unsuccessful answer can still carry
			// a null Exception.
			return new UpdateProxyAnswer { SuccessfullyUpdated = false, Exception = exception };
		}
	}
}
