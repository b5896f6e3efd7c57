/*
 * Stores one track of timestamped samples as animation curves and evaluates them for any time.
 * addCurves adds each sample to every curve. indexCurve maps time to sample index and timeIndex
 * maps index back to time, so getRotation can find the bracketing samples. Sail IDs and foiling
 * flags are kept in lists in sample order and read by clamped index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PRTCurves {
    private float highestIndex;

    public AnimationCurve positionX = new AnimationCurve();
    public AnimationCurve positionY = new AnimationCurve();
    public AnimationCurve positionZ = new AnimationCurve();
    public AnimationCurve indexCurve = new AnimationCurve();
    public AnimationCurve timeIndex = new AnimationCurve();
    public AnimationCurve heelAng = new AnimationCurve();
    public AnimationCurve pitchAng = new AnimationCurve();
    public AnimationCurve rotation = new AnimationCurve();
    public AnimationCurve foilPercentage = new AnimationCurve();

    public List<byte> sails = new List<byte>();
    public List<bool> isFoiling = new List<bool>();

    private Vector2 pointTime;
    private Vector2 pointPrior;

    private float earliestTimePoint = float.MaxValue;

    public float getEarliestTime()
    {
        return earliestTimePoint;
    }

    public bool bDataValid()
    {
        if (highestIndex > 3)
        {
            return true;
        }
        return false;
    }

    public bool bShouldTimeOut(float threshold, float currentTime)
    {
        // True when the newest sample is older than the threshold. Example: a last sample at 100
        // with threshold 30 times out after 130.
        if (timeIndex.Evaluate(Mathf.FloorToInt(highestIndex)) < currentTime - threshold)
        {
            return true;
        }
        return false;
    }

    public void addCurves(float time, float index, float posX, float posY, float posZ, float rot, float heel, float pitch, byte sailID, float foilPercentageValue)
    {

        highestIndex = Mathf.Max(index, highestIndex);
        // earliestTimePoint starts at float.MaxValue, so the first sample sets it.
        earliestTimePoint = Mathf.Min(earliestTimePoint, time);
        positionX.AddKey(time, posX);
        positionY.AddKey(time, posY);
        positionZ.AddKey(time, posZ);
        rotation.AddKey(time, rot);

        indexCurve.AddKey(time, index);
        timeIndex.AddKey(index, time);

        heelAng.AddKey(time, heel);
        pitchAng.AddKey(time, pitch);

        //handle the foiling variables
        // The sign of the foil value marks foiling; only its magnitude is stored as the
        // percentage.
        isFoiling.Add(foilPercentageValue > 0 ? true : false);
        foilPercentage.AddKey(time, Mathf.Abs(foilPercentageValue));

        // These lists grow on every call, even when AddKey skips a time that already has a key.
        sails.Add(sailID);

        //^3 smoothing
        if (index > 3 && index < positionX.length)
        {
            // Smooths the key three positions behind the newest index; with samples arriving in
            // order, that key already has neighbours on both sides.
            positionX.SmoothTangents((int)(index - 3), 0f);
            positionY.SmoothTangents((int)(index - 3), 0f);
            positionZ.SmoothTangents((int)(index - 3), 0f);
            rotation.SmoothTangents((int)(index - 3), 0f);
            heelAng.SmoothTangents((int)(index - 3), 0f);
            pitchAng.SmoothTangents((int)(index - 3), 0f);
        }
    }

    public float lastTime()
    {
        if (timeIndex.length > 1)
        {
            // timeIndex is keyed by index, so its last key holds the time of the highest index.
            // Fewer than two keys give 0.
            return timeIndex[timeIndex.length - 1].value;
        }
        return 0f;
    }

    public byte getSailID(int index)
    {
        if (index > sails.Count - 1)
        {
            index = sails.Count - 1;
        }
        if (index < 0)
        {
            index = 0;
        }
        return sails[index];
    }

    public float getRotation(float time)
    {
        // Interpolates between bracketing samples with LerpAngle, so 350 to 10 passes through 0,
        // not 180. At 11 s between samples at 10 and 12 s, t = 0.5.
        int index = Mathf.FloorToInt(indexCurve.Evaluate(time));
        float timeA = timeIndex.Evaluate(index);
        float timeB = timeIndex.Evaluate(index + 1);

        float t = (time - timeA) / (timeB - timeA);

        return Mathf.LerpAngle(rotation.Evaluate(timeA), rotation.Evaluate(timeB), t);
    }

    public float getHeelAngle(float time)
    {

        return heelAng.Evaluate(time);
    }

    public float getPitchAngle(float time)
    {
        return pitchAng.Evaluate(time);
    }

    public Vector3 getPosition(float time)
    {
        // Stored Z becomes the vertical world axis and stored Y the world depth.
        return new Vector3(positionX.Evaluate(time), positionZ.Evaluate(time), positionY.Evaluate(time));
    }

    public Vector3 getFlatPosition(float time)
    {
        return new Vector3(positionX.Evaluate(time), 0.0f, positionY.Evaluate(time));
    }

    public int getIndex(float atTime)
    {
        return Mathf.RoundToInt(indexCurve.Evaluate(atTime));
    }

    public float getAdditionalHeight(float time)
    {
        return positionZ.Evaluate(time);
    }

    public float getCurveSpeed(float time)
    {
        // Horizontal distance covered over the preceding 1 time unit, from the X and Y curves
        // only.
        float delta = 1f;

        pointTime.x = positionX.Evaluate(time);
        pointTime.y = positionY.Evaluate(time);
        pointPrior.x = positionX.Evaluate(time - delta);
        pointPrior.y = positionY.Evaluate(time - delta);

        return (pointTime - pointPrior).magnitude;
    }

    public bool getFlying(float time)
    {
        if (isFoiling.Count == 0)
        {
            return false;
        }
        // Returns false when empty; otherwise clamps the rounded index into the list.
        return isFoiling[Mathf.Clamp(getIndex(time), 0, isFoiling.Count - 1)];
    }

    public float getFlyPercentage(float time)
    {
        return foilPercentage.Evaluate(time);
    }
}
