/*
 * Draws a line between the finish-line buoys and fades it in only after the last leg has begun.
 * Each frame it repositions the line from the StateController.
 */
using UnityEngine;
using System;

/// <summary>
/// End Lyne
/// </summary>
public class BuoyStartFinishLine : MonoBehaviour
{
    private LineRenderer lineLink;
    private StateController stateLink;
    private Fader fade;
    private Transform camTrans;

    /// <summary>End Line</summary>
    public Material mat;

    // Use this for initialization
    void Awake()
    {
        // Requires an object tagged Engine that carries a StateController when Awake runs.
        stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
    }

    /// <summary>
    /// Reset line as new data is available
    /// </summary>
    private void Renew()
    {
        fade.Display(false);
    }

    void Start()
    {
        camTrans = Camera.main.transform;

        GameObject FLine = new GameObject("FinishLine");
        FLine.transform.parent = transform;
        FLine.layer = 11;

        lineLink = FLine.AddComponent<LineRenderer>();
        // The line gets its own copy of mat with alpha forced to zero.
        lineLink.GetComponent<Renderer>().material = new Material(mat);
        Color temp = lineLink.GetComponent<Renderer>().sharedMaterial.color;
        temp.a = 0;
        lineLink.GetComponent<Renderer>().sharedMaterial.color = temp;
        lineLink.SetVertexCount(2);
        lineLink.SetWidth(2.0f, 2.0f);

        fade = FLine.AddComponent<Fader>();
    }

    /// <summary>
    /// Update position
    /// </summary>
    private void interpolate()
    {
        Vector3[] linePts;
        float wid = 1f;
        // Any exception from fetching or indexing the buoy positions is logged, and that frame's
        // repositioning is skipped.
        try
        {
            linePts = stateLink.getFinishLineBuoysPos();
            //scale the width with how close we are to them
            wid =
                Mathf.Max(0.5f, Vector3.Distance(linePts[0], camTrans.position) * 0.004f);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return;
        }

        lineLink.SetWidth(wid, wid);
        // Both ends are flattened to a fixed height of 0.5, whatever the buoys' own y.
        lineLink.SetPosition(0, new Vector3(linePts[0].x, 0.5f, linePts[0].z));
        lineLink.SetPosition(1, new Vector3(linePts[1].x, 0.5f, linePts[1].z));
    }

    void Update()
    {
        interpolate();

        // Shown only when legs exist and the current leg index has reached the leg count.
        if ((stateLink.numLegs() > 0) && (stateLink.getCurrentLeg() >= stateLink.numLegs()))
        {
            fade.Display(true);
        }
        else
        {
            fade.Display(false);
        }
    }

}
