namespace Ixsato.Licence.Client.Application.Contracts;

/// <summary>
/// Result shape shared by every use case: when Success is false, Message carries the reason.
/// </summary>
public interface IUseCaseResponse
{
    /// <summary>
    /// Indicates if the answer is success or not.
    /// </summary>
    bool Success { get; }

    /// <summary>
    /// Indicates the error message if not success.
    /// </summary>
    string Message { get; }
}
