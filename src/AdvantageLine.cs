/*
 * Draws a lead indicator between the two leading boats of the YachtRace on the same GameObject. A
 * thick line runs through the leader and a thinner trailing line through the second boat, both
 * along a cross axis arPerp. A procedural arrow mesh bridges the two lines, its length being their
 * separation, and a registered free label shows that distance. Start builds the cubes and the
 * arrow mesh. Each LateUpdate reads the line state, runs drawAL for ADVLINENORM or drawAL2
 * otherwise, then lets Display and the inhibit checks drive visibility through Fader components.
 * The shared dist field feeds both the arrow length and getLabel.
 */
using System;
using UnityEngine;

public class AdvantageLine : UI_freeLabelBase
{
	public Material mat;
	private Renderer arrowRend;
	private BillBoard labelBillBoard;
	/// <summary>
	/// halfWidth, clearance and arrowLength are the inputs to calculateVerts; arrowLength is
	/// overwritten with dist on every draw, so its inspector value only shapes the mesh built in
	/// Start.
	/// </summary>
	public float halfWidth = 1;
	public float clearance = 2;
	public float arrowLength = 10;
	/// <summary>
	/// Multiplier on arrow width, arrow clearance and line thickness, recomputed each draw from the
	/// camera distance and never below 1.
	/// </summary>
	private float scale = 1;
	private Transform arrowTran;
	private Mesh mesh;
	/// <summary>
	/// Gap between the two leading boats from the latest successful draw; it keeps its previous
	/// value when a draw bails out, and getLabel returns it.
	/// </summary>
	private float dist;
	private float labDist;

	private Fader arrowFader;
	private Fader textFader;

	public Material advLMat;
	private Transform advlTrans;
	private Renderer advlRend;
	private Fader advlFade;
	private Transform trlTrans;
	private Renderer trlRend;
	private Fader trlFade;

	/// <summary>
	/// Display mode, refreshed from the race every LateUpdate; besides the constants below, values
	/// of 10 or more carry a mark index in their last digit for drawAL2.
	/// </summary>
	public int advLineState = ADVLINEOFF;
	public const int ADVLINENORM = 0;
	public const int ADVLINEOFF = 1;
	public const int ADVLINE_UWDW = 2;
	public const int ADVLINE_UW = 3;
	public const int ADVLINE_DW = 4;
	public const int ADVLINE_REACH = 5;

	private YachtRace raceLink;
	private Transform camTrans;

	public bool nauticalMiles;
	public Material arrowMat;
	private float lastTime;
	private float newTime;



	// Use this for initialization
	private void Start ()
	{	
		// Both lookups run once, so the YachtRace must sit on this GameObject and a main camera
		// must exist when Start runs.
		raceLink = transform.GetComponent<YachtRace>();
		camTrans = Camera.main.transform;

		createAdvantageLines();
		createAdvantageArrow();

		if(StartupConfig.Instance) {
			nauticalMiles = StartupConfig.Instance.nauticalMiles;
		}
	}

	private void createAdvantageLines ()
	{
		// Each line is a cube primitive with its own material copy, so later colour writes through
		// sharedMaterial tint only that line; the collider is destroyed so the line has none.
		GameObject line = GameObject.CreatePrimitive(PrimitiveType.Cube);
		line.name = "Advantage Line";
		line.transform.parent = transform;
		advlTrans = line.transform;
		advlRend = line.GetComponent<Renderer>();
		advlRend.material = new Material(advLMat);
		advlFade = line.AddComponent<Fader>();
		line.layer = 11;
		Destroy(line.GetComponent<Collider>());

		line = GameObject.CreatePrimitive(PrimitiveType.Cube);
		line.name = "Trailing Line";
		line.transform.parent = transform;
		trlTrans = line.transform;
		trlRend = line.GetComponent<Renderer>();
		trlRend.material = new Material(advLMat);
		trlFade = line.AddComponent<Fader>();
		line.layer = 11;
		Destroy(line.GetComponent<Collider>());
	}

