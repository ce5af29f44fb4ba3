/*
 * Carries the change origin, the only input the connection verification use case receives.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Application.UseCases.VerifyConnection
{
  public class VerifyConnectionRequest : IUseCaseRequest
  {
    public ChangeOrigin ChangeOrigin { get; set; }
  }
}
