/*
 * Sets the camera's orthographic size from StateController's device type, reapplying only when the
 * type changes. priorSet starts as WEB, so a web device keeps the camera's own size until the type
 * changes.
 */
using UnityEngine;

public class OrthoGUItweaks : MonoBehaviour {

    private Camera ourCam;

    public float webSize = 1000f;
    public float tabletSize = 800f;
    public float phoneSize = 500f;

    public StateController.enDeviceType priorSet = StateController.enDeviceType.WEB;

	public OrthoGUItweaks()
    {
	}
	
	void Start () {
        ourCam = gameObject.GetComponent<Camera>();
	}
	
	void Update () {

        if (priorSet != StateController.Instance.deviceType)
        {
            priorSet = StateController.Instance.deviceType;
            if (StateController.Instance.deviceType == StateController.enDeviceType.PHONE)
            {
                ourCam.orthographicSize = phoneSize;
            }
            else if (StateController.Instance.deviceType == StateController.enDeviceType.TABLET)
            {
                ourCam.orthographicSize = tabletSize;
            }
            else
            {
                ourCam.orthographicSize = webSize;
            }
        }
	}
}
