using System;
using System.Linq;

namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Constantly sets a value determining the version of the API this client consumes.
/// </summary>
[AttributeUsage(validOn: AttributeTargets.Class, AllowMultiple = false)]
public sealed class ApiVersionAttribute(string version) : Attribute
{
    private readonly string _version = version;

    /// <summary>
    /// The default value for the version to use as API version. It's an empty string.
    /// </summary>
    public static ApiVersionAttribute Default => new ApiVersionAttribute(version: string.Empty);

    /// <summary>
    /// Gets the API version value that is for the client type T.
    /// </summary>
    /// <typeparam name="T">The client type that must be a ClientBase.</typeparam>
    /// <returns>The version value.</returns>
    public static string GetVersion<T>()
        where T : ClientBase
    {
        return GetVersion(typeof(T));
    }

    /// <summary>
    /// Gets the API version value that is for the given client type.
    /// </summary>
    /// <param name="clientType">The target client type that should inherit from ClientBase.</param>
    /// <returns>The version value.</returns>
    public static string GetVersion(Type clientType)
    {
        // Only attributes declared directly on the type count, so a subclass of a versioned client
        // gets no version unless it repeats the attribute.
        var customAttributes = clientType.GetCustomAttributes(inherit: false);
        // A class carries the attribute once at most, so SingleOrDefault finds its one version.
        var apiVersionAttribute = customAttributes.OfType<ApiVersionAttribute>().SingleOrDefault();

        // With no attribute the version is empty, so the default route base becomes "api/" and the
        // trim in route computation reduces it to "api".
        return apiVersionAttribute?.Version ?? Default.Version;
    }

    /// <summary>
    /// Gets the version value.
    /// </summary>
    public string Version
    {
        get
        {
            return _version;
        }
    }
}
