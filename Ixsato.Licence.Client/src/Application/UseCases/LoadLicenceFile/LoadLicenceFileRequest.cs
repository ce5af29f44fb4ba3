using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.LoadLicenceFile
{
    /// <summary>
    /// FilePath is passed unchanged to the session's LicenceFileParser.Parse.
    /// </summary>
    public class LoadLicenceFileRequest : IUseCaseRequest
    {
        public string FilePath { get; set; }
    }
}