	private void createAdvantageArrow ()
	{
		GameObject arrow = new GameObject("DistanceArrow");
		arrow.transform.parent = transform;
		arrow.layer = 11;
		arrowTran = arrow.transform;
		// This position lasts only until the first draw moves the arrow to the boats' midpoint.
		arrow.transform.position = new Vector3(2500f, 0.5f, -800f);
		arrow.AddComponent<MeshFilter>();
		arrow.AddComponent<MeshRenderer>();
		arrowFader = arrow.AddComponent<Fader>();
		arrowFader.setMaxFade(0.8f);
		arrowRend = arrow.GetComponent<Renderer>();
		arrowRend.sharedMaterial = new Material(arrowMat);

		mesh = new Mesh();
		arrow.GetComponent<MeshFilter>().sharedMesh = mesh;
		// Vertices and UVs are assigned before the triangle indices, because Unity rejects
		// triangles that reference vertices the mesh does not yet have.
		calculateVerts();
		calculateUVs();
		// Six triangles make three quads along z between the left vertices 0–3 and the right
		// vertices 7–4: a head segment, the body and a tail segment.
		mesh.triangles = new int[] { 0, 1, 7, 1, 6, 7, 1, 2, 5, 1, 5, 6, 2, 3, 5, 3, 4, 5 };

		// recalculate normals
		mesh.RecalculateNormals();

		// create label
		setupLabel();
	}

	/// <summary>
	/// Registers the arrow GameObject with the active race as a free label, using phoneLabelPrefab
	/// on phones and labelPrefab on every other device type.
	/// </summary>
	public override void setupLabel ()
	{
		if(StateController.Instance.deviceType != StateController.enDeviceType.PHONE) {
			StateController.Instance.getActiveYachtRace().registerFreeLabel(arrowTran.gameObject, labelPrefab, this);
		} else {
			StateController.Instance.getActiveYachtRace().registerFreeLabel(arrowTran.gameObject, phoneLabelPrefab, this);
		}
	}

	/// <summary>
	/// Builds two rows of four vertices at x = ±scale·halfWidth, with z at adjClear, clear2,
	/// −clear2 and −adjClear, symmetric about the arrow origin. Example with scale 1, halfWidth 1,
	/// clearance 2 and arrowLength 100: adjClear = 2 − 50 = −48 and clear2 = −46, so the arrow
	/// spans z −48 to 48 with 2-unit end segments.
	/// </summary>
	private void calculateVerts ()
	{
		float halfarrowLength = arrowLength / 2f;
		float adjWidth = this.scale * this.halfWidth;
		float adjClear = this.clearance * this.scale - halfarrowLength;
		// Arrows shorter than 20·scale get a fixed size instead: with scale 1 and arrowLength 10,
		// adjClear = −(6 + 5) = −11 and clear2 = −9, giving a 22-unit arrow whatever the real gap.
		if(this.arrowLength < 20f * this.scale) {
			adjClear = -(6f * this.scale + halfarrowLength);
		}
		float clear2 = adjClear + 2f * adjWidth;
		float clear3 = -clear2;
		float clear4 = -adjClear;
		mesh.vertices = new Vector3[8] {
			new Vector3(-adjWidth, 0.5f, adjClear),//1
			new Vector3(-adjWidth, 0.5f, clear2),//2
			new Vector3(-adjWidth, 0.5f, clear3),//4
			new Vector3(-adjWidth, 0.5f, clear4),//5
			new Vector3(adjWidth, 0.5f, clear4),//6
			new Vector3(adjWidth, 0.5f, clear3),//7
			new Vector3(adjWidth, 0.5f, clear2),//8
			new Vector3(adjWidth, 0.5f, adjClear)//9
		};
	}

