/*
 * Switches the app between windowed and full-screen and keeps the NGUI root scaled to match.
 * goFullScreen and goSmallScreen swap which of the two buttons is shown and call GoFullScreen. The
 * full-screen path rescales the UIRoot twice, using activeHeight, which applies UIRoot's height
 * rules to the display resolution.
 */
using UnityEngine;

public class NGUI_MaximizeFunction : MonoBehaviour {
	
	public GameObject maximizeButton;
	public GameObject minimizeButton;
	public UIRoot 		ourUIRoot;

	void Start () {
		maximizeButton.SetActive(true);
		minimizeButton.SetActive(false);
	}
	
	void goFullScreen() {
		GoFullScreen(true);
		
		maximizeButton.SetActive(false);
		minimizeButton.SetActive(true);
		return;
	}

	void goSmallScreen() {
		GoFullScreen(false);
		
		maximizeButton.SetActive(true);
		minimizeButton.SetActive(false);
		return;
	}
	
	///	Duplicate GUI code here (NGUI 3 removed the ability to update full screen NGUI outside of Screen Resolution change)
	
	public virtual void GoFullScreen (bool full)
	{
	    if (full)
	    {
		    // Reset the resolution to low
		    Screen.SetResolution(1024, 576, false);

		    // activeHeight reads Screen.currentResolution, the display's resolution, not the
		    // current window size.
		    UpdateNGUI();

		    // Set the fullscreen resolution
		    Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
    		Screen.fullScreen = true;
    	
    	    UpdateNGUI();
        }
        else
        {
		    Screen.SetResolution(980, 735, false);
    		Screen.fullScreen = false;
    	}
	}
	
	public int activeHeight
	{
		get
		{
			// Max keeps the height at 2 or more, so 2/height stays finite. FixedSize returns
			// manualHeight outright; otherwise the height is clamped between minimumHeight and
			// maximumHeight. For example, with a range of 320–1536 a 1080 display stays 1080, and
			// a 2160 display gives 1536.
			int height = Mathf.Max(2, Screen.currentResolution.height);
			
			if(ourUIRoot.scalingStyle == UIRoot.Scaling.FixedSize)
				return ourUIRoot.manualHeight;

			if(height < ourUIRoot.minimumHeight)
				return ourUIRoot.minimumHeight;

			if(height > ourUIRoot.maximumHeight)
				return ourUIRoot.maximumHeight;

			return height;
		}
	}
	
	///	Duplicate GUI commands to run the full screen update
	
	void	UpdateNGUI()
	{
		Transform t = ourUIRoot.transform;

		if (t != null)
		{
			float calculatedActiveHeight = activeHeight;

			if (calculatedActiveHeight > 0)
			{
			// A scale of 2/height maps activeHeight pixels onto 2 local units. For example, 1080
			// gives about 0.00185.
			float pixelSize = 2f / calculatedActiveHeight;
			Vector3 ls = t.localScale;

				// The scale is written only when an axis actually differs, so an unchanged root is
				// left alone.
				if (Mathf.Abs(ls.x - pixelSize) > float.Epsilon ||
				    Mathf.Abs(ls.y - pixelSize) > float.Epsilon ||
				    Mathf.Abs(ls.z - pixelSize) > float.Epsilon)
				{
				t.localScale = new Vector3(pixelSize, pixelSize, pixelSize);
				}
			}
		}
	}

}
