using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The scene and prefab templates the engine would load, made in code.
public static class Scene
{
	static Transform prefabs;
	static Material mat;

	public static void Build(string dataPath)
	{
		EngineHost.Reset();
		Application.dataPath = dataPath.TrimEnd('/', '\\');
		EngineHost.BeginScene();
		mat = new Material(Shader.Find("Standard"));
		prefabs = Go("Prefabs", null).transform;
		prefabs.gameObject.SetActive(false);

		// Startup configuration and file loading
		GameObject cfg = Go("StartupConfig", null, typeof(StartupConfig), typeof(FileLoadManager));
		cfg.tag = "StartupConfig";
		StartupConfig sc = cfg.GetComponent<StartupConfig>();
		sc.menuItems = new PostRacesMenuItem[0];
		sc.textureBanks = new GameObject[0];
		sc.TextureBankPrefab = TextureBank();

		// Cameras
		GameObject cam = Go("MainCamera", null, typeof(Camera), typeof(CameraManager), typeof(MouseOrbitZoom), typeof(RenderGL), typeof(CameraFramer));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().farClipPlane = 100000f;
		cam.transform.position = new Vector3(0, 1500, 0);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		Go("GUICAM", null, typeof(Camera)).tag = "GUICAM";
		GameObject patchCam = Go("PatchCamera", null, typeof(Camera));
		patchCam.GetComponent<Camera>().enabled = false;

		// Global services
		Go("InputManager", null, typeof(InputManager));
		Go("GlobalSettings", null, typeof(GlobalSettings)).GetComponent<GlobalSettings>().quadMaterial = mat;
		Go("UTRterrainLoader", null, typeof(UTRterrainLoader)).GetComponent<UTRterrainLoader>().terrainObjectPrefab = Go("TerrainPiece", prefabs, typeof(fileWriter));
		Go("FlagManager", null, typeof(FlagManager)).GetComponent<FlagManager>().blank = new Texture2D(1, 1);
		Go("TextureManager", null, typeof(TextureManager)).GetComponent<TextureManager>().textures = new Texture2D[0];
		Go("Water", null, typeof(cubeWaterDriver)).GetComponent<cubeWaterDriver>().waterMaterial = new Material(mat);
		PatchImport pi = Go("PatchImport", null, typeof(PatchImport)).GetComponent<PatchImport>();
		pi.captureCam = patchCam.GetComponent<Camera>();
		pi.planePrefab = Go("PatchPlane", prefabs, typeof(MeshFilter), typeof(MeshRenderer));
		pi.textPrefab = Go("PatchText", prefabs, typeof(TextMesh), typeof(MeshRenderer));

		// The engine: state, data feed, native bridge and course overlays
		GameObject engine = Go("Engine", null, typeof(StateController), typeof(ServerData), typeof(nativeProxy));
		engine.tag = "Engine";
		StateController state = engine.GetComponent<StateController>();
		state.racePrefab = RacePrefab();
		StartArea sa = Go("StartArea", engine.transform, typeof(StartArea)).GetComponent<StartArea>();
		sa.startLineMat = new Material(mat);
		sa.startAreaMaterial = new Material(mat);
		Go("LayLines", engine.transform, typeof(LayLines)).GetComponent<LayLines>().mat = mat;
		Go("FinishLine", engine.transform, typeof(FinishLine)).GetComponent<FinishLine>().mat = mat;

		// uGUI canvas
		GameObject ui = Ui("UI", null);
		ui.tag = "UIObject";
		state.tabletGUI = ui;
		state.phoneGUI = Ui("PhoneUI", null);
		UI_MainMenuHandler mm = ui.AddComponent<UI_MainMenuHandler>();
		GameObject menu = Ui("MainMenu", ui.transform);
		mm.MainMenu_Base = menu;
		mm.menuButtons = Ui("MenuButtons", menu.transform);
		mm.eventButtonPrefab = UiButton("EventButton", prefabs, "");
		mm.loadingBar = Ui("LoadingBar", menu.transform, typeof(Image)).GetComponent<Image>();
		mm.loadingText = Txt("LoadingText", menu.transform);
		mm.loadingComments = Txt("LoadingComments", menu.transform);
		mm.loadingButton = Ui("LoadingButton", menu.transform, typeof(Image)).GetComponent<Image>();
		UI_DropDown_Historical hist = Ui("HistoricalList", menu.transform, typeof(UI_DropDown_Historical)).GetComponent<UI_DropDown_Historical>();
		hist.buttonPrefab = mm.eventButtonPrefab;
		GameObject prompt = UiButton("LiveRacePrompt", ui.transform, "New live race available");
		prompt.GetComponent<Button>().onClick.AddListener(mm.acceptLiveRace);
		prompt.SetActive(false);
		mm.liveRacePrompt = prompt;

		GameObject view = Ui("Viewer", ui.transform);
		mm.ViewerUI_Base = view;
		UI_LeaderBoard lb = Ui("LeaderBoard", ui.transform, typeof(UI_LeaderBoard)).GetComponent<UI_LeaderBoard>();
		lb.leaderboardEntry = LegendRow();
		UI_BaselineKey bk = Ui("BaselineKey", ui.transform, typeof(UI_ToggleMove), typeof(UI_BaselineKey)).GetComponent<UI_BaselineKey>();
		bk.header = Txt("Header", bk.transform);
		bk.message = Txt("Message", bk.transform);
		mm.legendToggle = lb.gameObject.AddComponent<UI_ToggleMove>();
		mm.settingsToggle = Ui("Settings", view.transform, typeof(UI_ToggleMove)).GetComponent<UI_ToggleMove>();
		mm.flyTimePanel = FlyTimePanel(ui.transform);
		TimeControls(view.transform);
		UI_TopBar top = Ui("TopBar", view.transform, typeof(UI_TopBar)).GetComponent<UI_TopBar>();
		top.titleBarTitle = Txt("Title", top.transform);
		top.raceTimeLabel = Txt("RaceTime", top.transform);
		UI_FleetClock fc = Ui("FleetClock", view.transform, typeof(UI_FleetClock)).GetComponent<UI_FleetClock>();
		fc.clockLabel = Txt("Clock", fc.transform);
		UI_LabelHandler lh = Ui("Labels", ui.transform, typeof(UI_LabelHandler)).GetComponent<UI_LabelHandler>();
		lh.labelPrefab = Label(typeof(UI_LabelBoat));
		lh.buoyLabelPrefab = Label(typeof(UI_LabelBuoy));
		UI_audioControlMaster au = Ui("Audio", view.transform, typeof(UI_audioControlMaster), typeof(UI_ToggleMove), typeof(CanvasGroup), typeof(ToggleGroup), typeof(Toggle)).GetComponent<UI_audioControlMaster>();
		au.buttonsBase = Ui("AudioButtons", au.transform);
		au.ourToggleGroup = au.GetComponent<ToggleGroup>();
		au.ourToggleMove = au.GetComponent<UI_ToggleMove>();
		au.audioButtonCanvas = au.GetComponent<CanvasGroup>();
		au.ourToggleButton = au.GetComponent<Toggle>();
		au.audioButtonPrefab = AudioButton();
		GameObject camBar = Ui("CameraButtons", view.transform, typeof(UI_CameraHandler));
		for (int i = 1; i <= 6; i++) Ui("Camera" + i, camBar.transform, typeof(UI_CameraButton)).GetComponent<UI_CameraButton>().camState = i;
		Ui("RaceList", view.transform, typeof(UI_DropDown_Races)).GetComponent<UI_DropDown_Races>().buttonPrefab = mm.eventButtonPrefab;
		UI_LegendValues[] toggles = new UI_LegendValues[0];

		// NGUI root
		NGUI();
		EngineHost.EndScene();
	}

