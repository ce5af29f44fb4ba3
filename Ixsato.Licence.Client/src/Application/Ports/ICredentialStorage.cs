namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>
/// Service for secure storage of sensitive credentials.
/// </summary>
public interface ICredentialStorage
{
    /// <summary>
    /// Keyed secret store; a key stored again under the same name is reused by Retrieve and Remove.
    /// </summary>
    void Store(string key, string value);
    string Retrieve(string key);
    void Remove(string key);
}
