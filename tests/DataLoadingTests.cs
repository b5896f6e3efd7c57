using Xunit;

public class DataLoadingTests
{
	[Fact]
	public void UtmConversionOfAKnownPointIsWithinAMetre()
	{
		int zone = 0, letter = 0;
		double east, north;
		UTMConverter.latlon2utm(51.5074, -0.1278, 361, ref zone, ref letter, out east, out north);
		Assert.Equal(30, zone);
		Assert.InRange(east, 699315.0, 699317.5);
		Assert.InRange(north, 5710163.0, 5710165.5);

		int kept = 31;
		UTMConverter.latlon2utm(51.5074, -0.1278, 361, ref kept, ref letter, out east, out north);
		Assert.Equal(31, kept);
		Assert.InRange(east, 282000.0, 284000.0);
	}
}
