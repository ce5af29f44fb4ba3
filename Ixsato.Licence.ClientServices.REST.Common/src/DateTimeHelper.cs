using System;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Has methodes to help manipaulting textual date time represtentation.
/// </summary>
public static class DateTimeHelper
{
    /// <summary>
    /// Formats the given DateTime, converted to UTC, as a general date/time string
    /// using the invariant culture.
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static string DateTimeToUTCString(DateTime datetime)
    {
        // A local or unspecified time is converted to UTC; the invariant "G" pattern
        // (MM/dd/yyyy HH:mm:ss) gives the same output on every machine.
        return datetime.ToUniversalTime().ToString("G", System.Globalization.CultureInfo.InvariantCulture);
    }
}
