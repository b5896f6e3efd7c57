/*
 * Checks the camera, the labels, the overlays and the boat looks on the demo events. Most tests
 * load Demo Venue through Demo(). They then drive the scene with click, key, mouse, scroll and
 * send commands through EngineHost, and let a fixed number of frames pass so that camera moves and
 * fades settle before they read Camera.main, CameraManager's focus or the renderer and label
 * states. Near compares vectors within a tolerance, and View compares the camera's forward
 * direction with one built from a pitch and a yaw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewTests
{
	static YachtRace Demo()
	{
		TestScene.Start();
		return TestScene.Load("Demo Venue");
	}

	static Vector3 Focus()
	{
		Vector3 f;
		// getCameraFocus returns the focus point through an out parameter; this helper only wraps
		// that call.
		CameraManager.Instance.getCameraFocus(out f);
		return f;
	}

	static void Near(Vector3 want, Vector3 got, float tolerance)
	{
		// Compares the distance between the two points with the tolerance; the failure message
		// shows both vectors.
		Assert.True((want - got).magnitude < tolerance, "want " + want + ", got " + got);
	}

	static void View(string command, float pitch, float yaw)
	{
		EngineHost.Command(command);
		EngineHost.Frames(90);
		// After 90 frames for the move, the forward vector is rotated by pitch about x and yaw
		// about y: pitch 85, yaw 0 gives (0, -0.996, 0.087), which looks almost straight down
		// toward +z.
		Near(Quaternion.Euler(pitch, yaw, 0) * Vector3.forward, Camera.main.transform.forward, 0.01f);
	}

	static YachtController Boat(YachtRace race, string team)
	{
		return race.Yachts.First(y => y.contr.teamName == team).contr;
	}

	[Fact]
	public void CameraButtonsAndKeysPutTheCameraOnTheCourseOrTheFleetAsTheModeSays()
	{
		YachtRace race = Demo();
		// sin 85° is about 0.996, so the Camera1 height range is about 14943 ± 5, and Camera2 is
		// 1.5 × 412.31 ≈ 618.5 away, about 616.1 ± 2 high.
		float sin85 = Mathf.Sin(85 * Mathf.Deg2Rad);

		View("click Camera1", 85, 0);
		Near(Vector3.zero, Focus(), 1);
		Assert.InRange(Camera.main.transform.position.y, 15000 * sin85 - 5, 15000 * sin85 + 5);
		View("click Camera2", 85, 0);
		Near(new Vector3(-50, 0, 200), Focus(), 1);
		Assert.InRange(Camera.main.transform.position.y, 1.5f * 412.31f * sin85 - 2, 1.5f * 412.31f * sin85 + 2);
		View("click Camera3", 85, 0);
		// In Camera3 the focus is the midpoint of the first two boats.
		Vector3 fleet = (race.Yachts[0].contr.transform.position + race.Yachts[1].contr.transform.position) / 2;
		Near(fleet, Focus(), 1);
		View("key 4", 15, 90);
		View("key 5", 15, 0);
		View("key 6", 15, 180);
		// Key 6 looks along yaw 180, toward −z, so the camera has to sit more than 50 units past
		// the fleet on +z.
		Assert.True(Camera.main.transform.position.z > fleet.z + 50);

		// Random mode within 10 s of the start holds the wind view (4), side-on to the wind
		TestScene.Until(() => race.RaceTimeLink.getRaceElapsedTime() > -8f);
		// A random pick of 11 follows a boat and leaves the random mode: pick again
		for (int i = 0; i < 5 && (i == 0 || CameraManager.Instance.setMode != 0); i++)
			EngineHost.Command("click Camera0");
		// Each Camera0 click makes a random pick. The loop clicks at least once and clicks again,
		// at most five times, while setMode is not 0. The view is then checked after one frame
		// plus 90 more.
		View("frames 1", 15, 90);
		Assert.Equal(new[] { 0, 4 }, new[] { CameraManager.Instance.setMode, CameraManager.Instance.lastRandom });
	}

	[Fact]
	public void AFollowedBoatStaysInFocusAsItSails()
	{
		YachtRace race = Demo();
		YachtController pum = Boat(race, "PUM"), cpr = Boat(race, "CPR");
		EngineHost.Command("click Play");
		// Key Z follows PUM; within 90 frames the focus is within 2 units of its hull.
		EngineHost.Command("key Z");
		EngineHost.Frames(90);
		Near(pum.transform.position, Focus(), 2);
		Vector3 start = pum.transform.position, onScreen = Camera.main.WorldToScreenPoint(start);

		EngineHost.Frames(300);
		Assert.True((pum.transform.position - start).magnitude > 10);
		Near(pum.transform.position, Focus(), 2);
		// After PUM has sailed more than 10 units, it must still sit within 2 pixels of its first
		// screen point, so the camera moves with it.
		Near(onScreen, Camera.main.WorldToScreenPoint(pum.transform.position), 2);
		EngineHost.Command("key D");
		EngineHost.Frames(30);
		Near(pum.transform.position, Focus(), 2);

		Vector3 p = Camera.main.WorldToScreenPoint(cpr.transform.position);
		// Clicking twice at CPR's screen point moves the follow from PUM to CPR.
		foreach (string c in new[] { "down", "up", "down", "up" })
			EngineHost.Command("mouse 0 " + c + " " + p.x + " " + p.y);
		EngineHost.Frames(90);
		Near(cpr.transform.position, Focus(), 2);
	}

	[Fact]
	public void RightDragPansScrollAndZoomButtonsChangeTheDistanceLeftDragOrbitsOnlyByTouch()
	{
		Demo();
		EngineHost.Command("click Camera3");
		EngineHost.Frames(90);
		Transform cam = Camera.main.transform;
		Quaternion angle = cam.rotation;
		float distance = (cam.position - Focus()).magnitude;

		// A left-button drag by mouse must leave the rotation as it was; only touch orbits.
		foreach (string c in new[] { "mouse 0 down 640 360", "mouse move 740 300", "mouse move 840 300", "mouse 0 up 840 300" })
			EngineHost.Command(c);
		Assert.Equal(angle, cam.rotation);
		EngineHost.Command("scroll 0.5");
		EngineHost.Frames(5);
		// Scrolling 0.5 halves the distance; ZoomOut then multiplies it by 1.05, so 0.5 × 1.05
		// gives 0.525.
		Assert.Equal(0.5f, (cam.position - Focus()).magnitude / distance, 2);
		EngineHost.Command("click ZoomOut");
		EngineHost.Frames(5);
		Assert.Equal(0.525f, (cam.position - Focus()).magnitude / distance, 2);

		Vector3 focus = Focus();
		// A right drag of 100 pixels to the right pans, moving the focus more than 5 units toward
		// −x.
		EngineHost.Command("mouse 1 down 640 360");
		EngineHost.Command("mouse move 740 360");
		Assert.True(Focus().x < focus.x - 5, "focus " + focus + " -> " + Focus());
		EngineHost.Command("mouse 1 up 740 360");
	}

	[Fact]
	public void BoatLabelsShowTheTeamsAtTheirBoatsAndMarkLabelsNameTheMarks()
	{
		YachtRace race = Demo();
		Transform labels = GameObject.Find("Labels").transform;
		foreach (string team in new[] { "PUM", "CPR" })
		{
			Transform label = labels.Find("Team " + team);
			Assert.Equal("Team " + team, label.Find("Name").GetComponent<UnityEngine.UI.Text>().text);
			Vector3 mast = Camera.main.WorldToScreenPoint(Boat(race, team).mastTip.position);
			// Each team label sits on its mast tip's screen point; z is dropped because the label
			// is a screen-space position.
			Near(new Vector3(mast.x, mast.y, 0), label.position, 1);
		}
		List<Transform> marks = labels.Cast<Transform>().Where(t => t.name == "label_Mark" && t.gameObject.activeSelf).ToList();
		// Each text is the Name, a space and the Number, so "START " means the start label has an
		// empty number.
		Assert.Equal(new[] { "START ", "MARK 1", "FINISH " }, marks.Select(t => t.Find("Name").GetComponent<UnityEngine.UI.Text>().text + " " + t.Find("Number").GetComponent<UnityEngine.UI.Text>().text));
		Vector3 startGate = Camera.main.WorldToScreenPoint(Vector3.zero);
		Near(new Vector3(startGate.x, startGate.y, 0), marks[0].position, 1);
		Assert.Equal(new[] { "PUM", "CPR" }, TestScene.BoatLabels());

		// CPR's penalty (from 30 s) puts the penalty marker on its labels
		Assert.Null(GameObject.Find("NGUIPhysicalLabels/CPR/Penalty"));
		EngineHost.Command("click Stop");
		// Stopping and jumping to 60 s passes CPR's penalty start at 30 s; three frames let the
		// labels update.
		StateController.Instance.toTime(60f);
		EngineHost.Frames(3);
		Assert.Equal(new[] { "CPR" }, GameObject.Find("NGUIPhysicalLabels").GetComponentsInChildren<boatBillBoard>().Where(b => b.penaltyTab.activeSelf).Select(b => b.gameObject.name));
		Assert.Equal(new[] { "Team CPR" }, labels.GetComponentsInChildren<UI_LabelBoat>().Where(b => b.penaltyDot.activeSelf).Select(b => b.gameObject.name));
		// Labels off: the penalty marker fades with the name
		EngineHost.Command("click LabelsToggle");
		EngineHost.Frames(15);
		// Fifteen frames after labels are switched off, CPR's name and penalty both have alpha 0.
		Assert.Equal(new[] { 0f, 0f }, new[] { "Name", "Penalty" }.Select(n => GameObject.Find("NGUIPhysicalLabels/CPR/" + n).GetComponent<UILabel>().color.a));
	}

	[Fact]
	public void OverlayTogglesSwitchWindArrowsAdvantageLinesAndLabels()
	{
		YachtRace race = Demo();
		EngineHost.Command("click Play");
		EngineHost.Frames(30);
		// The start line: startLineRacingColor (green) before the start, startLineColor (white) once racing
		Material start = race.GetComponentsInChildren<BuoyController>().First(b => b.ID == 0).transform.Find("StartFinishLine").GetComponent<Renderer>().sharedMaterial;
		// Thirty frames into play, before the start, the line is green; after 1170 more frames,
		// once racing has begun, it is white.
		Assert.Equal(Color.green, start.color);
		EngineHost.Frames(1170);
		Assert.Equal(Color.white, start.color);
		Transform wind = GameObject.Find("Engine/Wind").transform;
		Renderer adv = race.transform.Find("Advantage Line").GetComponent<Renderer>(), trail = race.transform.Find("Trailing Line").GetComponent<Renderer>();
		CanvasGroup label = GameObject.Find("Labels/Team PUM").GetComponent<CanvasGroup>();
		YachtController[] boats = race.Yachts.Select(y => y.contr).ToArray();
		Renderer[] tracks = boats.Select(b => b.boatTrail.GetComponent<Renderer>()).ToArray(), speeds = boats.Select(b => b.transform.Find("SpeedArrow").GetComponent<Renderer>()).ToArray();
		Renderer[] winds = race.GetComponentsInChildren<WindStretchArrow>().Select(w => w.transform.Find("SpeedArrow").GetComponent<Renderer>()).ToArray();
		Renderer dist = race.GetComponent<StretchArrow>().GOTran.GetComponent<Renderer>();
		Assert.Equal(0, wind.childCount);
		Assert.True(adv.enabled && trail.enabled && label.alpha > 0.9f);
		// Defaults: trails on; speed arrows, the distance arrow and the course wind arrows off; no
		// arrows under Engine/Wind yet.
		Assert.True(tracks.All(r => r.enabled) && !speeds.Any(r => r.enabled) && !dist.enabled && !winds.Any(r => r.enabled));
		// The penalty overlay: CPR's arrow and its distance, none for PUM
		Assert.Equal(new[] { false, true }, boats.Select(b => b.transform.Find("Penalty/DistanceArrow").GetComponent<Renderer>().enabled));
		Assert.Equal("25m", Boat(race, "CPR").transform.Find("Penalty/PenaltyText(Clone)").GetComponent<TextMesh>().text);

		EngineHost.Command("click WindToggle");
		EngineHost.Command("click AdvantageLineToggle");
		EngineHost.Command("click LabelsToggle");
		foreach (string toggle in new[] { "Trail", "SpeedArrow", "DistanceArrow" })
			EngineHost.Command("click " + toggle + "Toggle");
		EngineHost.Frames(90);
		Assert.True(wind.childCount > 0);
		// Each wind arrow's own mesh and material copy go with it when the arrows are switched off
		Object[] made = wind.GetComponentsInChildren<WindArrow>().SelectMany(a => new Object[] { a.GetComponent<MeshFilter>().sharedMesh, a.GetComponent<Renderer>().sharedMaterial }).Where(o => o != null).ToArray();
		Assert.Contains(made, o => o is Mesh);
		// An arrow per wind point, blue to red with its speed: 11.5 and 29 knots
		Assert.Equal(new[] { "RGBA(0.500, 0.000, 0.500, 1.000)", "RGBA(1.000, 0.000, 0.000, 1.000)" }, winds.Where(r => r.enabled).Select(r => r.sharedMaterial.color.ToString()));
		Assert.True(adv.enabled && trail.enabled);
		Assert.True(label.alpha < 0.1f);
		Assert.True(!tracks.Any(r => r.enabled) && speeds.All(r => r.enabled) && dist.enabled);
		// The distance arrow sits at the midpoint of the two boats.
		Near((boats[0].transform.position + boats[1].transform.position) / 2, dist.transform.position, 1);

		EngineHost.Command("click WindToggle");
		// AdvantageLineDistanceToggle turns off both the advantage line and the trailing line, and
		// the second round of toggle clicks undoes the first round.
		EngineHost.Command("click AdvantageLineDistanceToggle");
		foreach (string toggle in new[] { "Trail", "SpeedArrow", "DistanceArrow" })
			EngineHost.Command("click " + toggle + "Toggle");
		EngineHost.Frames(150);
		Assert.Equal(0, wind.childCount);
		Assert.True(made.All(o => o == null));
		Assert.False(adv.enabled || trail.enabled || winds.Any(r => r.enabled));
		Assert.True(tracks.All(r => r.enabled) && !speeds.Any(r => r.enabled) && !dist.enabled);
		EngineHost.Command("click AdvantageLineToggle");
		EngineHost.Frames(30);
		// AdvantageLineToggle then brings back only the advantage line, not the trailing line.
		Assert.True(adv.enabled && !trail.enabled);
	}

	[Fact]
	public void PatchTextIsRenderedIntoEachBoatsLiveryAndSailsSetToTheirTack()
	{
		TestScene.Start();
		EngineHost.Command("click Demo Venue");
		Transform patches = GameObject.Find("PatchImport").transform;
		HashSet<string> seen = new HashSet<string>();
		// During the load, each frame collects the text meshes and texture names seen under
		// PatchImport, until both hulls show a RenderTexture.
		TestScene.Until(() =>
		{
			foreach (TextMesh t in patches.GetComponentsInChildren<TextMesh>())
				seen.Add(t.text);
			foreach (Renderer p in patches.GetComponentsInChildren<Renderer>().Where(p => p.sharedMaterial.mainTexture != null))
				seen.Add(p.sharedMaterial.mainTexture.name);
			YachtRace r = StateController.Instance.getActiveYachtRace();
			return r != null && r.Yachts.Count == 2 && r.Yachts.All(y => y.contr.transform.Find("Hull").GetComponent<Renderer>().sharedMaterial.mainTexture is RenderTexture);
		});
		Assert.Equal(new[] { "carbon", "CPR", "PUM" }, seen.OrderBy(s => s));
		YachtRace race = StateController.Instance.getActiveYachtRace();
		EngineHost.Command("click Play");
		EngineHost.Frames(1200);
		Material[] liveries = race.Yachts.Select(y => y.contr.transform.Find("Hull").GetComponent<Renderer>().sharedMaterial).ToArray();
		Assert.NotSame(liveries[0].mainTexture, liveries[1].mainTexture);
		float[] clews = new float[2];
		for (int i = 0; i < 2; i++)
		{
			YachtController boat = Boat(race, i == 0 ? "PUM" : "CPR");
			Transform sail = boat.transform.Find("Hull/Mainsail");
			Assert.Same(sail.parent.GetComponent<Renderer>().sharedMaterial, sail.GetComponent<Renderer>().sharedMaterial);
			// Vertex 2 of the mainsail mesh is the clew, and its x shows which side the sail is
			// set to.
			clews[i] = sail.GetComponent<MeshFilter>().mesh.vertices[2].x;
			// The trail's rings (20 vertices each, slots cycling over 149) run back along the track: the newest at the boat, five back 10 s astern
			TrailMesh t = boat.boatTrail;
			// Ring slot for n rings back is (trailPoint0Idx + 149 − n) mod 149, and each slot
			// starts at vertex slot × 20. For example, index 3 and n = 5 give slot 147, vertices
			// 2940 to 2959, which are averaged and measured from the boat.
			System.Func<int, float> astern = back => (t.verts.Skip((t.trailPoint0Idx + 149 - back) % 149 * 20).Take(20).Aggregate((a, b) => a + b) / 20 - boat.transform.position).magnitude;
			Assert.True(astern(0) < 12 && astern(5) > 30, astern(0) + " " + astern(5));
		}
		Assert.True(clews[0] < -0.5f && clews[1] > 0.5f, clews[0] + " " + clews[1]);
		// Foils: the board on the low side is down (PUM heels one way, CPR the other)
		Assert.Equal(new[] { "-2 0", "0 -2" }, race.Yachts.Select(y => Mathf.RoundToInt(y.contr.transform.Find("Hull/LeftFoil").localPosition.y) + " " + Mathf.RoundToInt(y.contr.transform.Find("Hull/RightFoil").localPosition.y)));

		// Demo2's LeadBoat.txt names GMA's team (5) for race 2011: its invitational layer keeps the texture while the hull takes its patch
		TestScene.Start();
		// The second start gives a fresh folder and scene, and the Demo2 event then loads.
		race = TestScene.Load("Demo2 Venue");
		TestScene.Until(() => race.Yachts.All(y => y.contr.transform.Find("Hull").GetComponent<Renderer>().sharedMaterial.mainTexture is RenderTexture));
		EngineHost.Frames(5);
		// The first boat's Invitational layer keeps its texture; the second boat's has none.
		Assert.Equal(new[] { "invitational", null }, race.Yachts.Select(y => y.contr.transform.Find("Hull/Invitational").GetComponent<Renderer>().sharedMaterial.mainTexture?.name));
	}

	[Fact]
	public void OnAndroidTheNextEventsBoatsStillMorphTheirSails()
	{
		Demo();
		// The platform is switched for the rest of the test and restored in finally, so later
		// tests run as WindowsPlayer.
		Application.platform = RuntimePlatform.Android;
		try
		{
			EngineHost.Command("send NGUITopBar menuReturn");
			YachtRace race = TestScene.Load("Demo2 Venue");
			EngineHost.Command("click Play");
			EngineHost.Frames(1200);
			// The first race's boats are gone; the shared source meshes stay for these boats, whose clews swing out to a side
			Assert.All(race.Yachts, y => Assert.InRange(Mathf.Abs(y.contr.transform.Find("Hull/Mainsail").GetComponent<MeshFilter>().mesh.vertices[2].x), 0.5f, 2f));
		}
		finally { Application.platform = RuntimePlatform.WindowsPlayer; }
	}
}
