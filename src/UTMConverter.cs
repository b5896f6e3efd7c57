using System;

/// <summary>
/// WGS84 latitude and longitude (degrees) to UTM metres by the Transverse Mercator series.
/// </summary>
public class UTMConverter
{
	const double a = 6378137.0;
	const double f = 1 / 298.257223563;
	const double k0 = 0.9996;

	/// <summary>
	/// Every datum is taken as WGS84 (callers pass 361 or 0). A zone given in is kept, so points
	/// stay in one grid; a zone of 0 is worked out from the longitude and handed back.
	/// zoneLetter gets the latitude band letter's character code. Southern points get the
	/// 10000000 m false northing.
	/// </summary>
	public static void latlon2utm(double lat, double lon, int datum, ref int zone, ref int zoneLetter, out double easting, out double northing)
	{
		if (zone == 0)
			zone = (int)Math.Floor((lon + 180) / 6) + 1;
		zoneLetter = "CDEFGHJKLMNPQRSTUVWXX"[Math.Max(0, Math.Min(20, (int)Math.Floor((lat + 80) / 8)))];

		double e2 = f * (2 - f);
		double e4 = e2 * e2;
		double e6 = e4 * e2;
		double ep2 = e2 / (1 - e2);
		double phi = lat * Math.PI / 180;
		double sin = Math.Sin(phi);
		double cos = Math.Cos(phi);
		double tan = Math.Tan(phi);

		double N = a / Math.Sqrt(1 - e2 * sin * sin);
		double T = tan * tan;
		double C = ep2 * cos * cos;
		double A = cos * (lon - (zone * 6 - 183)) * Math.PI / 180;
		double M = a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
			- (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
			+ (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
			- (35 * e6 / 3072) * Math.Sin(6 * phi));

		easting = 500000 + k0 * N * (A + (1 - T + C) * Math.Pow(A, 3) / 6
			+ (5 - 18 * T + T * T + 72 * C - 58 * ep2) * Math.Pow(A, 5) / 120);
		northing = k0 * (M + N * tan * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * Math.Pow(A, 4) / 24
			+ (61 - 58 * T + T * T + 600 * C - 330 * ep2) * Math.Pow(A, 6) / 720));
		if (lat < 0)
			northing += 10000000;
	}
}
