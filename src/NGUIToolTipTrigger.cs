/*
 * Answers NGUI's OnTooltip: on show it displays toolTipString through UITooltip if the string is
 * non-empty, and on hide it clears the tooltip with null.
 */
using System;
using UnityEngine;

public class NGUIToolTipTrigger : MonoBehaviour
{
    public string toolTipString = "Tool Tip String";


    void OnTooltip (bool show)
    {
        if(show)
        {
            if (toolTipString.Length > 0)
                UITooltip.ShowText(toolTipString);
        }
        else
            UITooltip.ShowText(null);

    }

}
