namespace Ixsato.Licence.Client.Shared.Tools;

/// <summary>
/// The path part of a URL, appended to an endpoint.
/// </summary>
public static class UrlPath
{
    /// <summary>
    /// Gives the path with one leading slash, e.g. "authenticate/login" gives "/authenticate/login".
    /// </summary>
    public static string Of(string path)
    {
        return "/" + path.TrimStart('/');
    }
}
