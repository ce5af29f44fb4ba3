/*
 * Event data carrying only whether a disconnection succeeded, set in the constructor and read-only
 * afterwards.
 */
namespace Ixsato.Licence.Client.Domain.Events
{
    public class DisconnectionEventArgs : EventArgs
    {
        private readonly bool _successfullyDisconnected;

        public DisconnectionEventArgs(bool successfullyDisconnected)
        {
            _successfullyDisconnected = successfullyDisconnected;
        }

        public bool SuccessfullyDisconnected => _successfullyDisconnected;
    }
}
