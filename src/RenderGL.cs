/*
 * Camera component that draws immediate-mode GL content after the camera renders. Objects register
 * once through SubmitForRenderGL, and while drawGL is true OnPostRender sets mat's first pass once
 * and then calls DrawGL on each in registration order.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class RenderGL : MonoBehaviour 
{
    #region Singleton
    static RenderGL instance = null;
    public static RenderGL Instance
    {
        get
        {

            return instance;
        }
    }
    #endregion

    public Material mat;
    public bool drawGL = true;
    public List<GLRenderer> glRenderers = new List<GLRenderer>();

    void Awake()
    {
        if (instance != null) { Destroy(this); return; }
        instance = this;


        if (!mat)
        {
            // Fallback material from inline shader source with vertex colours, alpha blending and
            // no culling, hidden and not saved with the scene.
            mat = new Material("Shader \"Lines/Colored Blended\" {SubShader { Tags { \"Queue\" = \"Transparent\" \"RenderType\"=\"Transparent\"}Pass {   BindChannels { Bind \"Color\",color }   Blend SrcAlpha OneMinusSrcAlpha   ZWrite On Cull Off Fog { Mode Off }} } }");

            mat.hideFlags = HideFlags.HideAndDontSave;
            mat.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    public void SubmitForRenderGL(GLRenderer rend)
    {
        if (!glRenderers.Contains(rend))
        {
            glRenderers.Add(rend);
        }
    }


    void OnPostRender()
    {
        if (!drawGL) return;

        mat.SetPass(0);

        for (int i = 0; i < glRenderers.Count; i++)
        {
            glRenderers[i].DrawGL();
        }
    }
}
