/*
 * Animates a UI Image through sprite sequences that show whether a boat is on or off its foils.
 * Setting bIsFlying picks a target state. Update starts the animateState coroutine whenever the
 * shown state differs from the target and no sequence is playing. The coroutine records the new
 * state at once, steps through the frames at 25 per second, then frees the animator for the next
 * change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FlyTimeAnimator : MonoBehaviour
{
    public Sprite[] transitionOnFoilOn;
    public Sprite[] transitionOnFoilOff;
    public Sprite[] OnFoil2OffFoil;
    public Sprite[] OffFoil2OnFoil;

    private Image targetImage;

    public enState state;
    public enState targetState = enState.ONFOILON;

    /// <summary>
    /// False while a sequence plays; Update waits on it, so a target change made mid-sequence plays
    /// after the current sequence ends.
    /// </summary>
    public bool bStateFree = true;

    public bool isFlying = false;
    public bool bIsOpen = true;   // is widget open

    public enum enState
    {
        NONE = 0,
        ONFOILON = 1,
        ONFOILOFF = 2,
        ON2OFF = 3,
        OFF2ON = 4,
    }

    private float fps = 25.0f;


    private void SpritePopulate(Sprite fromThis, Sprite[] spriteArray)
    {
    }

    public bool bIsFlying
    {
        set
        {
            // While the widget is closed, the steady sequence is chosen; while it is open, only a
            // real change of value selects a transition sequence.
            if (!bIsOpen)
            {
                if (value)
                {
                    targetState = enState.ONFOILON;
                }
                else
                {
                    targetState = enState.ONFOILOFF;
                }
            }
            else if (isFlying != value)
            {
                if (value == true)
                {
                    targetState = enState.OFF2ON;
                }
                else
                {
                    targetState = enState.ON2OFF;
                }
            }

            isFlying = value;
        }
    }

    public void SetEnable()
    {

        bIsOpen = true;
        // Clearing state makes Update replay the steady sequence for the current flying value. Its
        // first frame is shown straight away, so the chosen array must not be empty.
        state = FlyTimeAnimator.enState.NONE;

        if (isFlying)
        {
            targetState = FlyTimeAnimator.enState.ONFOILON;
        }
        else
        {
            targetState = FlyTimeAnimator.enState.ONFOILOFF;
        }

        Sprite[] targetPath = choosePath(targetState);
        setFirstFrame(targetPath);
    }

    void Awake()
    {
        targetImage = gameObject.GetComponent<Image>();
    }


    void Update()
    {
        if (Application.isPlaying)
        {
            if (state != targetState)
            {
                if (bStateFree == true)
                {
                    StartCoroutine(this.animateState(targetState, choosePath(targetState)));
                }
            }
        }
    }


    private Sprite[] choosePath(enState thisState)
    {
        switch (thisState)
        {
            case FlyTimeAnimator.enState.ONFOILON:
                return transitionOnFoilOn;
            case FlyTimeAnimator.enState.ONFOILOFF:
                return transitionOnFoilOff;
            case FlyTimeAnimator.enState.OFF2ON:
                return OffFoil2OnFoil;
            case FlyTimeAnimator.enState.ON2OFF:
                return OnFoil2OffFoil;
            default:
                return transitionOnFoilOff;
        }
    }

    private void setFirstFrame(Sprite[] targetPath)
    {
        targetImage.sprite = targetPath[0];
    }


    private IEnumerator animateState(enState toThis, Sprite[] targetPath)
    {
        bStateFree = false;

        state = toThis;

        // Shows frames 0 to Length-2: a 10-sprite path shows 9 frames over 0.36 s at 0.04 s each.
        for (int i = 0; i < targetPath.Length - 1; i++)
        {
            targetImage.sprite = targetPath[i];
            yield return new WaitForSeconds(1.0f / fps);
        }

        bStateFree = true;
    }


}
