/// <summary>
/// Explicit codes 0 to 9 keep each value's number fixed even if entries are reordered.
/// </summary>
public enum PacketProcessorType
{
	NONE = 0,
    NORMAL = 1,
    MIROVIA = 2,
    ACUPV2 = 3,
    STAR = 4,
    STAR1 = 5,
    MEDCUPOLD = 6,
    TORRONIX = 7,
    PROCESSORU4 = 8,
    PROCESSORU5 = 9
}