	/// <summary>
	/// Long arrows spread u from 0 to 0.75 over the three segments; otherwise vertices 1 and 2
	/// share u 0.75, so the body shows one texture column and the ends map into u 0.5 to 1.
	/// </summary>
	private void calculateUVs ()
	{
		if(this.arrowLength > 20f * this.scale) {
			this.mesh.uv = new Vector2[8] {
				new Vector2(0f, 0f),
				new Vector2(0.25f, 0f),
				new Vector2(0.5f, 0f),
				new Vector2(0.75f, 0f),
				new Vector2(0.75f, 1f),
				new Vector2(0.5f, 1f),
				new Vector2(0.25f, 1f),
				new Vector2(0f, 1f)
			};
		} else {
			this.mesh.uv = new Vector2[8] {
				new Vector2(0.5f, 0f),
				new Vector2(0.75f, 0f),
				new Vector2(0.75f, 0f),
				new Vector2(1f, 0f),
				new Vector2(1f, 1f),
				new Vector2(0.75f, 1f),
				new Vector2(0.75f, 1f),
				new Vector2(0.5f, 1f)
			};
		}
	}

	/// <summary>
	/// The advantage line shows when either advantage toggle is on, while the trailing line, arrow
	/// and label (bDisplay) need bAdvantageDistOn; all of them also need a state other than
	/// ADVLINEOFF and a current leg above 0.
	/// </summary>
	private void Display ()
	{
		this.advlFade.Display((StateController.Instance.bAdvantageOn || StateController.Instance.bAdvantageDistOn) && this.advLineState != ADVLINEOFF && this.raceLink.currentLeg > 0);
		this.trlFade.Display(StateController.Instance.bAdvantageDistOn && this.advLineState != ADVLINEOFF && this.raceLink.currentLeg > 0);
		this.arrowFader.Display(StateController.Instance.bAdvantageDistOn && this.advLineState != ADVLINEOFF && this.raceLink.currentLeg > 0);
		this.bDisplay = (StateController.Instance.bAdvantageDistOn && this.advLineState != ADVLINEOFF && this.raceLink.currentLeg > 0);
	}

