/// <summary>
/// The state a USB subwoofer's application is left in after programming (see
/// ProcessorHelpers.AddModeCommands).
/// </summary>
internal enum app_mode
{
    DEFAULT,
    ARC_MODE,
    MUTE,
    ARC_CHIRP_0,
    ARC_CHIRP_1,
    ARC_CHIRP_EQ,
}

/// <summary>A block of a USB subwoofer's flash; only its address is used.</summary>
internal struct flash_segment
{
}
