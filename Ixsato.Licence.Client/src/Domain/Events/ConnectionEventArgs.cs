/*
 * Event data for a connection: whether it succeeded and whether it was a reconnect, both set once
 * in the constructor and read-only after.
 */
namespace Ixsato.Licence.Client.Domain.Events
{
    public class ConnectionEventArgs : EventArgs
    {
        private readonly bool _successfullyConnected;
        private readonly bool _isReconnect;

        public ConnectionEventArgs(bool successfullyConnected, bool isReconnect)
        {
            _successfullyConnected = successfullyConnected;
            _isReconnect = isReconnect;
        }

        public bool SuccessfullyConnected => _successfullyConnected;
        public bool IsReconnect => _isReconnect;
    }
}
