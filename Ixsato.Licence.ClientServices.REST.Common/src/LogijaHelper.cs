using System;
using Newtonsoft.Json.Linq;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Reads the answer of the REST service as the type the caller expects.
/// </summary>
public static class LogijaHelper
{
    /// <summary>
    /// The answer as read by the request (JSON value, text, number or bytes) converted to T.
    /// </summary>
    public static T GetLogijaResponse<T>(object response)
    {
        return (T)GetLogijaResponse(response, typeof(T));
    }

    public static object GetLogijaResponse(object response, Type type)
    {
        if (response == null || type.IsInstanceOfType(response))
            return response;

        return (response as JToken ?? JToken.FromObject(response)).ToObject(type);
    }
}
