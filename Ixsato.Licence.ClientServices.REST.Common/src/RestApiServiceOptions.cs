namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Represents a setting context for a REST API service. Allows to define the service endpoint and connection characteristics.
/// </summary>
public class RestApiServiceOptions
{
    private string _hostname = "localhost";
    /// <summary>
    /// Default is 3600 seconds, one hour per request, before the HTTP client gives up.
    /// </summary>
    private int _restApiTimeOutSeconds = 3600;

    /// <summary>
    /// Host name address of the Logija REST service.
    /// </summary>
    public string Hostname
    {
        get { return _hostname; }
        set { _hostname = value; }
    }

    /// <summary>
    /// Connection timeout expressed in seconds.
    /// </summary>
    public int ConnectionTimeout
    {
        get { return _restApiTimeOutSeconds; }
        // The value is turned into a TimeSpan in seconds when the default client is built; zero or
        // negative values are rejected by HttpClient at that point.
        set { _restApiTimeOutSeconds = value; }
    }
}
