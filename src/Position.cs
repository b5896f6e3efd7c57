/*
 * Abstract position sample that turns latitude and longitude into planar x and y relative to a
 * reference point, stored as pos with x east, z north and y 0. Heading also sets a yaw rotation.
 * One SetLatLon scales degrees by metres per degree, with longitude shrunk by the cosine of the
 * reference latitude; the other takes the difference of UTM coordinates from UTMConverter.
 */
using UnityEngine;

public abstract class Position
{
	/// <summary>
	/// Meters per degree along a meridian.
	/// </summary>
	private const float DEG2MET = 111194.695f;

	protected Vector3 pos = Vector3.zero;

	protected Quaternion rot = Quaternion.identity;

	protected int raceTime;

	protected float lat;

	protected float lon;

	protected float x;

	protected float y;

	protected float heading;

	protected float raceProgress;

	public float RaceProgress {
		get { return raceProgress; }
		set { this.raceProgress = value; }
	}

	public float Heading {
		get { return heading; }
		set {
			this.heading = value;
			// The rotation wraps the angle into 0–360 (−90 becomes 270) while heading keeps the
			// raw value.
			this.rot.eulerAngles = new Vector3(0f, Mathf.Repeat(value, 360f), 0f);
		}
	}

	public float X {
		get { return x; }
	}

	public float Y {
		get { return y; }
	}

	public float Latitude {
		get { return lat; }
	}

	public float Longitude {
		get { return lon; }
	}

	public Vector3 Pos {
		get { return this.pos; }
	}

	public Quaternion Rot {
		get { return this.rot; }
	}

	public int RaceTime {
		get { return raceTime; }
	}

	public abstract void SetTime(int time, int raceStartTime);

	public void SetLatLon(float lat, float lon, float refLat, float refLon, float dataScale)
	{
		this.lat = lat;
		this.lon = lon;
		// Example with a longitude difference of 0.01° at reference latitude 60° and dataScale 1:
		// 0.01 × 111194.695 × 0.5 ≈ 556 m.
		this.x = (lon - refLon) * DEG2MET * Mathf.Cos(refLat * Mathf.PI / 180f) * dataScale;
		this.y = (lat - refLat) * DEG2MET * dataScale;
		pos = new Vector3(x, 0, y);
	}

	public void SetLatLon(double lat, double lon, double refLat, double refLon)
	{
		this.lat = (float)lat;
		this.lon = (float)lon;
		double refX = 0;
		double refY = 0;
		double tx = 0;
		double ty = 0;
		// Zone number and letter go by ref through both conversions, so whatever the first call
		// leaves in them is what the second receives.
		int zoneNumber = 32;
		int zoneLetter = 0;

		UTMConverter.latlon2utm(refLat, refLon, 0, ref zoneNumber, ref zoneLetter, out refX, out refY);
		UTMConverter.latlon2utm(lat, lon, 0, ref zoneNumber, ref zoneLetter, out tx, out ty);

		this.x = (float)(tx - refX);
		this.y = (float)(ty - refY);

		pos = new Vector3(x, 0f, y);
	}
}
