/*
 * On-screen race clock that survives scene loads. Update looks up the StateController on the
 * object named Engine until it finds it, runs Fade, then picks the time and label for the current
 * race phase: speed trial, start, finish or last mark. When no phase applies it schedules a hide,
 * and a non-normal race status hides the clock at once. Whenever lvDigits is set, digit images
 * replace the text.
 */
using UnityEngine;

public class FleetClock : MonoBehaviour {
	
	protected StateController stateLink;

    private bool hidingLVInvoked = false;

	protected bool checkLV = false;
	public LVDigits lvDigits;
	protected float fade = 0.0f;
	public bool vis = false;
	protected string clockText = string.Empty;
	protected string labelText = string.Empty;
	public bool drawLabels = true;
	public float fadeMax = 0.8f;
	public float timeOffset = 0;
	public int yOff = 0;
	protected Texture2D[] lvDigitImgs;

	public bool hidden = false;

	void Awake () {
		DontDestroyOnLoad (this);
	}
	
	void Start () {

	}

	// Converts the time in seconds to minutes and seconds (or hours, minutes and seconds)
	string raceElTimeToStr(float time) {	
		// A negative time shows its magnitude without timeOffset; for example, 3725 s gives
		// 1:02:05 and -30 gives 0:30, padded to five characters.
		float elap = time + timeOffset;
		if (time < 0) elap = -time;

		int numHours = Mathf.FloorToInt(elap / 3600);
		int numMinutes = Mathf.FloorToInt((elap % 3600) / 60);
		int numSeconds = Mathf.FloorToInt((elap % 3600) % 60);
			
		string formattedTime = string.Empty;
		if (numHours > 0) {
			formattedTime += numHours.ToString() + ":";
			formattedTime += numMinutes.ToString("D2") + ":";
			formattedTime += numSeconds.ToString("D2");
		} else {
			formattedTime = (numHours > 0 ? string.Format("{0:#0}", numMinutes) : string.Format("{0:#0}", numMinutes) + ":" + string.Format("{0:00}", numSeconds)).PadLeft(5);
		}
	
		return formattedTime;
	}
	
	public void CheckLVWatches() {
		checkLV = true;
	}

    public void hideLVWatches()
    {
        vis = false;
        hidingLVInvoked = false;
	}

	/// <summary>
	/// Moves fade by one unit per second toward fadeMax while vis is set and back toward 0
	/// otherwise; with no active race, fade snaps to 0.
	/// </summary>
	public virtual void Fade () {
		if (stateLink.getActiveYachtRace() == null) {
			fade = 0;
			return;
		}
			
		if (vis) {
			fade = Mathf.Clamp(fade + Time.deltaTime, 0, fadeMax);
		} else {
			fade = Mathf.Clamp(fade - Time.deltaTime, 0, fadeMax);
		}
	}
	
	void Update () {
		if (!stateLink) {
			GameObject engine = GameObject.Find("Engine");
			if (engine) {
				stateLink = engine.GetComponent<StateController>();
			} else return;
		}

		Fade ();

		float raceElapsedTime = stateLink.getRaceElapsedTime();
		
		if ( stateLink.getStatus() == YachtRace.NORMSTAT) {
			
			if (stateLink.IsSpeedTrial()) {
				float stLapsedTime = stateLink.GetElapsedSpeedTrialTime();
				vis = stateLink.SpeedTrialClockVisible();
				if (lvDigits)
					lvDigitImgs = lvDigits.ClockTextMS(stLapsedTime);
			} else if (raceElapsedTime <= 5) {
				// Covers the countdown and the first five seconds after the start: positive
				// elapsed time shows as 0:00, and negative time shows as the time left.
				vis = true;
				if (lvDigits)
					lvDigitImgs = raceElapsedTime > 0 ? lvDigits.ClockText (0.0f) : lvDigits.ClockText(raceElapsedTime);
				else clockText = raceElapsedTime > 0 ? raceElTimeToStr(0.0f) : raceElTimeToStr(raceElapsedTime);
				labelText = "Start";
			} else if (stateLink.getCurrentLeg() > stateLink.numLegs()) {
					vis = true;
					if (lvDigits)
						lvDigitImgs = lvDigits.ClockText(stateLink.getTimeSinceLastMark());
					else clockText = raceElTimeToStr(stateLink.getTimeSinceLastMark());
					labelText = "Finish";
			} else if (raceElapsedTime > 0 && !stateLink.allBoatsSameLeg() && stateLink.getCurrentLeg() > 1) {
				vis = true;
				if (lvDigits)
					lvDigitImgs = lvDigits.ClockText (stateLink.getTimeSinceLastMark());
				else clockText = raceElTimeToStr(stateLink.getTimeSinceLastMark());
				labelText = "Mark\n"+(stateLink.getCurrentLeg()-1);
			} else if (vis) {
				if (checkLV) {
					// With checkLV set, the clock hides on the next frame; otherwise one hide is
					// queued for five seconds later, and hidingLVInvoked stops a new Invoke each
					// frame until hideLVWatches clears it.
					Invoke("hideLVWatches", 0.0f);
					hidingLVInvoked = true;
				} else if (!hidingLVInvoked) {
                    Invoke("hideLVWatches", 5.0f);
                    hidingLVInvoked = true;
                }
			}
		} else {
			hideLVWatches ();
		}
	}
}