	static GameObject Go(string name, Transform parent, params Type[] types)
	{
		GameObject g = new GameObject(name, types);
		if (parent != null) g.transform.SetParent(parent);
		return g;
	}

	static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		GameObject g = Go(name, parent, typeof(RectTransform));
		foreach (Type t in types) g.AddComponent(t);
		return g;
	}

	static Text Txt(string name, Transform parent, string text = "")
	{
		Text t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Img(string name, Transform parent)
	{
		return Ui(name, parent, typeof(Image)).GetComponent<Image>();
	}

	static GameObject UiButton(string name, Transform parent, string text)
	{
		GameObject b = Ui(name, parent, typeof(Image), typeof(Button));
		Txt("Text", b.transform, text);
		return b;
	}

	static GameObject TextureBank()
	{
		TextureController tc = Go("TextureBank", prefabs, typeof(TextureController)).GetComponent<TextureController>();
		tc.yachtEntries = new yachtEntry[0];
		tc.selectableYachts = new GameObject[0];
		tc.legendHeader = new Texture2D(1, 1);
		tc.prefab = Yacht();
		tc.buoyPrefab = Buoy();
		tc.windPrefab = Go("WindPoint", prefabs, typeof(WindPointController));
		return tc.gameObject;
	}

	static GameObject Yacht()
	{
		YachtController yc = Go("Yacht", prefabs, typeof(YachtController)).GetComponent<YachtController>();
		yc.frontMarkers = new GameObject[0];
		yc.trajMat = mat;
		yc.lineMat = mat;
		GameObject hull = Go("Hull", yc.transform, typeof(YachtAttitude), typeof(MeshFilter), typeof(MeshRenderer), typeof(HullTexture));
		hull.GetComponent<HullTexture>().ignores = new List<string>();
		yc.mastTip = Go("MastTip", hull.transform).transform;
		yc.mastTip.localPosition = new Vector3(0, 20, 0);
		Go("NameLabel", yc.mastTip, typeof(TextMesh), typeof(MeshRenderer), typeof(Fader), typeof(BoatLabelText));
		return yc.gameObject;
	}

	static GameObject Buoy()
	{
		BuoyController bc = Go("Buoy", prefabs, typeof(BuoyController), typeof(BuoyLayLines), typeof(LineRenderer), typeof(BuoyHalo)).GetComponent<BuoyController>();
		bc.buoyEntries = new buoyEntry[0];
		bc.sfLineMat = mat;
		bc.GetComponent<BuoyLayLines>().mat = mat;
		bc.GetComponent<BuoyHalo>().mat = mat;
		bc.buoyPrefab = Go("BuoyModel", prefabs, typeof(MeshFilter), typeof(MeshRenderer));
		bc.RCBoatPrefab = Go("CommitteeBoat", prefabs, typeof(MeshFilter), typeof(MeshRenderer));
		return bc.gameObject;
	}

	static GameObject RacePrefab()
	{
		GameObject r = Go("Race", prefabs, typeof(YachtRace), typeof(TimeController), typeof(Active));
		r.GetComponent<TimeController>().minTime = 100000f;
		return r;
	}

	static GameObject LegendRow()
	{
		UI_LegendValues v = Ui("LegendRow", prefabs, typeof(UI_LegendValues)).GetComponent<UI_LegendValues>();
		v.place = Txt("Place", v.transform);
		v.name = Txt("Name", v.transform);
		v.time = Txt("Time", v.transform);
		v.banner = Img("Banner", v.transform);
		return v.gameObject;
	}

	static GameObject Label(Type kind)
	{
		UI_Label l = (UI_Label)Ui(kind.Name, prefabs, typeof(CanvasGroup), kind).GetComponent(kind);
		l.name = Txt("Name", l.transform);
		UI_LabelBoat b = l as UI_LabelBoat;
		if (b != null)
		{
			b.speed = Txt("Speed", l.transform);
			b.colorTabs = new Image[0];
		}
		else
		{
			UI_LabelBuoy y = (UI_LabelBuoy)l;
			y.number = Txt("Number", l.transform);
			y.stem = Ui("Stem", l.transform);
		}
		return l.gameObject;
	}

	static GameObject AudioButton()
	{
		UI_audioControlButton b = Ui("AudioButton", prefabs, typeof(Toggle), typeof(UI_audioControlButton)).GetComponent<UI_audioControlButton>();
		b.labelText = Txt("Label", b.transform);
		b.colorTab = Img("Colour", b.transform);
		b.toggleTab = Img("Toggle", b.transform);
		b.commentaryIcon = Img("Commentary", b.transform);
		return b.gameObject;
	}

	static GameObject FlyTimePanel(Transform parent)
	{
		flyTimeControl f = Ui("FlyTimes", parent, typeof(flyTimeControl), typeof(CanvasGroup)).GetComponent<flyTimeControl>();
		f.flyTimeArea = Ui("FlyTimeArea", f.transform);
		f.flyTimeCanvas = f.GetComponent<CanvasGroup>();
		f.entryLeft = Ui("Left", f.flyTimeArea.transform, typeof(flyTimeItem)).GetComponent<flyTimeItem>();
		f.entryRight = Ui("Right", f.flyTimeArea.transform, typeof(flyTimeItem)).GetComponent<flyTimeItem>();
		f.gameObject.SetActive(false);
		return f.gameObject;
	}

	static void TimeControls(Transform parent)
	{
		UI_TimeControl tc = Ui("TimeControl", parent, typeof(UI_TimeControl)).GetComponent<UI_TimeControl>();
		tc.playButton = StateButton("Play", tc.transform, tc.setPlay);
		tc.stopButton = StateButton("Stop", tc.transform, tc.setStop);
		tc.fastForwardButton = StateButton("FastForward", tc.transform, tc.setFastForward);
		tc.fastRewindButton = StateButton("FastRewind", tc.transform, tc.setFastRewind);
		StateButton("StepForward", tc.transform, tc.stepForward);
		StateButton("StepBack", tc.transform, tc.stepBack);
		StateButton("Rewind", tc.transform, tc.rewind);
		StateButton("ToFinish", tc.transform, tc.toRaceFinish);
		StateButton("ToEnd", tc.transform, tc.end);
		UI_TimeSlider ts = Ui("TimeSlider", parent, typeof(UI_TimeSlider)).GetComponent<UI_TimeSlider>();
		ts.timeMarkerSystem = Ui("Markers", ts.transform);
		ts.timeMarkerBase = Ui("MarkerBase", ts.timeMarkerSystem.transform, typeof(HorizontalLayoutGroup));
		ts.timeMarker_Prefab = UiButton("TimeMarker", prefabs, "");
		ts.legMarker_Prefab = UiButton("LegMarker", prefabs, "");
		ts.timeMarkerArray = new GameObject[0];
		ts.timeSlider = Ui("Slider", ts.transform, typeof(Slider), typeof(UI_SelectHandler)).GetComponent<Slider>();
	}

	static UI_StateButton StateButton(string name, Transform parent, UnityEngine.Events.UnityAction call)
	{
		GameObject b = UiButton(name, parent, name);
		b.GetComponent<Button>().onClick.AddListener(call);
		UI_StateButton s = b.AddComponent<UI_StateButton>();
		s.buttonimg = b.GetComponent<Image>();
		return s;
	}

	static void NGUI()
	{
		GameObject root = Go("NGUI", null, typeof(UIRoot));
		root.tag = "NGUI";
		NGUI_MainMenuHandler mm = root.AddComponent<NGUI_MainMenuHandler>();
		mm.MainMenu_Base = Go("NGUIMainMenu", root.transform);
		mm.ViewerNGUI_Base = Go("NGUIViewer", root.transform);
		mm.menuButtons = Go("NGUIMenuButtons", mm.MainMenu_Base.transform);
		mm.loadingComments = Go("NGUILoadingComments", mm.MainMenu_Base.transform, typeof(UILabel)).GetComponent<UILabel>();
		mm.loadingButton = Go("NGUILoadingButton", mm.MainMenu_Base.transform, typeof(UISprite)).GetComponent<UISprite>();
		NGUILeaderBoard lb = Go("NGUILeaderBoard", root.transform, typeof(NGUILeaderBoard)).GetComponent<NGUILeaderBoard>();
		lb.ourGrid = Go("Grid", lb.transform, typeof(UIGrid)).GetComponent<UIGrid>();
		lb.timesCheckbox = Go("TimesCheckbox", lb.transform, typeof(UICheckbox)).GetComponent<UICheckbox>();
		lb.legendTitle = Go("LegendTitle", lb.transform, typeof(UITexture)).GetComponent<UITexture>();
		NGUI_LegendValues row = Go("NGUILegendRow", prefabs, typeof(NGUI_LegendValues)).GetComponent<NGUI_LegendValues>();
		row.labelOn = Go("LabelOn", row.transform);
		row.labelOff = Go("LabelOff", row.transform);
		lb.leaderboardEntry = row.gameObject;
		Go("NGUITimeControl", mm.ViewerNGUI_Base.transform, typeof(NGUI_TimeControl));
	}
}
