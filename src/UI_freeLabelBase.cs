using UnityEngine;

public class UI_freeLabelBase : MonoBehaviour 
{
	// still register with raceAttribs but the extras are attached somewhere else... 
	// to the stats panel instead
	// these also have a switch that, when on, will override the main panel's switch to turn off
	public GameObject labelPrefab;
	public GameObject phoneLabelPrefab;

	public  bool bInhibit;
	public  bool bDisplay;

	public bool inhibit { get { return bInhibit; } }
	public bool display { get { return bDisplay; } }

	// to be called by _SPMs_
	public virtual void setupLabel()
	{
		// Devices other than PHONE get labelPrefab; PHONE gets phoneLabelPrefab.
		if(StateController.Instance.deviceType != StateController.enDeviceType.PHONE)
		{
			StateController.Instance.getActiveYachtRace().registerFreeLabel(gameObject,labelPrefab,this);
		}
		else{
			StateController.Instance.getActiveYachtRace().registerFreeLabel(gameObject,phoneLabelPrefab,this);
		}
	}

	/// <summary>
	/// Base value is 0; subclasses override to supply a reading.
	/// </summary>
	public virtual float getLabel(SpeedUnit units)
	{
		return 0.0f;
	}
}
