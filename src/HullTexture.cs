/*
 * Applies a texture or material to a yacht's renderers, walking this object and its whole child
 * hierarchy. Children whose names are in ignores are skipped, but their own children are still
 * visited.
 */
using UnityEngine;
using System.Collections.Generic;

public class shaderMat
{
    public Material thisMaterial;
    public string shaderName;

    public shaderMat(Material newMat, string newShader)
    {
        thisMaterial = newMat;
        shaderName = newShader;
    }
}

public class HullTexture : MonoBehaviour
{
    public Material matTempl;
    public List<string> ignores;



    public List<shaderMat> ourMaterials;


    public void setYachtTexture(Texture2D tex)
    {
        setTexturePreserved(transform, tex);
    }

    /// <summary>
    /// Writes _Decal on the shared material, so every renderer using that material shows the
    /// sticker.
    /// </summary>
    public void setBoatSticker(Texture2D tex)
    {
        if (gameObject.GetComponent<Renderer>() != null)
        {
            Material thisMat = GetComponent<Renderer>().sharedMaterial;
            thisMat.SetTexture("_Decal", tex);
        }
        else
        {
            Debug.Log("Could not assign decal due to " + gameObject.name + " not having an attached Renerer");
        }


    }

    public void setYachtRenderTexture(RenderTexture tex)
    {
        Material newMat;
        if (GetComponent<Renderer>())
        {
            // Reads this renderer's material instance or copies matTempl, then puts the render
            // texture on it. That one material is then assigned as sharedMaterial across the
            // hierarchy, so all renderers show the same texture.
            newMat = GetComponent<Renderer>().material;
        }
        else
        {
            newMat = new Material(matTempl);
        }

        newMat.mainTexture = tex;
        setMaterial(transform, newMat);
    }

    private void setMaterial(Transform trans, Material mat)
    {
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().sharedMaterial = mat;
        }

        foreach (Transform child in trans)
        {
            if (child.GetComponent<Renderer>() != null && !ignores.Contains(child.name))
            {
                child.GetComponent<Renderer>().sharedMaterial = mat;
            }

            if (child.childCount > 0)
            {
                setMaterial(child, mat);
            }
        }
    }

    private void setTexturePreserved(Transform trans, Texture2D thisTex)
    {
        if (trans.GetComponent<Renderer>())
        {
            Renderer thisRenderer = trans.GetComponent<Renderer>();

            // Accessing material gives each renderer its own instance, so the texture change does
            // not reach other objects that share the original; the root is not checked against
            // ignores.
            thisRenderer.material.mainTexture = thisTex;

        }

        foreach (Transform child in trans)
        {
            if (child.GetComponent<Renderer>() != null && !ignores.Contains(child.name))
            {
                Renderer thisRenderer = child.GetComponent<Renderer>();

                thisRenderer.material.mainTexture = thisTex;
            }

            if (child.childCount > 0)
            {
                setTexturePreserved(child, thisTex);
            }
        }
    }
}
