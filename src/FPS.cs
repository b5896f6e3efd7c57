using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
	/// <summary>
	/// Starts at 15 until the first interval completes.
	/// </summary>
	private float fps = 15;
	public float updateInterval = 1.0f;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private double lastSample;
	private int gotIntervals = 0;
	private UILabel ourLabel;
    private Text textLabel;

	// Use this for initialization
	void Start () 
	{
		ourLabel = this.gameObject.GetComponent<UILabel>();
        textLabel = this.gameObject.GetComponent<Text>();

        timeleft = updateInterval;
		lastSample = Time.realtimeSinceStartup;
	}

	float GetFPS()
	{
		return fps;
	}

	bool HasFPS()
	{
		// Needs more than two completed intervals before the figure is trusted.
		return (gotIntervals > 2);
	}

	// Update is called once per frame
	void Update () 
	{
		if (ourLabel)
		{
			// The apostrophe key toggles the NGUI label; counting pauses while it is hidden.
			if (Input.GetKeyDown("'"))
			{
				ourLabel.enabled = !ourLabel.enabled;
			}
			
			if (ourLabel.enabled)
			{
				++frames;
				float newSample = Time.realtimeSinceStartup;
				float deltaTime = newSample - (float)lastSample;
				lastSample = newSample;
				timeleft -= deltaTime;
				// Averages per-frame rates rather than frames over time; a single slow frame
				// weighs the same as a fast one.
				accum += 1.0f/ deltaTime;

				// Interval ended - update GUI text and start new interval
				if( timeleft <= 0.0 )
				{
					// display two fractional digits (f2 format)
					fps = accum/frames;
					ourLabel.text = "FPS: " + fps.ToString("f2");
					timeleft = updateInterval;
					accum = 0.0f;
					frames = 0;
					gotIntervals++;
				}
			}
		}

        // Counts on the same fields as the NGUI branch, so with both labels present each frame is
        // counted twice.
        if (textLabel)
        {
            ++frames;
            float newSample = Time.realtimeSinceStartup;
            float deltaTime = newSample - (float)lastSample;
            lastSample = newSample;
            timeleft -= deltaTime;
            accum += 1.0f / deltaTime;

            // Interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                fps = accum / frames;
                textLabel.text = "FPS: " + fps.ToString("f2");

                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
                gotIntervals++;
            }
        }
    }
}
