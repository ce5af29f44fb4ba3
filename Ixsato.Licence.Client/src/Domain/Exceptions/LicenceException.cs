/*
 * IException-implementing exception whose only constructor requires a message for the base.
 */
namespace Ixsato.Licence.Client.Domain.Exceptions
{
    public class LicenceException : Exception, IException
    {
        public LicenceException(string message)
            : base(message)
        {
        }
    }
}
