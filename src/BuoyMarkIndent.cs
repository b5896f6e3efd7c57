using UnityEngine;

/// <summary>
/// Holds key, skins and sizing values but has no per-frame behaviour.
/// </summary>
public class BuoyMarkIndent : MonoBehaviour
{

    /// <summary>Buoy boat key</summary>
    public int Key;

    /// <summary>Set by StateController</summary>
    public GUISkin SmallText, BigText;

    /// <summary>Set by StateController</summary>
    public Texture2D whitePixel;

    /// <summary>parent game object</summary>
    public GameObject MarkerBase;

    /// <summary>percentage size of indent</summary>
    private float iPadScale = 1.0f;

    /// <summary>For Start/Finish flag</summary>
    private float flagHeight = 30f;
    // Use this for initialization
    void Start()
    {
        return;
    }

    // Update is called once per frame
    void Update()
    {
        return;
    }

}
