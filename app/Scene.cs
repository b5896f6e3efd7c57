/*
 * Builds in code the object tree the engine would otherwise load: GameObjects get their
 * components, and their inspector fields are filled with objects, templates and placeholder
 * textures. Build is the only public entry. It runs the helper factories (Go, Ui, Txt, Img,
 * Button, Model, Ng) and the template builders (TextureBank, Yacht, Buoy, Race, Label and others),
 * which return objects parented under the static prefabs root. The builders read the static
 * prefabs and mat, so Build must set both before it calls any of them. The uGUI canvas is built
 * before the NGUI root, which comes last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The scene and the prefab templates the engine would load, made in code; templates sit under the inactive "Prefabs".
public static class Scene
{
	/// <summary>
	/// Parent of every template; Build creates it and makes it inactive before any builder runs, so
	/// each template parented here is inactive in the hierarchy.
	/// </summary>
	static Transform prefabs;
	/// <summary>
	/// One Standard-shader material shared by most mat fields; a field that needs its own instance
	/// gets a new Material(mat) copy.
	/// </summary>
	static Material mat;

	/// <summary>
	/// Creates the whole scene from dataPath. The paths are set before BeginScene and before any
	/// object exists, so anything built later sees the final dataPath and streamingAssetsPath.
	/// </summary>
	public static void Build(string dataPath)
	{
		EngineHost.Reset();
		// The trim keeps the later "/StreamingAssets" join from doubling a separator: "/app/"
		// becomes "/app" and gives "/app/StreamingAssets"; persistentDataPath gets the same value
		// as dataPath.
		Application.dataPath = Application.persistentDataPath = dataPath.TrimEnd('/', '\\');
		// The assignment yields the path it sets, and Directory.CreateDirectory succeeds without
		// change when the folder already exists.
		System.IO.Directory.CreateDirectory(Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets");
		EngineHost.BeginScene();
		mat = new Material(Shader.Find("Standard"));
		// Created and deactivated before TextureBank, which runs a few steps below, puts the first
		// templates under it.
		prefabs = Go("Prefabs", null).transform;
		prefabs.gameObject.SetActive(false);

		// Start-up configuration and file loading
		GameObject cfg = Go("StartupConfig", null, typeof(StartupConfig), typeof(FileLoadManager));
		cfg.tag = "StartupConfig";
		StartupConfig sc = cfg.GetComponent<StartupConfig>();
		// Zero-length arrays rather than null, so these fields are not null.
		sc.menuItems = new PostRacesMenuItem[0];
		sc.textureBanks = new GameObject[0];
		// A chained assignment sets both the read and the write-out processor type to ACUPV2.
		sc.packetProcessorType = sc.writeOutPacketProcessorType = PacketProcessorType.ACUPV2;
		sc.TextureBankPrefab = TextureBank();

		// Cameras
		GameObject cam = Go("MainCamera", null, typeof(Camera), typeof(CameraManager), typeof(MouseOrbitZoom), typeof(CameraFramer), typeof(RenderGL));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().farClipPlane = 100000f;
		// The orbit-zoom component exists but starts disabled.
		cam.GetComponent<MouseOrbitZoom>().enabled = false;
		GameObject gui = Go("GUICAM", null, typeof(Camera), typeof(OrthoGUItweaks));
		gui.tag = "GUICAM";
		gui.GetComponent<Camera>().orthographic = true;
		GameObject patchCam = Go("PatchCamera", null, typeof(Camera));
		// Never renders on its own; it is handed to PatchImport as its capture camera below.
		patchCam.GetComponent<Camera>().enabled = false;

		// Services the code waits for
		Go("InputManager", null, typeof(InputManager));
		Go("GlobalSettings", null, typeof(GlobalSettings)).GetComponent<GlobalSettings>().quadMaterial = mat;
		// The terrain object prefab is a template under prefabs that carries only a fileWriter.
		Go("UTRterrainLoader", null, typeof(UTRterrainLoader)).GetComponent<UTRterrainLoader>().terrainObjectPrefab = Go("TerrainPiece", prefabs, typeof(fileWriter));
		Go("FlagManager", null, typeof(FlagManager)).GetComponent<FlagManager>().blank = new Texture2D(1, 1);
		// The texture list has one entry, a 1x1 texture named "carbon".
		Go("TextureManager", null, typeof(TextureManager)).GetComponent<TextureManager>().textures = new Texture2D[] { new Texture2D(1, 1) { name = "carbon" } };
		Go("Water", null, typeof(cubeWaterDriver)).GetComponent<cubeWaterDriver>().waterMaterial = new Material(mat);
		PatchImport pi = Go("PatchImport", null, typeof(PatchImport)).GetComponent<PatchImport>();
		pi.captureCam = patchCam.GetComponent<Camera>();
		pi.planePrefab = Go("PatchPlane", prefabs, typeof(MeshFilter), typeof(MeshRenderer));
		pi.textPrefab = Go("PatchText", prefabs, typeof(TextMesh), typeof(MeshRenderer));
		// A chained assignment, so CameraManager.terrain and the local quads are the same
		// CTerrainObject.
		CTerrainObject quads = cam.GetComponent<CameraManager>().terrain = Go("QuadTerrain", null, typeof(CTerrainObject)).GetComponent<CTerrainObject>();
		// A path relative to the data folders, not an absolute one.
		quads.terrainIndex = "events/Demo/DemoBank/quads/index.txt";
		GameObject pe = Model("PatchExport", null);
		pe.AddComponent<PatchExport>().exportFile = new TextAsset("");
		pe.GetComponent<Renderer>().sharedMaterial.mainTexture = new Texture2D(1, 1) { name = "hull" };
		// The designer's patch layout on the hull: a sail number and a flag (a blank placeholder texture)
		Transform number = Go("Number", pe.transform, typeof(TextMesh), typeof(MeshRenderer)).transform;
		number.GetComponent<TextMesh>().text = "7";
		// The number and the flag sit on opposite corners of the hull's local frame at (-1,0,1)
		// and (1,0,-1); the flag is turned 90 degrees about Y and stretched to 2 by 1 by 0.5.
		number.localPosition = new Vector3(-1, 0, 1);
		Transform flag = Model("Flag", pe.transform).transform;
		flag.GetComponent<Renderer>().sharedMaterial.mainTexture = new Texture2D(1, 1) { name = "flag_blank" };
		flag.localPosition = new Vector3(1, 0, -1);
		flag.localRotation = Quaternion.Euler(0, 90, 0);
		flag.localScale = new Vector3(2, 1, 0.5f);
		OnGUIDisplaySolvetro scores = Go("Scores", null, typeof(OnGUIDisplaySolvetro)).GetComponent<OnGUIDisplaySolvetro>();
		// An empty list, not null.
		scores.boatRecords = new List<string>();
		scores.scoresFile = "events/SolvetroScores.txt";
		DidYouKnow dyk = Go("DidYouKnow", null, typeof(DidYouKnow)).GetComponent<DidYouKnow>();
		// A single hint whose graphic is a 1x1 placeholder.
		dyk.thisHint = new HintWrapper[] { new HintWrapper { hintString = "Double-click a boat to follow it", hintGraphic = new Texture2D(1, 1) } };
		dyk.arrowTexture = new Texture2D(1, 1);
		dyk.hintGUISkin = new GUISkin();
		SolvetroClock clock = Go("SolvetroClock", null, typeof(SolvetroClock)).GetComponent<SolvetroClock>();
		// All three clock textures are the same Texture2D instance.
		clock.markGraphic = clock.clockBacking = clock.clockTop = new Texture2D(1, 1);
		Go("InvitationalTextureReplacer", null, typeof(InvitationalTextureReplacer)).GetComponent<InvitationalTextureReplacer>().replacementTexture = new Texture2D(1, 1) { name = "invitational" };

		// The engine: state, data feed, native bridge and the course overlays it broadcasts to
		GameObject engine = Go("Engine", null, typeof(StateController), typeof(ServerData), typeof(nativeProxy));
		engine.tag = "Engine";
		StateController state = engine.GetComponent<StateController>();
		// ServerData is set to its non-local mode.
		engine.GetComponent<ServerData>().local = false;
		// The race template is built here, under prefabs; the engine keeps it only as racePrefab.
		state.racePrefab = Race();
		// The course overlays are children of the Engine object, not templates.
		StartArea sa = Go("StartArea", engine.transform, typeof(StartArea)).GetComponent<StartArea>();
		sa.startLineMat = new Material(mat);
		sa.startAreaMaterial = new Material(mat);
		Go("LayLines", engine.transform, typeof(LayLines)).GetComponent<LayLines>().mat = mat;
		Go("FinishLine", engine.transform, typeof(FinishLine)).GetComponent<FinishLine>().mat = mat;
		// The wind arrow is a template under prefabs, while the Wind object itself is a live child
		// of the engine.
		Go("Wind", engine.transform, typeof(Wind)).GetComponent<Wind>().windArrow = Go("WindArrow", prefabs, typeof(MeshFilter), typeof(MeshRenderer), typeof(WindArrow));

		// uGUI canvas: the menu handler on its root broadcasts SetMenu to the leaderboard and baseline key below it
		GameObject ui = Ui("UI", null);
		ui.tag = "UIObject";
		// The tablet GUI is this canvas; the phone GUI assigned next is an empty canvas with no
		// children.
		state.tabletGUI = ui;
		state.phoneGUI = Ui("PhoneUI", null);
		UI_MainMenuHandler mm = ui.AddComponent<UI_MainMenuHandler>();
		GameObject menu = mm.MainMenu_Base = Ui("MainMenu", ui.transform);
		mm.menuButtons = Ui("MenuButtons", menu.transform);
		// The method group becomes a UnityAction bound to this handler instance; Button adds it as
		// the click listener.
		Button("Live", mm.menuButtons.transform, mm.liveRaceSelection);
		// A null call gives this template no listener; both drop-downs below reuse this same
		// template as their buttonPrefab.
		mm.eventButtonPrefab = Button("EventButton", prefabs, null);
		mm.loadingBar = Img("LoadingBar", menu.transform);
		mm.loadingText = Txt("LoadingText", menu.transform);
		mm.loadingComments = Txt("LoadingComments", menu.transform);
		mm.loadingButton = Img("LoadingButton", menu.transform);
		Ui("Events", menu.transform, typeof(UI_DropDown_Historical)).GetComponent<UI_DropDown_Historical>().buttonPrefab = mm.eventButtonPrefab;
		mm.liveRacePrompt = Button("LiveRacePrompt", ui.transform, mm.acceptLiveRace);
		// The live-race prompt is built, then hidden until something activates it.
		mm.liveRacePrompt.SetActive(false);
		GameObject view = mm.ViewerUI_Base = Ui("Viewer", ui.transform);
		mm.legendToggle = Ui("Legend", ui.transform, typeof(UI_ToggleMove)).GetComponent<UI_ToggleMove>();
		Slide(mm.legendToggle, -400f, 0f, true);
		// Parenting the leaderboard under the legend toggle makes it move with the legend panel.
		Ui("LeaderBoard", mm.legendToggle.transform, typeof(UI_LeaderBoard)).GetComponent<UI_LeaderBoard>().leaderboardEntry = LegendRow();
		// The baseline key carries its mover and its own script on one object, so
		// GetComponent<UI_ToggleMove> on the key finds that mover.
		UI_BaselineKey bk = Ui("BaselineKey", ui.transform, typeof(UI_ToggleMove), typeof(UI_BaselineKey)).GetComponent<UI_BaselineKey>();
		bk.header = Txt("Header", bk.transform);
		bk.message = Txt("Message", bk.transform);
		Slide(bk.GetComponent<UI_ToggleMove>(), 0f, 150f, true);
		mm.settingsToggle = Ui("Settings", view.transform, typeof(UI_ToggleMove)).GetComponent<UI_ToggleMove>();
		Slide(mm.settingsToggle, 400f, 0f, false);
		// FlyTimes returns its panel already deactivated.
		mm.flyTimePanel = FlyTimes(view.transform);
		TimeControls(view.transform);
		UI_TopBar top = Ui("TopBar", view.transform, typeof(UI_TopBar)).GetComponent<UI_TopBar>();
		top.titleBarTitle = Txt("Title", top.transform);
		top.raceTimeLabel = Txt("RaceTime", top.transform);
		// The FPS object carries its own Text, so no child text is made.
		Ui("FPS", view.transform, typeof(Text), typeof(FPS));
		UI_FleetClock fc = Ui("FleetClock", view.transform, typeof(UI_FleetClock), typeof(CanvasGroup)).GetComponent<UI_FleetClock>();
		fc.clockLabel = Txt("Clock", fc.transform);
		// The panel controller is the CanvasGroup added to the fleet clock's own object.
		fc.panelController = fc.GetComponent<CanvasGroup>();
		UI_LabelHandler lh = Ui("Labels", ui.transform, typeof(UI_LabelHandler)).GetComponent<UI_LabelHandler>();
		lh.labelPrefab = Label(typeof(UI_LabelBoat));
		lh.buoyLabelPrefab = Label(typeof(UI_LabelBuoy));
		// The audio panel hangs off the canvas root, not the viewer.
		Audio(ui.transform);
		UI_CameraHandler ch = Ui("CameraButtons", view.transform, typeof(UI_CameraHandler)).GetComponent<UI_CameraHandler>();
		Button("ZoomIn", ch.transform, ch.onZoomIn);
		Button("ZoomOut", ch.transform, ch.onZoomOut);
		// Seven camera buttons, Camera0 to Camera6, with camState 0 to 6.
		for (int i = 0; i <= 6; i++)
		{
			// No call is passed to Button, so the trigger listener added below is the button's
			// only listener.
			UI_CameraButton cb = Button("Camera" + i, ch.transform, null).AddComponent<UI_CameraButton>();
			cb.camState = i;
			// cb is declared inside the loop body, so each lambda captures its own button:
			// clicking Camera3 calls trigger(true) on the button whose camState is 3.
			cb.GetComponent<Button>().onClick.AddListener(() => cb.trigger(true));
		}
		UI_DropDown_Races races = Ui("Races", view.transform, typeof(UI_DropDown_Races)).GetComponent<UI_DropDown_Races>();
		races.buttonPrefab = mm.eventButtonPrefab;
		// The list object is activated before animateList is called, so the animation runs on an
		// active object.
		Button("RaceList", view.transform, () => { races.gameObject.SetActive(true); races.animateList(); });

		// NGUI comes last, after the whole uGUI canvas.
		NGUI();
	}

	/// <summary>
	/// A null parent leaves the object at the scene root; otherwise it is reparented with
	/// SetParent's default of keeping its world position.
	/// </summary>
	static GameObject Go(string name, Transform parent, params Type[] types)
	{
		GameObject g = new GameObject(name, types);
		if (parent != null) g.transform.SetParent(parent);
		return g;
	}

	/// <summary>
	/// RectTransform is passed at creation, so the object has it before the other types are added
	/// in the order given; Label relies on that order to add CanvasGroup before the label type.
	/// </summary>
	static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		GameObject g = Go(name, parent, typeof(RectTransform));
		foreach (Type t in types) g.AddComponent(t);
		return g;
	}

	/// <summary>
	/// Makes a fresh object holding only T and returns that component.
	/// </summary>
	static T Ng<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent, typeof(T)).GetComponent<T>();
	}

	// A slide-in panel's inspector values: bIsOffset true rests at its origin, false at the offset. The legend
	// (shown from the start), settings and audio panels show at their origin and hide at the offset; the
	// baseline key rests below the bottom edge and shows at its offset, as UI_BaselineKey.Show clears bIsOffset.
	static void Slide(UI_ToggleMove move, float x, float y, bool atOrigin)
	{
		// A resting factor of 0 means at the origin and 1 means at the offset: the settings panel,
		// (400,0) with atOrigin false, starts at factor 1, moved 400 to the right.
		move.offset = new Vector3(x, y, 0f);
		move.bIsOffset = atOrigin;
		move.factor = atOrigin ? 0f : 1f;
	}

	static Text Txt(string name, Transform parent)
	{
		return Ui(name, parent, typeof(Text)).GetComponent<Text>();
	}

	static Image Img(string name, Transform parent)
	{
		return Ui(name, parent, typeof(Image)).GetComponent<Image>();
	}

	/// <summary>
	/// Image plus Button, with a child Text named "Text" that shows the button's own name, so
	/// "Live" reads "Live". Templates pass null and so get no listener.
	/// </summary>
	static GameObject Button(string name, Transform parent, UnityAction call)
	{
		GameObject b = Ui(name, parent, typeof(Image), typeof(Button));
		Txt("Text", b.transform).text = name;
		if (call != null) b.GetComponent<Button>().onClick.AddListener(call);
		return b;
	}

	static GameObject Model(string name, Transform parent)
	{
		return Go(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
	}

	/// <summary>
	/// Returns a template whose yacht, buoy and wind point templates are built under prefabs too,
	/// in the order listed.
	/// </summary>
	static GameObject TextureBank()
	{
		TextureController tc = Go("TextureBank", prefabs, typeof(TextureController)).GetComponent<TextureController>();
		tc.yachtEntries = new yachtEntry[0];
		tc.selectableYachts = new GameObject[0];
		tc.legendHeader = new Texture2D(1, 1);
		tc.prefab = Yacht();
		tc.buoyPrefab = Buoy();
		WindStretchArrow wind = Go("WindPoint", prefabs, typeof(WindPointController), typeof(WindStretchArrow)).GetComponent<WindStretchArrow>();
		wind.mat = mat;
		// Blue at time 0, blending to red at time 1.
		wind.colorGradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.blue, 0), new GradientColorKey(Color.red, 1) } };
		// The same SpeedBillboard label template serves both the default and the phone label.
		wind.labelPrefab = wind.phoneLabelPrefab = Label(typeof(SpeedBillboard));
		tc.windPrefab = wind.gameObject;
		return tc.gameObject;
	}

	// A boat: hull with its heel, a morphing mainsail (placeholder meshes), mast tip and a name label
	static GameObject Yacht()
	{
		YachtController yc = Go("Yacht", prefabs, typeof(YachtController)).GetComponent<YachtController>();
		yc.frontMarkers = new GameObject[0];
		yc.trajMat = yc.lineMat = mat;
		GameObject hull = Go("Hull", yc.transform, typeof(YachtAttitude), typeof(MeshFilter), typeof(MeshRenderer), typeof(HullTexture));
		// A list naming one child, "Invitational", which is the child model added next.
		hull.GetComponent<HullTexture>().ignores = new List<string> { "Invitational" };
		Model("Invitational", hull.transform).AddComponent<InvitationalTextureAdd>();
		MainSailMorph sail = Model("Mainsail", hull.transform).AddComponent<MainSailMorph>();
		// Two meshes that mirror each other, one with the clew at x = -2 and one at x = +2.
		sail.m_Meshes = new Mesh[] { Sail(-1f), Sail(1f) };
		yc.mastTip = Go("MastTip", hull.transform).transform;
		// Twenty units up, the height of the sail's head vertex (0,20,0).
		yc.mastTip.localPosition = new Vector3(0, 20, 0);
		// Foils: the board on the low side goes down
		foreach (bool left in new[] { true, false })
		{
			// The left foil sits at x = -3 and the right at x = +3; both get a down offset of -2.
			daggerBoardAttitude board = Model(left ? "LeftFoil" : "RightFoil", hull.transform).AddComponent<daggerBoardAttitude>();
			board.transform.localPosition = new Vector3(left ? -3 : 3, 0, 0);
			board.bIsLeft = left;
			board.downOffset = -2f;
		}
		Go("NameLabel", yc.transform, typeof(TextMesh), typeof(MeshRenderer), typeof(Fader), typeof(BoatLabelText));
		// Trails, speed arrow with its billboard, penalty arrow with its text
		(yc.boatTrail = Model("Trail", yc.transform).AddComponent<TrailMesh>()).ourYachtController = yc;
		(yc.boatTrailLine = Model("TrailLine", yc.transform).AddComponent<TrailMeshLine>()).ourYachtController = yc;
		// The speed arrow sits on the yacht root itself, not on a child.
		SpeedStretchArrow speed = yc.gameObject.AddComponent<SpeedStretchArrow>();
		speed.mat = mat;
		speed.labelPrefab = speed.phoneLabelPrefab = Label(typeof(SpeedBillboard));
		wakeCurved wake = Model("Wake", yc.transform).AddComponent<wakeCurved>();
		wake.yachtLink = yc;
		wake.bWillFade = true;
		// All six curves are the same AnimationCurve instance, a linear ramp from (0,0) to (1,1),
		// so editing one edits all six.
		wake.widthCurve = wake.wakeShape = wake.wakeHeight = wake.wakeAlpha = wake.wakeTextureBlend = wake.speedAlpha = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		PenaltyView pv = Go("Penalty", yc.transform, typeof(PenaltyView)).GetComponent<PenaltyView>();
		pv.mat = pv.advLMat = pv.arrowMat = pv.textMat = mat;
		// The penalty text is a separate template under prefabs, not a child of this yacht.
		pv.labelPrefab = Go("PenaltyText", prefabs, typeof(TextMesh), typeof(MeshRenderer), typeof(BillBoard), typeof(Fader));
		return yc.gameObject;
	}

	/// <summary>
	/// One triangle: luff from (0,0,0) up to (0,20,0), clew at (2*side, 0, -6). A side of -1 puts
	/// the clew at (-2,0,-6); all normals face +x.
	/// </summary>
	static Mesh Sail(float side)
	{
		Mesh m = new Mesh();
		m.vertices = new Vector3[] { Vector3.zero, new Vector3(0, 20, 0), new Vector3(side * 2, 0, -6) };
		m.normals = new Vector3[] { Vector3.right, Vector3.right, Vector3.right };
		m.triangles = new int[] { 0, 1, 2 };
		return m;
	}

	static GameObject Buoy()
	{
		// A single object holds the controller, lay lines, line renderer and halo.
		BuoyController bc = Go("Buoy", prefabs, typeof(BuoyController), typeof(BuoyLayLines), typeof(LineRenderer), typeof(BuoyHalo)).GetComponent<BuoyController>();
		bc.buoyEntries = new buoyEntry[0];
		// The buoy's start-finish line, lay lines and halo all share mat.
		bc.sfLineMat = bc.GetComponent<BuoyLayLines>().mat = bc.GetComponent<BuoyHalo>().mat = mat;
		bc.startLineColor = Color.white;
		bc.startLineRacingColor = Color.green;
		// The buoy model and committee boat are plain mesh templates under prefabs.
		bc.buoyPrefab = Model("BuoyModel", prefabs);
		bc.RCBoatPrefab = Model("CommitteeBoat", prefabs);
		return bc.gameObject;
	}

	// A race: its clock starts above any data time so the first sample sets the start of play
	static GameObject Race()
	{
		GameObject r = Go("Race", prefabs, typeof(YachtRace), typeof(TimeController), typeof(Active), typeof(AdvantageLine), typeof(LadderLines), typeof(StretchArrow));
		r.GetComponent<TimeController>().minTime = 100000f;
		AdvantageLine al = r.GetComponent<AdvantageLine>();
		// The advantage line's three materials and the ladder lines all share mat.
		al.mat = al.advLMat = al.arrowMat = r.GetComponent<LadderLines>().mat = mat;
		al.labelPrefab = al.phoneLabelPrefab = Label(typeof(AdvantageBillboard));
		StretchArrow dist = r.GetComponent<StretchArrow>();
		// The distance arrow gets its own copy of the material, unlike the advantage line.
		dist.mat = new Material(mat);
		// The distance arrow reuses the AdvantageBillboard template made for the advantage line;
		// no second template is built.
		dist.labelPrefab = dist.phoneLabelPrefab = al.labelPrefab;
		return r;
	}

	static GameObject LegendRow()
	{
		// Each legend part is a child of the row template.
		UI_LegendValues v = Ui("LegendRow", prefabs, typeof(UI_LegendValues)).GetComponent<UI_LegendValues>();
		v.place = Txt("Place", v.transform);
		v.name = Txt("Name", v.transform);
		v.time = Txt("Time", v.transform);
		v.banner = Img("Banner", v.transform);
		return v.gameObject;
	}

	/// <summary>
	/// The object is named after the type, such as "UI_LabelBoat". The kind must derive from
	/// UI_Label or the cast throws, which applies to SpeedBillboard and AdvantageBillboard too.
	/// </summary>
	static GameObject Label(Type kind)
	{
		UI_Label l = (UI_Label)Ui(kind.Name, prefabs, typeof(CanvasGroup), kind).GetComponent(kind);
		l.name = Txt("Name", l.transform);
		// Both as-casts give null for other kinds, so only boat and buoy labels get their extra
		// parts.
		UI_LabelBoat b = l as UI_LabelBoat;
		if (b != null)
		{
			b.speed = Txt("Speed", l.transform);
			b.colorTabs = new Image[0];
			// The penalty marker is a Text object; the field keeps its GameObject, and the text is
			// set to "PENALTY".
			b.penaltyDot = Txt("Penalty", l.transform).gameObject;
			b.penaltyDot.GetComponent<Text>().text = "PENALTY";
		}
		UI_LabelBuoy y = l as UI_LabelBuoy;
		if (y != null)
		{
			y.number = Txt("Number", l.transform);
			y.stem = Ui("Stem", l.transform);
		}
		return l.gameObject;
	}

	static void Audio(Transform parent)
	{
		// Five components on one object, which the following assignments read back with
		// GetComponent.
		UI_audioControlMaster au = Ui("Audio", parent, typeof(UI_audioControlMaster), typeof(UI_ToggleMove), typeof(CanvasGroup), typeof(ToggleGroup), typeof(Toggle)).GetComponent<UI_audioControlMaster>();
		au.buttonsBase = Ui("AudioButtons", au.transform);
		au.ourToggleGroup = au.GetComponent<ToggleGroup>();
		au.ourToggleMove = au.GetComponent<UI_ToggleMove>();
		// The audio panel is 200 below its origin and starts at that offset.
		Slide(au.ourToggleMove, 0f, -200f, false);
		au.audioButtonCanvas = au.GetComponent<CanvasGroup>();
		au.ourToggleButton = au.GetComponent<Toggle>();
		// The audio button is a template under prefabs that au instantiates, not a child of the
		// panel.
		UI_audioControlButton b = Ui("AudioButton", prefabs, typeof(Toggle), typeof(UI_audioControlButton)).GetComponent<UI_audioControlButton>();
		b.labelText = Txt("Label", b.transform);
		b.colorTab = Img("Colour", b.transform);
		b.toggleTab = Img("Toggle", b.transform);
		b.commentaryIcon = Img("Commentary", b.transform);
		Toggle t = b.GetComponent<Toggle>();
		// The toggle starts off, and this is set before the listener is added.
		t.isOn = false;
		// Uses the UnityEditor event tools, adding setToggleState as a persistent listener to the
		// bool onValueChanged event.
		UnityEditor.Events.UnityEventTools.AddPersistentListener(t.onValueChanged, b.setToggleState);
		au.audioButtonPrefab = b.gameObject;
	}

	static GameObject FlyTimes(Transform parent)
	{
		// The flyTimeArea must be set before the two items, since FlyTimeItem parents each item
		// under it.
		flyTimeControl f = Ui("FlyTimes", parent, typeof(flyTimeControl), typeof(CanvasGroup)).GetComponent<flyTimeControl>();
		f.flyTimeArea = Ui("FlyTimeArea", f.transform);
		f.flyTimeCanvas = f.GetComponent<CanvasGroup>();
		f.entryLeft = FlyTimeItem("Left", f);
		f.entryRight = FlyTimeItem("Right", f);
		// The lambda reads bDisplayState when clicked, so each click asks for the opposite of the
		// current state; the field keeps the button's Image.
		f.IXVIVANButton = Button("FlyTimeButton", f.transform, () => f.setFlyTimeActive(!f.bDisplayState)).GetComponent<Image>();
		// The panel is deactivated after all its children and fields are set.
		f.gameObject.SetActive(false);
		return f.gameObject;
	}

	static flyTimeItem FlyTimeItem(string name, flyTimeControl f)
	{
		flyTimeItem i = Ui(name, f.flyTimeArea.transform, typeof(flyTimeItem), typeof(FlyTimeAnimator), typeof(Image)).GetComponent<flyTimeItem>();
		i.ourControl = f;
		FlyTimeAnimator a = i.mainAnimator = i.GetComponent<FlyTimeAnimator>();
		// One 1x1 sprite made from a placeholder texture.
		Sprite frame = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		// All four transitions are the same two-frame array holding that one sprite twice.
		a.transitionOnFoilOn = a.transitionOnFoilOff = a.OnFoil2OffFoil = a.OffFoil2OnFoil = new Sprite[] { frame, frame };
		i.teamFlag = Img("Flag", i.transform);
		i.arrowUp = Img("Up", i.transform);
		i.arrowDown = Img("Down", i.transform);
		i.flyPercentage = Txt("FlyPercentage", i.transform);
		i.boatNumber = Txt("Speed", i.transform);
		// fadeableText and colorChanges share one empty array.
		i.fadeableText = i.colorChanges = new Text[0];
		i.fadeableImages = new Image[0];
		return i;
	}

	static void TimeControls(Transform parent)
	{
		UI_TimeControl tc = Ui("TimeControl", parent, typeof(UI_TimeControl)).GetComponent<UI_TimeControl>();
		// Play, Stop, FastForward and FastRewind keep UI_StateButton handles; the step and jump
		// buttons below are plain.
		tc.playButton = StateButton("Play", tc.transform, tc.setPlay);
		tc.stopButton = StateButton("Stop", tc.transform, tc.setStop);
		tc.fastForwardButton = StateButton("FastForward", tc.transform, tc.setFastForward);
		tc.fastRewindButton = StateButton("FastRewind", tc.transform, tc.setFastRewind);
		Button("StepForward", tc.transform, tc.stepForward);
		Button("StepBack", tc.transform, tc.stepBack);
		Button("Rewind", tc.transform, tc.rewind);
		Button("ToStart", tc.transform, tc.rewindStart);
		Button("ToFinish", tc.transform, tc.toRaceFinish);
		Button("ToEnd", tc.transform, tc.end);
		UI_TimeSlider ts = Ui("TimeSlider", parent, typeof(UI_TimeSlider)).GetComponent<UI_TimeSlider>();
		ts.timeMarkerSystem = Ui("Markers", ts.transform);
		ts.timeMarkerBase = Ui("MarkerBase", ts.timeMarkerSystem.transform, typeof(HorizontalLayoutGroup));
		// The time and leg markers are templates under prefabs with no listener.
		ts.timeMarker_Prefab = Button("TimeMarker", prefabs, null);
		ts.legMarker_Prefab = Button("LegMarker", prefabs, null);
		ts.timeMarkerArray = new GameObject[0];
		// The EventTrigger must be on the slider object, because Trigger looks it up there with
		// GetComponent.
		ts.timeSlider = Ui("Slider", ts.transform, typeof(Slider), typeof(UI_SelectHandler), typeof(UnityEngine.EventSystems.EventTrigger)).GetComponent<Slider>();
		ts.timeSlider.onValueChanged.AddListener(ts.pushSliderTime);
		UI_SelectHandler held = ts.timeSlider.GetComponent<UI_SelectHandler>();
		// Pressing down on the slider calls pressed and releasing calls notpressed.
		Trigger(held, UnityEngine.EventSystems.EventTriggerType.PointerDown, held.pressed);
		Trigger(held, UnityEngine.EventSystems.EventTriggerType.PointerUp, held.notpressed);
	}

	static void Trigger(Component on, UnityEngine.EventSystems.EventTriggerType id, UnityAction<UnityEngine.EventSystems.BaseEventData> call)
	{
		// Each call appends one new entry to the trigger list and does not replace an existing
		// entry for the same event.
		var e = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
		e.callback.AddListener(call);
		on.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(e);
	}

	static UI_StateButton StateButton(string name, Transform parent, UnityAction call)
	{
		GameObject b = Button(name, parent, call);
		UI_StateButton s = b.AddComponent<UI_StateButton>();
		// The state button keeps the Image that Button added, so it works on the button's own
		// background.
		s.buttonimg = b.GetComponent<Image>();
		return s;
	}

	// NGUI root: the time control sits on the tagged root (TimeController looks it up there), the rest below it
	static void NGUI()
	{
		// The root holds UIRoot, NGUI_Main and the time control, and every other NGUI part is
		// parented under it.
		GameObject root = Go("NGUI", null, typeof(UIRoot), typeof(NGUI_Main), typeof(NGUI_TimeControl));
		root.tag = "NGUI";
		Transform r = root.transform;
		NGUI_TimeControl tc = root.GetComponent<NGUI_TimeControl>();
		// Each of the four modes gets a plain object for its normal look and another for its
		// active look.
		tc.playButton = Go("NGUIPlay", r);
		tc.playButtonActive = Go("NGUIPlayActive", r);
		tc.stopButton = Go("NGUIStop", r);
		tc.stopButtonActive = Go("NGUIStopActive", r);
		tc.fastForwardButton = Go("NGUIFastForward", r);
		tc.fastForwardButtonActive = Go("NGUIFastForwardActive", r);
		tc.fastRewindButton = Go("NGUIFastRewind", r);
		tc.fastRewindButtonActive = Go("NGUIFastRewindActive", r);

		NGUI_MainMenuHandler mm = Ng<NGUI_MainMenuHandler>("NGUIMenu", r);
		mm.MainMenu_Base = Go("NGUIMainMenu", mm.transform);
		mm.ViewerNGUI_Base = Go("NGUIViewer", mm.transform);
		mm.menuButtons = Go("NGUIMenuButtons", mm.MainMenu_Base.transform);
		mm.postRaceList = Ng<UIPopupList>("NGUIEventList", mm.menuButtons.transform);
		mm.loadingComments = Ng<UILabel>("NGUILoadingComments", mm.MainMenu_Base.transform);
		mm.loadingButton = Ng<UISprite>("NGUILoadingButton", mm.MainMenu_Base.transform);
		// A chained assignment: dataBar and the local bar are the same component, on an object
		// that also has a UIPanel.
		NGUI_Loadingbar bar = mm.dataBar = Go("NGUILoadingBar", mm.MainMenu_Base.transform, typeof(UIPanel), typeof(NGUI_Loadingbar)).GetComponent<NGUI_Loadingbar>();
		bar.background = Ng<UISprite>("Background", bar.transform);
		bar.fillbar = Ng<UISprite>("Fill", bar.transform);
		bar.loadingText = Ng<UILabel>("Text", bar.transform);

		NGUILeaderBoard lb = Ng<NGUILeaderBoard>("NGUILeaderBoard", r);
		lb.ourGrid = Ng<UIGrid>("Grid", lb.transform);
		lb.timesCheckbox = Ng<UICheckbox>("TimesCheckbox", lb.transform);
		lb.legendTitle = Ng<UITexture>("LegendTitle", lb.transform);
		lb.raceActualTitle = Ng<UILabel>("RaceTitle", lb.transform);
		lb.raceInfoTitle = Ng<UILabel>("RaceInfo", lb.transform);
		lb.raceTimeLabel = Ng<UILabel>("RaceTime", lb.transform);
		// The legend row is a template under prefabs; the leaderboard keeps it as
		// leaderboardEntry.
		NGUI_LegendValues row = Ng<NGUI_LegendValues>("NGUILegendRow", prefabs);
		row.name = Ng<UILabel>("Name", row.transform);
		row.place = Ng<UILabel>("Place", row.transform);
		row.time = Ng<UILabel>("Time", row.transform);
		row.flag = Ng<UISprite>("Flag", row.transform);
		row.labelOn = Go("LabelOn", row.transform);
		row.labelOff = Go("LabelOff", row.transform);
		lb.leaderboardEntry = row.gameObject;

		NGUI_TimeSlider ts = Go("NGUITimeSlider", r, typeof(NGUI_TimeSlider), typeof(UISlider), typeof(NGUI_ButtonPressed)).GetComponent<NGUI_TimeSlider>();
		ts.timeSlider = ts.GetComponent<UISlider>();
		ts.slideBarToggle = ts.GetComponent<NGUI_ButtonPressed>();
		ts.timeMarkerSystem = Go("NGUIMarkers", ts.transform);
		ts.timeMarkerArray = new GameObject[0];
		// The time marker template carries a child label.
		NGUI_TimeButton tb = Ng<NGUI_TimeButton>("NGUITimeMarker", prefabs);
		tb.buttonLabel = Ng<UILabel>("Label", tb.transform);
		ts.timeMarker_Prefab = tb.gameObject;

		NGUI_BoatLabelSystem bl = Ng<NGUI_BoatLabelSystem>("NGUIBoatLabels", r);
		bl.boatLabels = new boatLabelList[0];
		NGUI_BoatLabel label = Ng<NGUI_BoatLabel>("NGUIBoatLabel", prefabs);
		label.boatName = Ng<UILabel>("Name", label.transform);
		label.boatTab = Ng<UISprite>("Tab", label.transform);
		label.additionalSprites = new UISprite[0];
		bl.boatLabelPrefab = label.gameObject;

		NGUI_FleetClock fc = Go("NGUIFleetClock", r, typeof(UIPanel), typeof(NGUI_FleetClock)).GetComponent<NGUI_FleetClock>();
		fc.panelController = fc.GetComponent<UIPanel>();
		fc.clockLabel = Ng<UILabel>("Clock", fc.transform);
		fc.clockBacking = Ng<UISprite>("Backing", fc.transform);
		fc.clockLogo = Ng<UISprite>("Logo", fc.transform);
		NGUI_TopBar top = Ng<NGUI_TopBar>("NGUITopBar", r);
		top.raceListPopup = Ng<UIPopupList>("NGUIRaceList", top.transform);
		top.terrainButton = Go("NGUITerrainButton", top.transform);
		NGUI_CameraHandler ch = Ng<NGUI_CameraHandler>("NGUICameraHandler", r);
		// Empty arrays rather than null.
		ch.cameraCommands = new cameraReturnValues[0];
		NGUI_MaximizeFunction mf = Ng<NGUI_MaximizeFunction>("NGUIMaximize", r);
		mf.maximizeButton = Go("NGUIMaximizeButton", mf.transform);
		mf.minimizeButton = Go("NGUIMinimizeButton", mf.transform);
		mf.ourUIRoot = root.GetComponent<UIRoot>();
		boatBillBoard bb = Go("NGUIBillboard", prefabs, typeof(boatBillBoard), typeof(Collider)).GetComponent<boatBillBoard>();
		bb.boatName = Ng<UILabel>("Name", bb.transform);
		bb.boatSpeed = Ng<UILabel>("Speed", bb.transform);
		bb.systemStem = Go("Stem", bb.transform);
		// The penalty label is both the penaltyTab object and the only extra label.
		UILabel penalty = Ng<UILabel>("Penalty", bb.transform);
		penalty.text = "PENALTY";
		bb.penaltyTab = penalty.gameObject;
		bb.additionalLabels = new[] { penalty };
		bb.additionalSprites = new UISprite[0];
		// The billboard template goes to the physical-label component on the root.
		Ng<PhysicalBoatLabel>("NGUIPhysicalLabels", r).labelPrefab = bb.gameObject;

		// The overlay toggles: a click flips the box and sends the state to NGUI_Main
		NGUI_ToggleMenu settings = Go("NGUISettings", r, typeof(UIPanel), typeof(NGUI_ToggleMenu)).GetComponent<NGUI_ToggleMenu>();
		// Two panel positions: the origin and 200 below it.
		settings.animPositions = new Vector3[] { Vector3.zero, new Vector3(0, -200, 0) };
		string[] names = { "Trail", "Wind", "AdvantageLine", "Labels", "AdvantageLineDistance", "SpeedArrow", "DistanceArrow" };
		for (int i = 0; i < names.Length; i++)
		{
			UICheckbox box = Ng<UICheckbox>(names[i] + "Toggle", settings.transform);
			// Checked for indices 0, 2, 3 and 4 (Trail, AdvantageLine, Labels,
			// AdvantageLineDistance); Wind, SpeedArrow and DistanceArrow start unchecked.
			box.isChecked = i != 1 && i < 5;
			box.eventReceiver = root;
			// The message name is built from the list, so the Trail box calls "setTrailValue" on
			// the root.
			box.functionName = "set" + names[i] + "Value";
		}
	}
}
