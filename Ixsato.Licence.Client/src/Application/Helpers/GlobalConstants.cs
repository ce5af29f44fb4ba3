namespace Ixsato.Licence.Client.Application.Helpers;

/// <summary>
/// Values the session shares between its licence checks.
/// </summary>
public static class GlobalConstants
{
    /// <summary>
    /// Feature code when there is no token or a borrowed shared licence: no valid licence, but a
    /// valid value.
    /// </summary>
    public const int NeutralFlag = 0;

    /// <summary>
    /// Feature code of an invalid licence.
    /// </summary>
    public const int InvalidFlag = -1;

    /// <summary>
    /// Clock difference the expiration checks let pass.
    /// </summary>
    public const int TolerancyInSeconds = 300;

    /// <summary>
    /// Expiration read when the licence's own cannot be, so the check sees a date in the past.
    /// </summary>
    public static readonly DateTime EarliestDate = DateTime.MinValue;
}
