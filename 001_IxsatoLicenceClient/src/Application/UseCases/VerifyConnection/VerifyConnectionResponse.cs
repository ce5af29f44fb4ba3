using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;

namespace Ixsato.Licence.Client.Application.UseCases.VerifyConnection
{
  /// <summary>
  /// Always reports success with no message. Only the answer carries the result of the connection
  /// check.
  /// </summary>
  public class VerifyConnectionResponse : IUseCaseResponse
  {
    private readonly ConnectionAnswer _answer;

    public bool Success => true;
    public string Message => null;
    public ConnectionAnswer Answer => _answer;
    public VerifyConnectionResponse(ConnectionAnswer answer)
    {
      _answer = answer;
    }
  }
}
