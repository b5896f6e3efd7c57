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
            // Minutes and seconds are added to degrees; 10 deg 30 min 0 sec gives 10.5.
            return (float)degLat + (((float)minLat * 60.0f) + secLat) / 3600.0f;
        }

    }

    public float DecimalLongitude
    {
        get
        {
            return (float)degLon + (((float)minLon * 60.0f) + secLon) / 3600.0f;
        }

    }

}
