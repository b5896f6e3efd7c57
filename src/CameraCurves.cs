/*
 * Builds a flat camera path from three curves keyed every three seconds of race time: x, world z
 * (kept in targetY) and distance. handleCameraPoint adds keys up to the requested time, and
 * getPosition samples x and z back at height zero.
 */
using UnityEngine;

[System.Serializable]
public class cameraCurves
{
    public AnimationCurve targetX = new AnimationCurve();
    public AnimationCurve targetY = new AnimationCurve();
    public AnimationCurve targetDistance = new AnimationCurve();
    public float lastPoint = 0;
    int index = 0;

    public cameraCurves()
    { 
    }

    public void handleCameraPoint(float time, YachtRace thisRace)
    {
        // Clamp the start so sampling never begins before the race's minimum time.
        if (lastPoint < thisRace.RaceTimeLink.minTime)
            lastPoint = thisRace.RaceTimeLink.minTime;
        // Catches up in 3-second steps: with lastPoint 0 and time 7, keys are added at 0, 3 and 6,
        // leaving lastPoint at 9.
        while (time > lastPoint)
        {
            addCameraPoint(lastPoint, thisRace.getAverageFirst(10, lastPoint), thisRace.getTargetedDistance(10, lastPoint));
            lastPoint += 3.0f;            
            index++;
        }
    }

    public void addCameraPoint(float time, Vector3 position, float distance)
    {
        targetX.AddKey(new Keyframe(time, position.x));
        targetX.SmoothTangents(index, 0.0f);
        targetY.AddKey(new Keyframe(time, position.z));
        targetY.SmoothTangents(index, 0.0f);
        targetDistance.AddKey(new Keyframe(time, distance));
        targetDistance.SmoothTangents(index, 0.0f);
        lastPoint = time;
    }

    public Vector3 getPosition(float time)
    {
        return new Vector3(targetX.Evaluate(time), 0.0f, targetY.Evaluate(time));
    }
}
