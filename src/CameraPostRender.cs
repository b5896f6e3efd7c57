/*
 * After the camera renders, this refreshes orthographic labels and has StateController draw
 * trajectory marks with immediate-mode GL.
 */
using UnityEngine;

/// <summary>
/// Draws the trajectory marks with GL once the camera has rendered
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraPostRender : MonoBehaviour
{
    /// <summary>Material used for the GL lines</summary>
    public Material lineMaterial;

    private StateController stateLink;

    public bool drawLines = true;

    void Awake()
    {
        // Without an assigned material, a fallback is built from inline shader source with alpha
        // blending and no culling.
        if (!lineMaterial)
        {
            lineMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Tags { \"Queue\" = \"Transparent\" \"RenderType\"=\"Transparent\"}Pass {   BindChannels { Bind \"Color\",color }   Blend SrcAlpha OneMinusSrcAlpha   ZWrite On Cull Off Fog { Mode Off }} } }");
            // Hide flags keep the fallback material and its shader out of the hierarchy and out of
            // saved scenes.
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
        stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
    }

    void OnPostRender()
    {
        stateLink.UpdateOrthoLabels();
        if (drawLines)
        {
            lineMaterial.SetPass(0);
            GL.Begin(GL.LINES);
            stateLink.drawTrajMarks(0);
            GL.End();
            // The quad pass is skipped on the iPhone player, so only line marks are drawn there.
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                GL.Begin(GL.QUADS);
                stateLink.drawTrajMarks(1);
                GL.End();
            }
        }
    }

    void OnApplicationQuit()
    {
    }
}
