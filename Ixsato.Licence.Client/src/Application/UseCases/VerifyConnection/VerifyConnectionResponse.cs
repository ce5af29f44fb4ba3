using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Protocol;

namespace Ixsato.Licence.Client.Application.UseCases.VerifyConnection
{
  /// <summary>
  /// Success and Message tell the result of the connection check, VersionCheckResult that of its
  /// protocol version check. The answer carries the result, as given or made of Success and Message.
  /// </summary>
  public class VerifyConnectionResponse : IUseCaseResponse
  {
    private readonly ConnectionAnswer? _answer;

    public bool Success { get; set; }
    public string? Message { get; set; }
    public VersionCompareResult VersionCheckResult { get; set; }
    public ConnectionAnswer Answer => _answer ?? (Success
      ? ConnectionAnswer.CreateValid()
      : ConnectionAnswer.CreateInvalid(new IxsatoException(Message, null, "VerifyConnectionUseCase")));
    public VerifyConnectionResponse()
    {
    }
    public VerifyConnectionResponse(ConnectionAnswer answer)
    {
      _answer = answer;
      Success = answer.SuccessfullyConnected;
    }
  }
}
