/*
 * Defaults to valid, needing an immediate update and no periodic update. Success is fixed to true,
 * so callers read IsValid and the flags.
 */
using Ixsato.Licence.Client.Application.Contracts;

namespace Ixsato.Licence.Client.Application.UseCases.ValidateLicence
{
    public class ValidateLicenceResponse : IUseCaseResponse
    {
        public bool Success => true;
        public bool IsValid { get; set; } = true;
        public bool RequiresImmediateUpdate { get; set; } = true;
        public bool RequiresPeriodicUpdate { get; set; } = false;
        public string Message { get; set; }
    }
}
