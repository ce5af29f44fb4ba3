using System;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Has methodes to help manipaulting textual date time represtentation.
/// </summary>
public static class DateTimeHelper
{
    /// <summary>
    /// Formats the given DateTime as a general date/time string
    /// using the current culture.
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static string DateTimeToUTCString(DateTime datetime)
    {
        // Despite the name, no conversion to UTC happens: the value is formatted as is with the
        // current culture's "G" pattern, so the output differs between machines with different
        // cultures.
        return datetime.ToString("G");
    }
}
