/*
 * Generic use case that runs a typed request asynchronously and returns its typed response.
 */
namespace Ixsato.Licence.Client.Application.Contracts;

public interface IUseCase<TRequest, TResponse>
    where TRequest : IUseCaseRequest
    where TResponse : IUseCaseResponse
{
    /* Methods */
    Task<TResponse> ExecuteAsync(TRequest request);
}
