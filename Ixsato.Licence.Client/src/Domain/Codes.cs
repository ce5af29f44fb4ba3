namespace Ixsato.Licence.Client.Domain
{
    /// <summary>
    /// Codes a failed request carries in RequestResult.Data and that InvalidLicenceException takes.
    /// </summary>
    public static class Codes
    {
        /// <summary>
        /// The licence server did not answer in time.
        /// </summary>
        public const string ApiEndPointNotReached = "ApiEndPointNotReached";
    }
}
