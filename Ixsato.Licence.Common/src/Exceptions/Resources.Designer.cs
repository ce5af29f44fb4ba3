namespace Ixsato.Licence.Common.Exceptions
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ixsato.Licence.Common.Exceptions.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0} trouble authenticating with the license server..
		/// </summary>
		public static string AuthenticateException
		{
			get
			{
				return ResourceManager.GetString("AuthenticateException", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to A connection error occured..
		/// </summary>
		public static string ConnectFailure
		{
			get
			{
				return ResourceManager.GetString("ConnectFailure", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The underlying connection was closed..
		/// </summary>
		public static string ConnectionClosed
		{
			get
			{
				return ResourceManager.GetString("ConnectionClosed", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0} trouble connecting with the license server.
		///
		///Details: {1}.
		/// </summary>
		public static string ConnectionException
		{
			get
			{
				return ResourceManager.GetString("ConnectionException", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0} there is a login error.
		///
		///Details: {1}.
		/// </summary>
		public static string LicenceErrorException
		{
			get
			{
				return ResourceManager.GetString("LicenceErrorException", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0} there is a licence error.
		///
		///Details: {1}.
		/// </summary>
		public static string LicenceException
		{
			get
			{
				return ResourceManager.GetString("LicenceException", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to An internal error of the platform occured..
		/// </summary>
		public static string MessageLengthLimitExceeded
		{
			get
			{
				return ResourceManager.GetString("MessageLengthLimitExceeded", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The remote server returned an error..
		/// </summary>
		public static string ProtocolError
		{
			get
			{
				return ResourceManager.GetString("ProtocolError", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The name resolver service could not resolve the host name..
		/// </summary>
		public static string ProxyNameResolutionFailure
		{
			get
			{
				return ResourceManager.GetString("ProxyNameResolutionFailure", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The requested URI cannot be accessed..
		/// </summary>
		public static string RequestProhibitedByProxy
		{
			get
			{
				return ResourceManager.GetString("RequestProhibitedByProxy", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Could not create a secure connection..
		/// </summary>
		public static string SecureChannelFailure
		{
			get
			{
				return ResourceManager.GetString("SecureChannelFailure", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to A send error occured..
		/// </summary>
		public static string SendFailure
		{
			get
			{
				return ResourceManager.GetString("SendFailure", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0} there has been an unknown error..
		/// </summary>
		public static string ServiceErrorException
		{
			get
			{
				return ResourceManager.GetString("ServiceErrorException", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The potentially long running operation has been cancelled..
		/// </summary>
		public static string Timeout
		{
			get
			{
				return ResourceManager.GetString("Timeout", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Could not establish a reliable connection..
		/// </summary>
		public static string TrustFailure
		{
			get
			{
				return ResourceManager.GetString("TrustFailure", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Unknown exception has occured.
		///
		///Details: {0}.
		/// </summary>
		public static string UnknownException
		{
			get
			{
				return ResourceManager.GetString("UnknownException", resourceCulture);
			}
		}
	}
}
