using System;
using UnityEngine;

public class NGUI_LegendValues : MonoBehaviour
{
	/// <summary>
	/// Class to control the legend values, this is pushed from the StateController centrally atm
	/// rather than being polled into existence
	///
	/// There is no expectation for this to change in its properties over the visible time it is used
	/// </summary>
	///

	//	Fixed information about this legend item (name is identical to field)

	public	int			placing = 0;
		public	UILabel		name;
	    public	UILabel		place;
	    public	UILabel		time;
    	public	UILabel		status;
	    public	UISprite	banner;
	    public  UISprite    backing;
	    public	UISprite	flag;
		
		public	UICheckbox	labelButton;
		public	NGUIToolTipTrigger	ourToolTip;
		public	GameObject	labelOn;
		public	GameObject	labelOff;

	public	String		ourFlag	= "NONE";
	public	YachtWrapper	ourYacht;


	//	Stats Viewer
	
	public	bool		bStatsVisible = false;
	public	GameObject	statsBase;
	protected float		statsFold = 0f;
	
    protected int       boatStatus = 0;
    /// <summary>
    /// The index is the yacht's boatStatus; 0 shows no tag, and values beyond the table keep the
    /// previous text.
    /// </summary>
    private string[]	statusValues = {string.Empty, "DNS", "DNF", "RTD", "OCS", "DSQ", "NoData"};
	
	public	UILabel		SOG_Label;
	public	UILabel		VMG_Label;
	
	/// <summary>
	/// Storage values for change detection for speed of execution
	/// </summary>
    
	private	int			_newPlace = -1;
    private int         _boatStatus = -1;
	private	String		_newName = "X";
    private String      _hintName = "X";
	private	String		_newTime = "X";
	private Color		_newColor = Color.black;
	private float		_setAlpha = -1f;

	/// <summary>
	/// Function to set the variables, getting the information into this class. Assumes the legend controller
	/// has handling for the bRefresh flag being false to speed up execution.
	///
	/// This uses a basic function stack / break to make sure changes only occur within 5% of the last change
	/// to avoid unnessessary changes during slow moving times.
	/// </summary>

	public void setvalues(int newPlace,
	                      String newName, String hintName, String newTime,
	                      Color newColor, float setAlpha, YachtWrapper newYacht)
	{
		ourYacht = newYacht;
		
		placing = newPlace;

        if(flag && (ourFlag != ourYacht.contr.flag) )
        {
        	flag.spriteName = ourYacht.contr.flag;
        	ourFlag = ourYacht.contr.flag;
        }

		if(place && _newPlace != newPlace)
        {
        	_newPlace = newPlace;
			place.text = newPlace.ToString();
			// Alpha is applied only when the text changes, so a later alpha change alone leaves
			// this label at its old alpha.
			place.color = new Color(place.color[0], place.color[1], place.color[2], setAlpha);
		}
		
		if(name && _newName != newName)
        {
        	_newName = newName;
			// Names over 16 characters become 15 characters plus a tilde, 16 in all; the cache
			// stores the untruncated name.
			if(newName.Length > 16)
				newName = newName.Substring(0, 15) + "~";
			name.text = newName;
			name.color = new Color(name.color[0], name.color[1], name.color[2], setAlpha);
		}

        if(status && (_boatStatus != ourYacht.contr.boatStatus)  )
        {
            _boatStatus = ourYacht.contr.boatStatus;
            boatStatus = ourYacht.contr.boatStatus;
            //  Add status tag
            if (boatStatus < statusValues.Length)
            {
                status.text = statusValues[boatStatus];
            }
        }

		if(time && _newTime != newTime)
        {
        	_newTime = newTime;
			time.text = newTime;
			time.color = new Color(time.color[0], time.color[1], time.color[2], setAlpha);
		}
		
		// Alpha updates only when it moves more than 0.05, which avoids rewriting colours every
		// frame during slow fades.
		if(Mathf.Abs(setAlpha - _setAlpha) > 0.05f)
		{
			_setAlpha = setAlpha;

			if(backing)
	        {
	            backing.color = new Color(backing.color[0], backing.color[1], backing.color[2], setAlpha);
	        }
	        
	        if(banner)
			{
				// The banner colour is refreshed only with alpha, so a colour change under the
				// 0.05 step waits until alpha moves.
				banner.color = new Color(newColor[0], newColor[1], newColor[2], setAlpha);
			}
		}

		
		if(ourToolTip && _hintName != hintName)
		{
			_hintName = hintName;
			ourToolTip.toolTipString = hintName;
		}

		// Zero-padded place, such as BoatEntry_0007, so sorting by name gives place order.
		gameObject.name = "BoatEntry_" + newPlace.ToString().PadLeft(4, '0');
		
		// Runs every call so the on and off markers follow changes made elsewhere, such as from a
		// boat label.
		labelOn.SetActive(ourYacht.contr.labelSelected);
		labelOff.SetActive(!ourYacht.contr.labelSelected);
	}

	/// <summary>
	/// Unity functions
	/// </summary>

	void Start () {
	}
	
	public void toggleOff()
	{
		ourYacht.contr.labelSelected = false;
	}
	
	public void toggleOn()
	{
		ourYacht.contr.labelSelected = true;
	}
	
	void OnDoubleClick ()
        {
        if(ourYacht != null)
        {
	        // Follows the yacht's view target when set, otherwise its root, using the root's
	        // collider either way.
	        if(ourYacht.contr.viewTarget)
		        CameraManager.Instance.followTarget(ourYacht.contr.viewTarget.transform, ourYacht.contr.gameObject.GetComponent<Collider>());
	        else
		        CameraManager.Instance.followTarget(ourYacht.contr.gameObject.transform, ourYacht.contr.gameObject.GetComponent<Collider>());
	    }
	}
	
	public void ToggleLabel()
	{
		if(ourYacht != null)
			ourYacht.contr.labelSelected = !ourYacht.contr.labelSelected;
	}
}
