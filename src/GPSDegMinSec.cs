using System;

[Serializable]
public class GPSDegMinSec
{
    public int degLat;
    public int minLat;
    public float secLat;

    public int degLon;
    public int minLon;
    public float secLon;

    public float DecimalLatitude
    {
        get
        {
            // Minutes and seconds take the sign of the degrees; 10 deg 30 min 0 sec gives 10.5, -10 deg 30 min gives -10.5.
            return (float)degLat + (degLat < 0 ? -1 : 1) * (((float)minLat * 60.0f) + secLat) / 3600.0f;
        }

    }

    public float DecimalLongitude
    {
        get
        {
            return (float)degLon + (degLon < 0 ? -1 : 1) * (((float)minLon * 60.0f) + secLon) / 3600.0f;
        }

    }

}
