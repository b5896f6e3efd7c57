/*
 * Rotates this object about one local axis by a received angle: about z when zUp is set, else
 * about y, keeping the other Euler angles.
 */
using UnityEngine;

public class FlapAngleReceiver : MonoBehaviour {
    private Transform transformLink;
    public bool zUp;
    public float factor = 1.0f;

    void Awake()
    {
        transformLink = transform;
    }

    private void Update()
    {
        
    }

    private void wingAngle(float angle)
    {
        if (zUp)
        {
            // An angle of 10 with factor 2 gives -20 degrees.
            transformLink.localRotation = Quaternion.Euler(transformLink.localEulerAngles.x, transformLink.localEulerAngles.y, -angle*factor);
        }
        else
        {
            transformLink.localRotation = Quaternion.Euler(transformLink.localEulerAngles.x, -angle * factor, transformLink.localEulerAngles.z);
        }
    }
}
