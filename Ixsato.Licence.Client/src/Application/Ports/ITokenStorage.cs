/*
 * Port holding the current token with its state and type, plus Save and file-watcher controls, and
 * a Changed event for subscribers.
 */
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Application.Ports;

public interface ITokenStorage
{
    Token Token { get; set; }

    TokenState TokenState { get; set; }

    TokenType TokenType { get; set; }

    void Save();

    void StartFileWatcher();

    void StopFileWatcher();

    event Action Changed;
}
