using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class HintWrapper
{
    /// <param name="hintString 255 string"></param>
    public string hintString;

    /// <param name="hintGraphic graphic relating to the hint"></param>
    public Texture2D hintGraphic;

    /// <param name="hintArrow pointer"></param>
    public Rect hintArrow;
}

public class DidYouKnow : MonoBehaviour
{

    /// <summary>Give the hint the right skin</summary>
    public GUISkin hintGUISkin;

    /// <summary>Temporary holder for the unity provided passengers</summary>
    private GUISkin oldGUISkin;

    /// <summary>Hints displayed at random</summary>
    public HintWrapper[] thisHint;

    public Texture2D arrowTexture;

    /// <summary>Accout for various screen sizes</summary>
    private Matrix4x4 calcGUIMatrix; //custom GUI Matrix, based on screensize
    
    /// <summary>Temporary holder for the unity provided passengers</summary>
    private Matrix4x4 oldGUIMatrix; //original GUI Matrix

    /// <summary>Updated at runtime based on the screensize. Used for adjusting the hintBox size</summary>
    private Vector2 rawScreenSize = new Vector2(960.0f,640.0f); //the scaled screensize to base our GUI on.  

    /// <summary>Where in the space of the GUI coords should we draw the hintBox</summary>
    public Rect hintBoxLocation;

    /// <summary>Where in the space of the GUI coords should we draw the hintGraphic</summary>
    public Rect hintGraphicLocation;

    /// <summary>Where to draw it</summary>
    public Rect closeButtonRect;

    /// <summary>Our current selected hint.  This is set in the Inspector</summary>
    public int hintIndex;

    /// <summary>Our hints only ever display when this is true</summary>
    public bool bDisplayHint = true;
	
    /// <summary>To ensure we're synch-ed</summary>
    private StateController stateLink;

    /// <summary>This is assigned a style from the GUISkin which is different to some of the other buttons</summary>
    private GUIStyle closeButton;

    // Use this for initialization
    IEnumerator Start()
    {
        closeButton = hintGUISkin.GetStyle("closeButton");

        //set up my custom screen scaling stuff,
        Vector3 screenScale = new Vector3(Screen.width / rawScreenSize.x, //scale in X
                                          Screen.height / rawScreenSize.y, //scale in Y
                                          1); //scale in Z

        calcGUIMatrix = new Matrix4x4();
        calcGUIMatrix.SetTRS(Vector3.zero, //no offset
                     Quaternion.identity, //no rotation
                     screenScale); //scale = our custom scaling.

        DontDestroyOnLoad(this);
        // Polls once a frame until an Engine object with a StateController appears; survives scene
        // loads so it can wait across them.
        while (stateLink == null)
        {
            try
            {
                GameObject eng = GameObject.FindWithTag("Engine");
                if (eng)
                {
                    stateLink = eng.GetComponent<StateController>();
                }
            }
            catch (Exception)
            {
            }
            yield return null;
        }
        yield return null;
    }
    
    void OnGUI()
    {
        //no point due to time order
        if (!stateLink)
        {
            return;
        }

        // Just in case the Engine tag isn't loaded until here
        if (stateLink.connecting())
        {
            return;
        }

        oldGUIMatrix = GUI.matrix; //what is the current matrix?
        GUI.matrix = calcGUIMatrix; //apply my matrix
        // Negative depth draws this GUI above other OnGUI scripts.
        GUI.depth = -1;

        oldGUISkin = GUI.skin;
        //Setting our GUISkins. We pull in our UI controls from here.
        GUI.skin = hintGUISkin;

        GUI.DrawTexture(thisHint[hintIndex].hintArrow, arrowTexture);

        //Dialog Box
        if (GUI.Button(hintBoxLocation, thisHint[hintIndex].hintString))
        {
            // Clicking the hint moves to the next one and wraps to 0 after the last; thisHint must
            // not be empty.
            hintIndex = (int)Mathf.Repeat(hintIndex + 1f, (float)thisHint.Length);
        }
        GUI.DrawTexture(hintGraphicLocation, thisHint[hintIndex].hintGraphic);
        if (GUI.Button(closeButtonRect, string.Empty, closeButton))
        {
            // Closing removes the whole object, so hints do not come back for the rest of the
            // session.
            Destroy(gameObject);
            Destroy(this);
        }

        //Revert to default GUISkin
        GUI.skin = oldGUISkin;
        GUI.matrix = oldGUIMatrix; //put back the original matrix
    }

    void Update()
    {
        return;
    }
}
