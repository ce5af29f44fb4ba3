/*
 * Port that parses the licence file at a given path into a list of entries.
 */
namespace Ixsato.Licence.Client.Application.Ports;

public interface ILicenceFileParser
{
    List<ApplicationLicenceEntry> Parse(string filePath);
}
