using UnityEngine;

public class UtilitiesCS
{
	// The offset from origin to point, projected on dir.
	public static Vector3 getProjPointOnVector(Vector3 dir, Vector3 origin, Vector3 point)
	{
		return Vector3.Project(point - origin, dir);
	}

	// Signed minutes and whole seconds, e.g. 75.4 gives "+1:15" and -5 gives "-0:05".
	public static string minSecsToStr(float secs)
	{
		int s = Mathf.FloorToInt(Mathf.Abs(secs));
		return (secs < 0 ? "-" : "+") + (s / 60) + ":" + (s % 60).ToString("00");
	}
}
