namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Joins URL segments with one slash between them.
/// </summary>
public static class UrlHelper
{
    public static string Combine(string url, string segment)
    {
        return url.TrimEnd('/') + "/" + segment.TrimStart('/');
    }

    public static string Combine(string url, int segment)
    {
        return Combine(url, segment.ToString());
    }
}
