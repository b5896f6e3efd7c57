/// <summary>
/// Six model kinds, including YACHT, MARKER, PHOTO and VIDEO.
/// </summary>
public enum ModelType
{
    YACHT,
    BOAT,
	MARKER,
	FEATURE,
	PHOTO,
	VIDEO
}
