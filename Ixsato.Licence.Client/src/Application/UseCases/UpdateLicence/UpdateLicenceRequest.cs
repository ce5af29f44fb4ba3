/*
 * Carries where a licence update change came from, as a plain get/set property over a private
 * field.
 */
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Domain.Enums;

namespace Ixsato.Licence.Client.Application.UseCases.UpdateLicence
{
    public class UpdateLicenceRequest : IUseCaseRequest
    {
        private ChangeOrigin _changeOrigin;

        public ChangeOrigin ChangeOrigin
        {
            get => _changeOrigin;
            set => _changeOrigin = value;
        }
    }
}
