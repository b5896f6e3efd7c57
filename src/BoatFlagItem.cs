/*
 * Draws one boat's label with Unity's immediate-mode GUI, so DrawFlag must run during OnGUI. The
 * label is a flag, a white line down to about the boat's screen point, and below the flag the
 * placing, an arrow, speed or penalty and the team name, all at alpha loopFade and sized by
 * iPadScale. SetupItem fixes the layout; the caller sets thisController, flag, placing, screenPnt
 * and loopFade before each DrawFlag.
 */
using UnityEngine;

public class BoatFlagItem
{
	public SpeedUnit unit;

	public YachtController thisController;

	public int placing;

	public bool bNormalRace = true;

	public int stOffx;

	public float loopFade;

	public Vector3 screenPnt;

	public Vector3 screenBottom;

	public Texture2D flag;

	public bool bSpeedTrials;

	private Vector2 flagSize;

	private Vector2 flagOffset;

	private float iPadScale;

	private int labelWidth;

	private int labelHeight;

	private Texture2D whitePixel;

	private Texture2D whiteArrow;

	/// <summary>
	/// Short text for unit; any other value yields an empty string.
	/// </summary>
	protected string Unit {
		get {
			switch (unit) {
			case SpeedUnit.KNOTS:
				return "KTS";
			case SpeedUnit.KPH:
				return "KPH";
			case SpeedUnit.MPS:
				return "M/S";
			case SpeedUnit.MPH:
				return "MPH";
			default:
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Copies the layout values that DrawFlag's rects depend on, so it must run before the first
	/// draw.
	/// </summary>
	public void SetupItem(Vector2 nflagSize, Vector2 nflagOffset, float niPadScale, int nlabelWidth, int nlabelHeight, int nstOffx, bool nbNormalRace, bool nbSpeedTrials, Texture2D nwhitePixel, Texture2D nwhiteArrow)
	{
		this.flagSize = nflagSize;
		this.flagOffset = nflagOffset;
		this.iPadScale = niPadScale;
		this.labelWidth = nlabelWidth;
		this.labelHeight = nlabelHeight;
		this.stOffx = nstOffx;
		this.bNormalRace = nbNormalRace;
		this.bSpeedTrials = nbSpeedTrials;
		this.whiteArrow = nwhiteArrow;
		this.whitePixel = nwhitePixel;
	}

	public void DrawFlag()
	{
		if(!flag) {
			return;
		}
		if((thisController == null)) {
			return;
		}

		// dont draw if behing camera (only display when forward of camera plane)
		if(screenPnt.z < 0f) {
			return;
		}

		// dont draw if fade has almost reach zero
		if(loopFade < 0.001f) {
			return;
		}

		// set the colour to the label fade
		var col = Color.white;
		col.a = this.loopFade;
		GUI.color = col;

		// GUI y runs down from the top while screen y runs up, so y is flipped and raised three
		// flag heights: Screen.height 768, screenPnt.y 300, flag height 20 and iPadScale 1 give
		// 408.
		float newPos = Screen.height - screenPnt.y - 3f * this.flagSize[1] * this.iPadScale;

		GUI.DrawTexture(new Rect(screenPnt.x + this.flagOffset[0], newPos + this.flagOffset[1], this.flagSize[0] * this.iPadScale, this.flagSize[1] * this.iPadScale), this.flag);
		// draw the white line
		GUI.DrawTexture(new Rect(screenPnt.x, newPos + 5f * this.iPadScale, this.iPadScale * 1f, 3f * this.flagSize[1] * this.iPadScale), this.whitePixel);
		// Placing, arrow and stats appear only in a normal race, and speed trials also drop the
		// placing.
		if(this.bNormalRace) {
			if(!bSpeedTrials) {
				if(this.placing == 1) {
					col = Color.red;
					col.a = this.loopFade;
					GUI.color = col;
				}
				// Each label is drawn twice in the same rect, first with the BG style and then the
				// plain one, layering the two styles.
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 8f) * this.iPadScale, this.labelWidth, this.labelHeight), this.placing + "/ ", "TeamLabelNumBG");
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 8f) * this.iPadScale, this.labelWidth, this.labelHeight), this.placing + "/ ", "TeamLabelNum");
			}
			GUI.DrawTexture(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 22f) * this.iPadScale, this.whiteArrow.width * this.iPadScale, this.whiteArrow.height * this.iPadScale), this.whiteArrow);
			col = Color.white;
			col.a = this.loopFade;
			GUI.color = col;
			// DrawFlag moves screenPnt.x itself, by 8 here and by 8 or 16 below for a one- or
			// two-digit placing, so a repeat call without a new screenPnt starts further right.
			this.screenPnt.x = this.screenPnt.x + 8f;
			int penCount = this.thisController.PenaltyCount;
			// With penalties pending, a red Penalty caption and the penalty distance in metres
			// replace the boat speed.
			if(penCount > 0) {
				col = Color.red;
				col.a = this.loopFade;
				GUI.color = col;
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 24f) * this.iPadScale, 200f, 30f), "Penalty", "TeamLabelStats");
				Penalty tempPen = new Penalty();
				tempPen = this.thisController.PenaltyDistance;
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 34f) * this.iPadScale, this.labelWidth, this.labelHeight), tempPen.distance.ToString("f0"), "TeamLabelStatValue");
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 34f) * this.iPadScale, this.labelWidth, this.labelHeight), "M", "TeamLabelStatWhite");
				col = Color.white;
				col.a = this.loopFade;
				GUI.color = col;
			} else {
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 24f) * this.iPadScale, this.labelWidth, this.labelHeight), "Boat Speed", "TeamLabelStats");
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 34f) * this.iPadScale, this.labelWidth, this.labelHeight), this.thisController.GetBoatSpeed(unit).ToString("f1"), "TeamLabelStatValue");
				GUI.Label(new Rect(screenPnt.x, newPos + (this.flagSize[1] + 34f) * this.iPadScale, this.labelWidth, this.labelHeight), this.Unit, "TeamLabelStatWhite");
			}
			this.screenPnt.x = this.screenPnt.x + ((placing < 10) ? 8 : 16);
		}
		// In speed trials the name shifts right by stOffx·iPadScale.
		GUI.Label(new Rect(screenPnt.x + (this.bSpeedTrials ? this.stOffx : 0) * this.iPadScale, newPos + (this.flagSize[1] + 8f) * this.iPadScale, this.labelWidth, this.labelHeight), this.thisController.teamName, "TeamLabelNameBG");
		GUI.Label(new Rect(screenPnt.x + (this.bSpeedTrials ? this.stOffx : 0) * this.iPadScale, newPos + (this.flagSize[1] + 8f) * this.iPadScale, this.labelWidth, this.labelHeight), this.thisController.teamName, "TeamLabelName");
		GUI.color = Color.white;
	}
}
