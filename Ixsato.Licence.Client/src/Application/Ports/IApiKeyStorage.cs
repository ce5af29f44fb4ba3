/*
 * Port that exposes the stored API key, with start and stop of a file watcher and a Changed event.
 */
namespace Ixsato.Licence.Client.Application.Ports;

public interface IApiKeyStorage
{
   // variable
    string ApiKey { get; }
    
    // action
    void StartFileWatcher();
    void StopFileWatcher();
    
    // event
    event Action Changed;
}
