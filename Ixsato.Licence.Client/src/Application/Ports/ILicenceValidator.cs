namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Port for licence validation operations.
/// </summary>
public interface ILicenceValidator
{
    /// <summary>
    /// Indicates whether the loaded licence is valid.
    /// </summary>
    bool IsLicensed { get; }

    /// <summary>
    /// Gets the expiration date of the loaded licence.
    /// </summary>
    DateTime ExpirationDate { get; }

    /// <summary>
    /// Gets the hardware ID bound to the loaded licence.
    /// </summary>
    string LicenceHardwareId { get; }

    /// <summary>
    /// Loads a licence from the provided buffer.
    /// </summary>
    /// <param name="buffer">The licence buffer as a byte array.</param>
    void LoadLicense(byte[] buffer);

    /// <summary>
    /// Gets the hardware ID for the current machine.
    /// </summary>
    /// <returns>The hardware ID string.</returns>
    string GetHardwareId();

    /// <summary>
    /// Gets a custom field value from the loaded licence.
    /// </summary>
    /// <param name="key">The custom field key to retrieve.</param>
    /// <returns>The value associated with the key, or null if not found.</returns>
    string GetKeyValue(string key);

    /// <summary>
    /// Attempts to get a custom field value from the loaded licence.
    /// </summary>
    /// <param name="key">The custom field key to retrieve.</param>
    /// <param name="value">When successful, contains the value associated with the key; otherwise, null.</param>
    /// <returns>True if the key was found; false otherwise.</returns>
    bool TryGetKeyValue(string key, out string value);

    /// <summary>
    /// Gets diagnostic information about the licence file.
    /// </summary>
    /// <returns>A string containing diagnostic information, or null if no licence is loaded.</returns>
    string GetDiagnosticInfo();
}
