namespace Ixsato.Licence.Client.Application.Contracts;

/// <summary>
/// Input of a use case. Each request carries its own members; this marks the types IUseCase
/// accepts.
/// </summary>
public interface IUseCaseRequest
{
}
