/// <summary>
/// Four loading stages, from NOTLOADED through REQUESTED and LOADING to LOADED.
/// </summary>
public enum LoadingStatus
{
	NOTLOADED,
	REQUESTED,
	LOADING,
	LOADED
}
