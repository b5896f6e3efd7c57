using UnityEngine;

/// <summary>
/// Wrap a buoy game object and expose as controller and transform
/// </summary>
public class BuoyWrapper
{
    public BuoyController contr;
    public Transform trans;

    public BuoyWrapper(GameObject buoy)
    {
        // contr is null if the object has no BuoyController.
        contr = buoy.GetComponent<BuoyController>();
        trans = buoy.transform;
    }
}