	/// <summary>
	/// Handles every state except ADVLINENORM: picks an alignment axis and cross axis arPerp,
	/// orders the two leading boats so ranked[0] is ahead, then places the lines and arrow.
	/// Anything thrown inside the try, such as fewer than two leading boats, is logged and the
	/// frame skipped, leaving the previous geometry.
	/// </summary>
	private void drawAL2 ()
	{
		if(this.advLineState == ADVLINEOFF) {
			return;
		}
		Vector3 pos1 = Vector3.zero;
		Vector3 pos2 = Vector3.zero;
		Vector3 midPoint = Vector3.zero;
		Vector3 arPerp = Vector3.zero;
		Vector3[] farPos;

		Color col;
		Color col2;
		try {
			Vector3 alignmentVec = Vector3.forward;
			Vector3 velVec = this.raceLink.currentLegVec;
			YachtWrapper[] bt = this.raceLink.leadingBoats();
			YachtWrapper[] ranked = bt;
			switch (this.advLineState) {
			case ADVLINE_UWDW:
			case ADVLINE_UW:
			case ADVLINE_DW:
				// set alignment vector as wind direction
				alignmentVec = this.raceLink.getWindDirVector();
				arPerp = this.raceLink.getWindPerpVector();
				break;
			case ADVLINE_REACH:
				alignmentVec = this.raceLink.currentLegVec;
				arPerp = Vector3.Cross(alignmentVec, Vector3.up);
				break;
			default:
				// States of 10 or more aim at a mark: state 13 uses mark 3, with the axis running
				// from the fleet's average centre toward it.
				if(this.advLineState >= 10) {
					Vector3 markPos = this.raceLink.getMarkPos(this.advLineState % 10);
					Vector3 centre = this.raceLink.getAverageCentre();
					alignmentVec = markPos - centre;
					arPerp = Vector3.Cross(alignmentVec, Vector3.up);
				}
				break;
			}
			
			switch (this.advLineState) {
			case ADVLINE_UWDW:
				// In ADVLINE_UWDW the ahead test flips with the leg: when the leg vector opposes
				// the wind vector the smaller projection leads, otherwise the larger one.
				if(Vector3.Dot(velVec, alignmentVec) < 0f) {
					if(Vector3.Dot(bt[0].trans.position, alignmentVec) < Vector3.Dot(bt[1].trans.position, alignmentVec)) {
						ranked = bt;
					} else {
						ranked = new YachtWrapper[2] {
						bt[1],
						bt[0]
					};
					}
				} else if(Vector3.Dot(bt[0].trans.position, alignmentVec) > Vector3.Dot(bt[1].trans.position, alignmentVec)) {
					ranked = bt;
				} else {
					ranked = new YachtWrapper[2] {
						bt[1],
						bt[0]
					};
				}
				break;
			case ADVLINE_UW:
				if(Vector3.Dot(bt[0].trans.position, alignmentVec) > Vector3.Dot(bt[1].trans.position, alignmentVec)) {
					ranked = bt;
				} else {
					ranked = new YachtWrapper[2] {
						bt[1],
						bt[0]
					};
				}
				break;
			case ADVLINE_DW:
				// Downwind the leader is the boat with the smaller projection on the wind vector.
				if(Vector3.Dot(bt[0].trans.position, alignmentVec) < Vector3.Dot(bt[1].trans.position, alignmentVec)) {
					ranked = bt;
				} else {
					ranked = new YachtWrapper[2] {
						bt[1],
						bt[0]
					};
				}
				break;
			case ADVLINE_REACH:
				if(Vector3.Dot(bt[0].trans.position, alignmentVec) > Vector3.Dot(bt[1].trans.position, alignmentVec)) {
					ranked = bt;
				} else {
					ranked = new YachtWrapper[2] {
						bt[1],
						bt[0]
					};
				}
				break;
			default:
				if(this.advLineState >= 10) {
					if(Vector3.Dot(bt[0].trans.position, alignmentVec) > Vector3.Dot(bt[1].trans.position, alignmentVec)) {
						ranked = bt;
					} else {
						// ranked[0] always ends up as the boat further ahead along alignmentVec, and
						// it sets the arrow and advantage-line colour.
						ranked = new YachtWrapper[] {
							bt[1],
							bt[0]
						};
					}
				}
				break;
			}

			// get the positions of the wide boats
			farPos = raceLink.getWidestBoatsPosAlongVector(arPerp);

			// ranked[0]'s colour tints the arrow and the advantage line and ranked[1]'s the
			// trailing line; each write keeps the material's current alpha so only the hue
			// changes.
			col = ranked[0].contr.colour;
			col2 = ranked[1].contr.colour;
			arrowRend.sharedMaterial.color = new Color(col.r, col.g, col.b, arrowRend.sharedMaterial.color.a);

			//get positions of the farthest back boats on axis alignment vec
			Vector3[] positions = new Vector3[2] {
				ranked[0].trans.TransformPoint(-Vector3.forward * ranked[0].contr.toFrontDist),
				ranked[1].trans.TransformPoint(-Vector3.forward * ranked[1].contr.toFrontDist)
			};

			// Midpoint of the two measurement points, used as the arrow position and to align pos1
			// and pos2.
			midPoint = (positions[1] + positions[0]) / 2f;

			// heads the advantage line
			pos1 = positions[0] + Vector3.Project(midPoint - positions[0], arPerp);
			// Each point is shifted along arPerp to the midpoint's cross coordinate, so pos1 and
			// pos2 differ only across arPerp. Example with arPerp along x and points (0,0,0) and
			// (10,0,20): midpoint (5,0,10), pos1 (5,0,0), pos2 (5,0,20), dist 20.
			pos2 = positions[1] + Vector3.Project(midPoint - positions[1], arPerp);
			dist = Vector3.Distance(pos1, pos2);

		} catch (Exception ex) {
			Debug.Log(ex);
			return;
		}

		// set the position of the advantage arrow
		arrowTran.position = midPoint;
		// get the scaling factor
		arrowLength = this.dist;
		// Scale grows with camera distance so the arrow stays visible: 1000 units away gives 4,
		// and anything within 250 stays at 1.
		this.scale = Mathf.Max(1f, Vector3.Distance(this.arrowTran.position, this.camTrans.position) * 0.004f);
		// update the verts and UV's
		this.calculateVerts();
		this.calculateUVs();
		// rotate the arrow
		this.arrowTran.eulerAngles = new Vector3(this.arrowTran.eulerAngles.x, Quaternion.FromToRotation(Vector3.forward, arPerp).eulerAngles.y + 90f, this.arrowTran.eulerAngles.z);

		// work out left and right lines
		float lineWidth = Mathf.Max(Vector3.Distance(farPos[0], farPos[1]) + 40f, 200f);
		// Lines span the widest boats' spread across arPerp plus 40, never less than 200 (300
		// apart gives 340, 50 apart gives 200). They are centred on the widest boats' midpoint
		// along arPerp and lifted 0.25 in y.
		this.advlTrans.position = pos1 + Vector3.Project((farPos[0] + farPos[1]) / 2f - pos1, arPerp) + new Vector3(0f, 0.25f, 0f);
		this.advlTrans.localScale = new Vector3(this.scale, 0.5f, lineWidth);
		this.advlTrans.rotation = Quaternion.FromToRotation(Vector3.forward, arPerp);
		this.advlRend.sharedMaterial.color = new Color(col.r, col.g, col.b, this.advlRend.sharedMaterial.color.a);

		this.trlTrans.position = pos2 + Vector3.Project((farPos[0] + farPos[1]) / 2f - pos2, arPerp) + new Vector3(0f, 0.25f, 0f);
		// The trailing line is half as thick as the advantage line and shares its rotation.
		this.trlTrans.localScale = new Vector3(0.5f * this.scale, 0.5f, lineWidth);
		this.trlTrans.rotation = this.advlTrans.rotation;
		this.trlRend.sharedMaterial.color = new Color(col2.r, col2.g, col2.b, this.trlRend.sharedMaterial.color.a);
	}

