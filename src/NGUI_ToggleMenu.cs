/*
 * Slides a menu panel open or closed according to bActive, which setState sets. With no
 * animPositions, it moves in world space from beside the parent to an offset computed in Start
 * from both colliders. With two or more, it moves locally from animPositions[0] to
 * animPositions[1]; exactly one logs an error every frame. lerpPosition eases toward 1 or 0, and
 * the panel alpha drops to 0 when nearly closed.
 */
using UnityEngine;

public class NGUI_ToggleMenu : MonoBehaviour
{
    public enum enSlideType
    {
        DOWN,
        UP,
        LEFT,
        RIGHT
    }
    public enSlideType slideType;

    public Vector3[] animPositions;
    public bool bActive;

    private Transform parent;
    private float lerpPosition;
    private UIPanel ourPanel;
    /// <summary>
    /// Each frame closes deltaTime * 10 of the remaining gap, about one sixth at 60 fps. Mathf.Lerp
    /// clamps that at 1, so a frame of 0.1 s or more snaps to the target.
    /// </summary>
    private float lerpSpeed = 10f;

    private Vector3 offPosition = Vector3.zero;
    private Vector3 onPosition = Vector3.zero;
    private float localScale = 1f;
    private Vector3 animatedPosition = Vector3.zero;


    void Start()
    {
        parent = transform.parent;
        ourPanel = gameObject.GetComponent<UIPanel>();
        // Endpoints sit 10 units further along z than the parent. They are fixed here, so later
        // parent moves are not followed.
        offPosition = parent.transform.position + new Vector3(0f, 0f, 10f);

        if (animPositions.Length < 2)
        {
            if (slideType == enSlideType.DOWN || slideType == enSlideType.UP)
            {
                float ourHeight = GetComponent<Collider>().bounds.size.y;
                float parentHeight = parent.GetComponent<Collider>().bounds.size.y;
                // Offset from the parent centre is the panel size plus half the parent size;
                // heights 40 and 60 give 70.
                float totalHeight = ourHeight + (parentHeight / 2);
                if (slideType == enSlideType.DOWN)
                {
                    
                    onPosition = parent.transform.position + new Vector3(0f, -totalHeight, 10f);
                }
                else
                {
                    onPosition = parent.transform.position + new Vector3(0f, totalHeight, 10f);
                }
            }
            else
            {
                float ourWidth = GetComponent<Collider>().bounds.size.x;
                float parentWidth = parent.GetComponent<Collider>().bounds.size.x;
                float totalWidth = ourWidth + (parentWidth / 2);
                // RIGHT offsets along negative x and LEFT along positive x.
                if (slideType == enSlideType.RIGHT)
                {
                    onPosition = parent.transform.position + new Vector3(-totalWidth, 0f, 10f);
                }
                else
                {
                    onPosition = parent.transform.position + new Vector3(totalWidth, 0f, 10f);
                }
            }
        }
    }

    public void setState(bool thisState)
    {
        bActive = thisState;
    }

    void Update()
    {
        if (animPositions.Length == 0)
        {
            animateElements();
        }
        else if (animPositions.Length > 1)
        {
            doAnimPositions();
        }
        else
        {
            Debug.LogError("You need two or no animPositions to use NGUI_ToggleMenu on " + gameObject.name);
        }
    }

    void doAnimPositions()
    {
        // Updates stop within 0.0001 of either end, because the easing only approaches its target.
        if (bActive && lerpPosition < 0.9999f)
        {
            lerpPosition = Mathf.Lerp(lerpPosition, 1f, Time.deltaTime * lerpSpeed);
            transform.localPosition = Vector3.Lerp(animPositions[0], animPositions[1], lerpPosition);
        }
        else if (!bActive && lerpPosition > 0.0001f)
        {
            lerpPosition = Mathf.Lerp(lerpPosition, 0f, Time.deltaTime * lerpSpeed);
            transform.localPosition = Vector3.Lerp(animPositions[0], animPositions[1], lerpPosition);
        }

        if (ourPanel != null)
        {
            // The 0.0002 limit lies above the 0.0001 stop point, so a closing panel always ends
            // hidden.
            if (!bActive && lerpPosition < 0.0002f)
            {
                ourPanel.alpha = 0.0f;
            }
            else
            {
                ourPanel.alpha = 1.0f;
            }
        }
    }

    private void animateElements()
    {
        if (bActive && lerpPosition < 0.9999f)
        {           
            lerpPosition = Mathf.Lerp(lerpPosition, 1f, Time.deltaTime * lerpSpeed);
            transform.position = Vector3.Lerp(offPosition, onPosition, lerpPosition);
        }
        else if (!bActive && lerpPosition > 0.0001f)
        {
            lerpPosition = Mathf.Lerp(lerpPosition, 0f, Time.deltaTime * lerpSpeed);
            transform.position = Vector3.Lerp(offPosition, onPosition, lerpPosition);
        }

        if (!bActive && lerpPosition < 0.0002f && ourPanel)
        {
            ourPanel.alpha = 0.0f;
        }
        else if (ourPanel)
        {
            ourPanel.alpha = 1.0f;
        }
    }

}
