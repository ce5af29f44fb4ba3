namespace Ixsato.Licence.Client.Domain.Protocol;

/// <summary>
/// Answer of the hardware check: the attributes registered for the user and those the check was
/// made with.
/// </summary>
public class ValidateHardwareAnswer(ValidateHardwareAnswer.HardwareRegistrationStatus status, HardwareAttributes? attributes, HardwareAttributes? attributesTransmitted)
{
    [Flags]
    public enum HardwareRegistrationStatus
    {
        OK = 0,
        SERVER_PROTOCOL_VERIFICATION_FAILED = 1,
        CLIENT_PROTOCOL_VERIFICATION_FAILED = 2,
        DEVICE_CONFIGURATION_HARDWARE_ID_MISSMATCH = 4
    }

    public HardwareRegistrationStatus Status { get; } = status;
    public HardwareAttributes? Attributes { get; } = attributes;
    public HardwareAttributes? AttributesTransmitted { get; } = attributesTransmitted;
}