	/// <summary>
	/// ADVLINENORM mode takes the boats in leadingBoats order without re-ranking and puts the lines
	/// at each boat's getForwardPosition. dist is the difference of the two distances to the mark,
	/// not a projected gap. Exceptions are swallowed and the frame skipped.
	/// </summary>
	private void drawAL ()
	{
		if(this.advLineState == ADVLINEOFF) {
			return;
		}
		Vector3[] farPos;
		YachtWrapper[] bt;
		Color col;
		Color col2;
		Vector3 leadPos;
		Vector3 trailPos;
		Vector3 midPoint;
		Vector3 arPerp;
		try {

			// use the vector normal to the track to line up the boats
			arPerp = this.raceLink.getWindPerpVector();
			Vector3 alignment = Vector3.Cross(this.raceLink.currentLegVec, Vector3.up);
			// The wind-perpendicular axis is kept only within about 45° of the track normal (|dot|
			// ≥ 0.707 for unit vectors); otherwise, or under the alternativeMode check from leg 3
			// on, the track normal is used.
			if(Mathf.Abs(Vector3.Dot(arPerp, alignment)) < 0.707f || (this.raceLink.alternativeMode.Equals("torronix_inshore_start") && this.raceLink.currentLeg > 2)) {
				arPerp = alignment;
			}

			// get the two leading boats
			bt = this.raceLink.leadingBoats();

			// get the two widest boats' positions
			farPos = this.raceLink.getWidestBoatsPosAlongVector(arPerp);

			// get the boat colours
			col = bt[0].contr.colour;
			col2 = bt[1].contr.colour;
			arrowRend.sharedMaterial.color = new Color(col.r, col.g, col.b, arrowRend.sharedMaterial.color.a);

			// get the positions of the leading boats measurement points
			leadPos = bt[0].contr.getForwardPosition();
			trailPos = bt[1].contr.getForwardPosition();
			midPoint = (leadPos + trailPos) / 2f;

			// dist updates only while both boats share a leg and otherwise keeps its last value;
			// 420 and 380 to the mark give 40.
			if(bt[1].contr.getCurrentLeg() == bt[0].contr.getCurrentLeg()) {
				dist = Mathf.Abs(bt[1].contr.currentLegDistToMark - bt[0].contr.currentLegDistToMark);
			}
		} catch (Exception) {
			return;
		}

		// set the position of the advantage arrow
		arrowTran.position = midPoint;
		// get the scaling factor
		arrowLength = dist;
		this.scale = Mathf.Max(1f, Vector3.Distance(this.arrowTran.position, this.camTrans.position) * 0.004f);
		// update the verts and UV's
		this.calculateVerts();
		this.calculateUVs();
		// rotate the arrow
		this.arrowTran.eulerAngles = new Vector3(this.arrowTran.eulerAngles.x, Quaternion.FromToRotation(Vector3.forward, arPerp).eulerAngles.y + 90f, this.arrowTran.eulerAngles.z);

		// work out left and right lines
		float lineWidth = Mathf.Max(Vector3.Distance(farPos[0], farPos[1]) + 40f, 200f);
		this.advlTrans.position = leadPos + Vector3.Project((farPos[0] + farPos[1]) / 2f - leadPos, arPerp) + new Vector3(0f, 0.25f, 0f);
		this.advlTrans.localScale = new Vector3(this.scale, 0.5f, lineWidth);
		this.advlTrans.rotation = Quaternion.FromToRotation(Vector3.forward, arPerp);
		this.advlRend.sharedMaterial.color = new Color(col.r, col.g, col.b, this.advlRend.sharedMaterial.color.a);

		this.trlTrans.position = trailPos + Vector3.Project((farPos[0] + farPos[1]) / 2f - trailPos, arPerp) + new Vector3(0f, 0.25f, 0f);
		this.trlTrans.localScale = new Vector3(0.5f * this.scale, 0.5f, lineWidth);
		this.trlTrans.rotation = this.advlTrans.rotation;
		this.trlRend.sharedMaterial.color = new Color(col2.r, col2.g, col2.b, this.trlRend.sharedMaterial.color.a);
	}

