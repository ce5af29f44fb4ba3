/*
 * Declares an exception type that implements IException and adds no members to Exception.
 */
namespace Ixsato.Licence.Common.Exceptions
{
	public class LicenceException : Exception, IException
	{
	}
}
