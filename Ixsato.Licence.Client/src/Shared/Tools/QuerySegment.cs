namespace Ixsato.Licence.Client.Shared.Tools;

/// <summary>
/// One name=value pair of a URL query.
/// </summary>
public static class QuerySegment
{
    /// <summary>
    /// The value is escaped and the name is kept as given, e.g. ("Token", "a b") gives "Token=a%20b".
    /// A null value gives an empty one.
    /// </summary>
    public static string With(string name, object? value)
    {
        return name + "=" + Uri.EscapeDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty);
    }
}
