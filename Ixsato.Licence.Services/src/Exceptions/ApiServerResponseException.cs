namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// The response error exception received when http status is not `200 OK`
    /// </summary>
    public class ApiServerResponseException
    {
        /// <summary>
        /// This is null when the body carries no error object.
        /// </summary>
        private ApiServerErrorException? error;


        /// <summary>
        /// Gets error properties.
        /// </summary>
        public ApiServerErrorException? Error
        {
            get => error;
            set => error = value;
        }
    }
}
