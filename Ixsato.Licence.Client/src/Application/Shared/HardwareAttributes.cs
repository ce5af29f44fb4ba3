namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Hardware ids of a machine, as a token carries them and the hardware check compares them.
/// </summary>
public class HardwareAttributes
{
    public string? HardwareId { get; set; }

    /// <summary>
    /// Takes over the given attributes' values.
    /// </summary>
    public void CopyAttributes(HardwareAttributes? attributes)
    {
        HardwareId = attributes?.HardwareId;
    }
}
