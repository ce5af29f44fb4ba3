/*
 * States a login session can report: pending, authenticated, consumed or expired.
 */
namespace Ixsato.Licence.Client.Domain.Models;

public enum LoginSessionStatus
{
    Pending,
    Authenticated,
    Consumed,
    Expired
}
