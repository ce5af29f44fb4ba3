namespace Ixsato.Licence.Client.Shared.Tools;

/// <summary>
/// A URL path followed by its query.
/// </summary>
public static class UrlQuery
{
    /// <summary>
    /// Joins the path and the segments, e.g. ("/a", "x=1", "y=2") gives "/a?x=1&amp;y=2"; with no
    /// segment the path comes back alone.
    /// </summary>
    public static string Of(string path, params string[] segments)
    {
        return segments.Length == 0 ? path : path + "?" + string.Join("&", segments);
    }
}
