/*
 * Places three marker Transforms, or this object, in metres relative to a GPS reference, working
 * in edit mode too. Calculate turns degree-minute-second positions into decimal latitude and
 * longitude, converts each to UTM easting and northing, and sets positions from the difference to
 * the reference: easting on x, northing on z, y at zero. Ticking update runs Calculate once, since
 * Update clears the flag afterwards.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlignTerrain : MonoBehaviour {

	public bool refDegMinSec=true;
	public bool fromUTMZero;
	public int xzone=30;
	public double utmXmeters;
	public int yzone;
	public double utmNmeters;
	
	public Vector2 decGpsRef;
	public GPSDegMinSec gpsRef;

	public GPSDegMinSec gpsPoint1;
	public GPSDegMinSec gpsPoint2;
	public GPSDegMinSec gpsPoint3;
	
	public Vector2 decGpsPoint1;
	public Vector2 decGpsPoint2;
	public Vector2 decGpsPoint3;

	public Transform point1;
	public Transform point2;
	public Transform point3;

	public bool update;
		
	void Start () {
		
	}	
	
	void Calculate() {
		
		
		// When refDegMinSec is off, decGpsRef is used as typed in, so the reference can be entered
		// in decimal directly.
		if(refDegMinSec) {
			decGpsRef.y=gpsRef.DecimalLatitude;
			decGpsRef.x=gpsRef.DecimalLongitude;
		}
		
		decGpsPoint1.y=gpsPoint1.DecimalLatitude;
		decGpsPoint1.x=gpsPoint1.DecimalLongitude;
		
		decGpsPoint2.y=gpsPoint2.DecimalLatitude;
		decGpsPoint2.x=gpsPoint2.DecimalLongitude;
		
		decGpsPoint3.y=gpsPoint3.DecimalLatitude;
		decGpsPoint3.x=gpsPoint3.DecimalLongitude;

		double refEasting, refNorthing;
		double pointX, pointY;

		// xzone and yzone go by ref into every conversion, so whatever the converter writes into
		// them carries into the next call.
		UTMConverter.latlon2utm(decGpsRef.y, decGpsRef.x, 361, ref xzone, ref yzone, out refEasting, out refNorthing);
		
		if(fromUTMZero) {
			// Puts this object where the given UTM coordinate lies relative to the reference; the
			// return skips placing the three points.
			transform.position=new Vector3((float)(utmXmeters-refEasting), 0, (float)(utmNmeters-refNorthing));
			return;
		}
		
		UTMConverter.latlon2utm(gpsPoint1.DecimalLatitude, gpsPoint1.DecimalLongitude, 361, ref xzone, ref yzone, out pointX, out pointY);
		
		// The subtraction happens in double before the cast to float, e.g. reference easting
		// 500000 and point easting 500120 give x = 120 without float rounding.
		point1.position=new Vector3((float)(pointX-refEasting), 0, (float)(pointY-refNorthing));
		
		UTMConverter.latlon2utm(gpsPoint2.DecimalLatitude, gpsPoint2.DecimalLongitude, 361, ref xzone, ref yzone, out pointX, out pointY);
		
		point2.position=new Vector3((float)(pointX-refEasting), 0, (float)(pointY-refNorthing));
		
		UTMConverter.latlon2utm(gpsPoint3.DecimalLatitude, gpsPoint3.DecimalLongitude, 361, ref xzone, ref yzone, out pointX, out pointY);
		
		point3.position=new Vector3((float)(pointX-refEasting), 0, (float)(pointY-refNorthing));

		
	}
	
	void Update () {
		if(update) {Calculate(); update=false;}
	}
}
