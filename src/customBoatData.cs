/// <summary>
/// A key and value from a bank yacht's customdata, read back by YachtController.getCustomValue.
/// </summary>
[System.Serializable]
public class customBoatData
{
	public string key;
	public string value;

	public customBoatData(string key, string value)
	{
		this.key = key;
		this.value = value;
	}
}