	/// <summary>
	/// Returns dist from the latest draw; the units argument is not applied here.
	/// </summary>
	public override float getLabel (SpeedUnit units)
	{
		return this.dist;
	}
	private void LateUpdate() {
		this.advLineState = this.raceLink.getAdvLineState();
		// speedTrials forces the display off whatever state the race reports.
		if(this.raceLink.speedTrials) {
			this.advLineState = ADVLINEOFF;
		}
		// ADVLINEOFF also goes to drawAL2, which returns at once.
		if(this.advLineState != ADVLINENORM) {
			this.drawAL2();
		} else {
			this.drawAL();
		}
		this.Display();
		// Everything is inhibited before the race clock reaches zero, when getCurrentLegDist is
		// under 50 after leg 1, when getCurrentLegLastDist is under 50, when the leaders are on
		// different legs, past the final leg, or when the status is anything but 1.
		if(this.raceLink.RaceTimeLink.getRaceElapsedTime() < 0f || ((this.raceLink.getCurrentLegDist() < 50f && this.raceLink.getCurrentLeg() > 1) || (this.raceLink.getCurrentLegLastDist() < 50f || !this.raceLink.leadingBoatsSameLeg() || this.raceLink.getCurrentLeg() > this.raceLink.numLegs() || this.raceLink.getStatus() != 1))) {
			this.advlFade.inhibitOn(true);
			this.trlFade.inhibitOn(true);
			this.arrowFader.inhibitOn(true);
			this.bInhibit = true;
			return;
		}
		// In MouseOrbitZoom modes 1 and 2 only the advantage line may show; the trailing line,
		// arrow and label stay inhibited.
		if(MouseOrbitZoom.mode == 1 || MouseOrbitZoom.mode == 2) {
			this.advlFade.inhibitOn(false);
			this.trlFade.inhibitOn(true);
			this.arrowFader.inhibitOn(true);
			this.bInhibit = true;
			return;
		}
		this.advlFade.inhibitOn(false);
		this.trlFade.inhibitOn(false);
		this.arrowFader.inhibitOn(false);
		this.bInhibit = false;
	}
}
