/*
 * Builds a render texture of each queued yacht's patch layout, one yacht at a time, and keeps
 * time-ordered penalty records for lookups. addYachtCall queues yachts and setXMLData supplies the
 * XML. LateUpdate starts boatTexFromXML whenever no build is running and the queue is not empty.
 * That coroutine lays out text and plane patches as children of this object and renders them
 * through captureCam into a new RenderTexture passed to the yacht. It then destroys the patches
 * and dequeues. processAsset writes the current children back out in the same XML layout, and
 * PenaltiesArray answers count and interpolated penalty queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PatchImport : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so when several instances exist the last one to wake is the one returned.
	/// </summary>
	private static PatchImport instance = null;
  public static PatchImport Instance { get { return instance; } }
	
	public Camera captureCam;
	public bool bGenerateTex;
	public TextAsset importFile;
  public GameObject textPrefab;
  public GameObject planePrefab;
  private bool bHasData = true;
  public Texture2D[] boatTextures;
  private GameObject[] patches;
  public int imageSquare = 1024;
	public RenderTexture capturedBackground;
	
	public bool bProcessAssets;

  private bool bApplicationFocus = true;

  private string xmlData;
  private StateController stateLink;
  private RenderTexture newBoatTex;
  /// <summary>
  /// The yacht at the head stays queued while its texture is built and is removed only at the end
  /// of boatTexFromXML, so Peek there always sees the yacht being processed.
  /// </summary>
  private System.Collections.Generic.Queue<yachtTarget> textureQueue = new System.Collections.Generic.Queue<yachtTarget>();
  private yachtTarget boatToRender;
  private bool bNeedRender;
  private string currentImage;
  private WWW newTexWWW;
  /// <summary>
  /// The textures made for this boat's PNG patches, destroyed with the patches.
  /// </summary>
  private List<Texture2D> patchTextures = new List<Texture2D>();
  /// <summary>
  /// Labels longer than this are cut to trimLength - 2 characters plus "...", so a shown label is
  /// at most 13 characters long.
  /// </summary>
  private int trimLength = 14;

  /// <summary>
  /// raceID and queueMax track the active race; queueMax is the largest queue length seen in that
  /// race and is the denominator of the loading progress.
  /// </summary>
  protected int raceID = -1;
  protected int queueMax = -1;

  // Use this for initialization
  void Awake ()
  {
    instance = this;
	}
  IEnumerator Start()
  {
    // Polls once per frame until an object tagged Engine exists; stateLink stays null until then,
    // and it is needed for PNG patch paths.
    while (!GameObject.FindWithTag("Engine"))
      yield return null;

    stateLink = GameObject.FindWithTag("Engine").GetComponent<StateController>();
    yield return null;
  }
	
	// Update is called once per frame
	void Update () {
		
	}

  void LateUpdate()
  {
    // boatTexFromXML sets bGenerateTex before its first yield, so only one build runs at a time;
    // the next one starts on a later frame after the flag clears.
    if (!bGenerateTex && textureQueue.Count > 0)
    {
      StartCoroutine(boatTexFromXML(planePrefab, textPrefab));
    }
  }

  /// <summary>
  /// When the player opens and closes the application, tell this script
  /// to stop trying to render to the texture, if the app is out of focus
  /// </summary>
  /// <returns></returns>
  bool bShouldRender()
  {
    // Only on the OSX web player does losing focus hold back rendering; every other platform
    // renders at once.
    if (Application.platform == RuntimePlatform.OSXWebPlayer)
      return bApplicationFocus;
    else
      return true;
  }

  void OnApplicationFocus(bool focusStatus)
  {
    bApplicationFocus = focusStatus;
  }

  /// <summary>
  /// Renders once into whatever target captureCam has, then detaches it and destroys the current
  /// patch objects and their loaded textures.
  /// </summary>
  void takeTextureRender()
  {
    captureCam.GetComponent<Camera>().Render();
    captureCam.GetComponent<Camera>().targetTexture = null;

    RenderTexture.active = null;
    foreach (GameObject obj in patches)
      Destroy(obj.gameObject);
    foreach (Texture2D tex in patchTextures)
      Destroy(tex);
    patchTextures.Clear();
  }

  /// <summary>
  /// Queues a yacht for texture generation; a new active race id resets queueMax so progress is
  /// measured against the new race only.
  /// </summary>
  public void addYachtCall(YachtController thisYacht, int thisTeam)
  {
    yachtTarget newYacht = new yachtTarget();
    newYacht.thisController = thisYacht;
    newYacht.thisNumber = thisTeam;

    if (StateController.Instance.getActiveYachtRace() != null)
    {
      if (StateController.Instance.getActiveYachtRace().ID != raceID)
      {
        raceID = StateController.Instance.getActiveYachtRace().ID;
        queueMax = -1;
      }
    }

    textureQueue.Enqueue(newYacht);
    // Example: three yachts queued in a new race give queueMax 3, and it stays 3 as they are
    // dequeued.
    queueMax = Mathf.Max(queueMax, textureQueue.Count);
  }

  public void setXMLData(string newData)
  {
    xmlData = newData;
    Debug.Log("Recieved Data");
  }

  public IEnumerator boatTexFromXML(GameObject basePlane, GameObject textObject)
  {
    // Peek rather than Dequeue, because the head must stay queued until the build finishes.
    yachtTarget thisBoat = textureQueue.Peek();
    bGenerateTex = true;
    if (capturedBackground)
      Destroy(capturedBackground);
    capturedBackground = new RenderTexture(imageSquare, imageSquare, 24);

    XMLParser parser = new XMLParser();
    // Waits, one frame at a time, until setXMLData has supplied the XML.
    while (xmlData == null)
      yield return null;

    XMLNode xml = parser.Parse(xmlData);
    XMLNode boats = xml.GetNode("boats>0");
    XMLNodeList boatList = boats.GetNodeList("boat");

    boatTextures = new Texture2D[boatList.Count];
    int i = 0;
    XMLNode boatTex = null;

    // The loop does not stop at a match, so when several boats share a number the last one wins;
    // numbers are compared as floats, and a missing or unparsable number reads as 0.
    foreach (XMLNode node in boatList)
    {
      float numberBoat;
      float.TryParse(node.GetValue("@number"), out numberBoat);
      if (Mathf.Approximately(numberBoat, thisBoat.thisNumber))
        boatTex = node;
    }

    if (boatTex != null)
    {
      // Handle any obnoxiously long legend names
      yield return null;

      string legendName = boatTex.GetValue("@label");
      
      Debug.Log(legendName);
      Debug.Log(boatTex.GetValue("@name"));
      // A missing label logs the node and leaves an empty label for the length check below.
      try
      {
          int labelLength = legendName.Length;
      }
      catch
      {
          Debug.Log(boatTex);
          legendName = string.Empty;
      }
      
      // Example: a 20-character label keeps its first 12 characters and becomes those plus "...",
      // 15 characters in all.
      if (legendName.Length > trimLength)
      {
        string displayName = string.Empty;

        for (int r = 0; r < trimLength - 2; r++)
          displayName += legendName[r];

        legendName = displayName + "...";
      }

      thisBoat.thisController.teamLabel = legendName;
      thisBoat.thisController.teamName = boatTex.GetValue("@name");
      // The hover text keeps the full untrimmed label.
      thisBoat.thisController.legendHover = boatTex.GetValue("@label");
      thisBoat.thisController.flag = "flag_" + boatTex.GetValue("@country");

      XMLNodeList patchList = boatTex.GetNodeList("patch");
      patches = new GameObject[patchList.Count];

      i = 0;
      foreach (XMLNode thisPatch in patchList)
      {
        // A patch with text becomes a TextMesh; a patch with empty text becomes a textured plane.
        if (thisPatch.GetValue("@text") != string.Empty)
        {
          GameObject obj = Instantiate(textObject, gameObject.transform.position, gameObject.transform.rotation) as GameObject;

          obj.GetComponent<TextMesh>().text = thisPatch.GetValue("@text");
          obj.GetComponent<Renderer>().material.SetColor("_Color", getXMLColor(thisPatch));
          obj.transform.parent = gameObject.transform;
          // x and y in 0..1 map to local -2.5..2.5; e.g. x = 0.2 gives (0.5 - 0.2) * 5 = 1.5. Text
          // sits at height 2, above the planes at height 1.
          obj.transform.localPosition = new Vector3((0.5f - getXMLFloat(thisPatch, "@x")) * 5f, 2f, (getXMLFloat(thisPatch, "@y") - 0.5f) * 5f);
          obj.transform.localEulerAngles = new Vector3(90, (getXMLFloat(thisPatch, "@rot")) + 180f, 0);
          // Width and height are negated, which mirrors the text on both axes alongside the extra
          // 180 degrees of rotation.
          obj.transform.localScale = new Vector3(-getXMLFloat(thisPatch, "@width"), -getXMLFloat(thisPatch, "@height"), 1f);
          patches[i] = obj;
        }
        else
        {
          GameObject newPatch = Instantiate(basePlane, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
          newPatch.transform.parent = gameObject.transform;
          newPatch.transform.localPosition = new Vector3((0.5f - getXMLFloat(thisPatch, "@x")) * 5f, 1, (getXMLFloat(thisPatch, "@y") - 0.5f) * 5f);
          newPatch.transform.localScale = new Vector3(getXMLFloat(thisPatch, "@width"), 1, getXMLFloat(thisPatch, "@height"));
          newPatch.transform.localEulerAngles = new Vector3(0, getXMLFloat(thisPatch, "@rot"), 0);

          string texName = thisPatch.GetValue("@tex");

          // PNG names are downloaded from the race directory's PatchTextures folder; any other
          // name is looked up in TextureManager and tinted with the patch colour.
          if (texName.Contains(".png") || texName.Contains(".PNG"))
          {
            // When a patch names the same file as the previous download, the finished WWW request
            // is reused instead of fetching again.
            if (currentImage != thisPatch.GetValue("@tex"))
            {
              newTexWWW = new WWW(FileLoadManager.Instance.FormDownLoadFileString(stateLink.getRaceDir() + "/PatchTextures/" + thisPatch.GetValue("@tex").ToString(), true));
              currentImage = thisPatch.GetValue("@tex");
            }

            // Yielding the WWW suspends until the download completes or fails.
            yield return newTexWWW;

            yield return null;
            if (newTexWWW.error != null)
              Debug.Log("Texture File Load Error: " + newTexWWW.error);
            else
            {
              // Each PNG patch gets its own texture, kept in patchTextures so it is destroyed
              // together with the patches after the render.
              Texture2D texture = new Texture2D(imageSquare, imageSquare, TextureFormat.RGBA32, false);
              patchTextures.Add(texture);
              newTexWWW.LoadImageIntoTexture(texture);
              texture.anisoLevel = 9;
              texture.filterMode = FilterMode.Bilinear;
              newPatch.GetComponent<Renderer>().material.mainTexture = texture;
            }
          }
          else
          {
            newPatch.GetComponent<Renderer>().material.mainTexture = TextureManager.Instance.getTexture(thisPatch.GetValue("@tex"));
            newPatch.GetComponent<Renderer>().material.SetColor("_Color", getXMLColor(thisPatch));
          }

          patches[i] = newPatch;
        }

        i++;
      }

      yield return null;

      // A fresh RenderTexture per yacht; it is broadcast to the yacht's hierarchy and not released
      // here.
      newBoatTex = new RenderTexture(imageSquare, imageSquare, 24);
      newBoatTex.anisoLevel = 9;
      newBoatTex.filterMode = FilterMode.Bilinear;

      if (thisBoat.thisController)
      {
        thisBoat.thisController.BroadcastMessage("setYachtRenderTexture", newBoatTex, SendMessageOptions.DontRequireReceiver);
      }

      captureCam.GetComponent<Camera>().targetTexture = newBoatTex;
      yield return null;
      // Rendering waits while bShouldRender is false, so the build stalls while the web player is
      // out of focus.
      while (!bShouldRender())
        yield return null;
      captureCam.GetComponent<Camera>().Render();
      yield return null;
      
      captureCam.GetComponent<Camera>().targetTexture = null;

      RenderTexture.active = null;

      // Clears the layout so the next yacht starts from an empty set of children.
      foreach (GameObject obj in patches)
        Destroy(obj.gameObject);
      foreach (Texture2D tex in patchTextures)
        Destroy(tex);
      patchTextures.Clear();
    }

    // Dequeued even when no boat node matched, so an unknown number does not block the queue.
    textureQueue.Dequeue();
    // Example: queueMax 4 and 3 left after dequeue give (4 - 3) / 4 = 0.25 progress.
    UI_MainMenuHandler.Instance.setLoadingDetails("Loading Boats...", (float)(queueMax - textureQueue.Count) / (float)queueMax);

    bGenerateTex = false;
    yield return null;
  }

  private Texture2D getTexture(string texName)
  {
    return GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
  }

  /// <summary>
  /// Reads r, g, b and a, with a missing or unparsable channel read as 0.
  /// </summary>
  private Color getXMLColor(XMLNode thisNode)
  {
    if (thisNode == null)
      Debug.Log("No Node!");

    float xVal;
    float.TryParse(thisNode.GetValue("@r"), out xVal);

    float yVal;
    float.TryParse(thisNode.GetValue("@g"), out yVal);

    float zVal;
    float.TryParse(thisNode.GetValue("@b"), out zVal);

    float wVal;
    float.TryParse(thisNode.GetValue("@a"), out wVal);

    // If any channel exceeds 1 all four are read as 0..255; e.g. 255, 128, 0, 255 give (1, about
    // 0.502, 0, 1). Otherwise they are used as 0..1 values.
    if (xVal > 1f || yVal > 1f || zVal > 1f || wVal > 1f)
      return new Color(xVal / 255f, yVal / 255f, zVal / 255f, wVal / 255f);
    else
      return new Color(xVal, yVal, zVal, wVal);
  }

  private Vector4 getXMLVector4(XMLNode thisNode)
  {
    float xVal;
    float.TryParse(thisNode.GetValue("@x"), out xVal);

    float yVal;
    float.TryParse(thisNode.GetValue("@y"), out yVal);

    float zVal;
    float.TryParse(thisNode.GetValue("@z"), out zVal);

    float wVal;
    float.TryParse(thisNode.GetValue("@w"), out wVal);

    return new Vector4(xVal, yVal, zVal, wVal);
  }

  private Vector3 getXMLVector3(XMLNode thisNode)
  {
    float xVal;
    float.TryParse(thisNode.GetValue("@x"), out xVal);

    float yVal;
    float.TryParse(thisNode.GetValue("@y"), out yVal);

    float zVal;
    float.TryParse(thisNode.GetValue("@z"), out zVal);

    return new Vector3(xVal, yVal, zVal);
  }

  /// <summary>
  /// A missing or unparsable attribute yields 0.
  /// </summary>
  private float getXMLFloat(XMLNode thisNode, string thisValue)
  {
    float xVal;
    float.TryParse(thisNode.GetValue(thisValue), out xVal);

    return xVal;
  }

	/// <summary>
	/// Writes this object's children as a boats XML block, so a layout arranged by hand can be
	/// reloaded by boatTexFromXML.
	/// </summary>
	void processAsset()
	{
		bProcessAssets = false;
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, "PatchExport.txt");
		
    // Opened for appending, so each call adds another boats block to PatchExport.txt.
    using (System.IO.StreamWriter file = new System.IO.StreamWriter(path, true))
		{
      file.WriteLine("<boats>");
      file.WriteLine("\t<boat basetexture=\"" + GetComponent<Renderer>().sharedMaterial.mainTexture.name + ".png\" name=\"boatName\" number=\"0\" >");

			foreach (Transform child in transform)
			{
        string patchString = "\t\t<patch name=\"" + child.gameObject.name + "\" ";

        if (child.gameObject.GetComponent<TextMesh>())
        {
          patchString += "tex=\"\" text=\"" + child.gameObject.GetComponent<TextMesh>().text + "\"";
        }
        else
        {
          patchString += "tex=\"" + child.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture.name + ".png\" text=\"\"";
        }

        if (child.gameObject.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
        {
          Color matColor = child.gameObject.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");

          patchString += " r=\"" + matColor[0] + "\" g=\"" + matColor[1] + "\" b=\"" + matColor[2] + "\" a=\"" + matColor[3] + "\"";
        }
        else
          patchString += " r=\"1\" g=\"1\" b=\"1\" a=\"1\"";

        

        // The inverse of the load mapping: a local x of 1.5 gives 0.5 - 1.5 / 5 = 0.20. Width and
        // height come from the plane's x and z scale.
        patchString += " x=\"" + (0.5f - (child.localPosition[0] / 5)).ToString("F2") + "\" y=\"" + (0.5 + (child.localPosition[2] / 5)).ToString("F2") + "\" rot=\"" + child.localEulerAngles[1].ToString("F2") + "\" width=\"" + child.localScale[0].ToString("F2") + "\" height=\"" + child.localScale[2].ToString("F2") + "\" />";
        file.WriteLine(patchString);
			}

      file.WriteLine("\t</boat>");
      file.WriteLine("</boats>");
		}

		bProcessAssets = false;
	}
}

/// <summary>
/// Penalty history of one yacht; the cursor and change-detection lookups expect entries added in
/// ascending timePen.
/// </summary>
public class PenaltiesArray
{

  /// <summary>
  /// Search cursor kept between calls to GetInterpolatedPenaltyAtTime, so steadily advancing times
  /// need only short scans.
  /// </summary>
  int idx;
  List<Penalty> penList = new List<Penalty>();
  /// <summary>
  /// Result of the previous GetCountAtTimeLV call, used to report only changes.
  /// </summary>
  int lastRet = -1;

  public List<Penalty> PenList
  {
    get
    {
      return penList;
    }
  }
  public int Count
  {
    get
    {
      return penList.Count;
    }
  }
  
  //Add a penalty to the list but replace any other with the same time.
  public void AddPenalty(Penalty pen)
  {
    // An entry with the same time is updated in place with the new number instead of being
    // duplicated.
    foreach(Penalty penal in penList)
    {
        if(pen.timePen == penal.timePen)
        {
            penal.number = pen.number;
            return;
        }
    }

    penList.Add(pen);
  }

  /// <summary>
  /// Takes the number of the last entry, in list order, earlier than t, or 0 if none is. Returns -1
  /// when that equals the previous call's result, so repeated calls report only changes: times 5
  /// and 10 with numbers 1 and 2, queried at 7 then 8, give 1 then -1.
  /// </summary>
  public int GetCountAtTimeLV(float t)
  {
    int ret = 0;
    foreach (Penalty p in penList)
    {
      if (p.timePen < t)
        ret = p.number;
    }
    if (ret == lastRet)
    {
      ret = -1;
    }
    else
    {
      lastRet = ret;
    }
    return ret;
  }

  /// <summary>
  /// With no entries penalty becomes null; with one entry, or a time past the last, it is replaced
  /// by that list entry itself. Otherwise the fields of the passed-in object are overwritten, so it
  /// must not be null.
  /// </summary>
  public void GetInterpolatedPenaltyAtTime(float time, ref Penalty penalty)
  {
      if (penList.Count == 0)
          penalty = null;
      else if (penList.Count == 1)
          penalty = penList[0];
      else if (time > penList[penList.Count - 1].timePen)
          penalty = penList[penList.Count - 1];
      else
      {
          while (idx < penList.Count - 2 && time > penList[idx + 1].timePen) idx++;
          while (idx > 0 && time < penList[idx].timePen) idx--;

          // Fraction between the two bracketing entries; with times 10 and 20 a time of 15 gives k
          // = 0.5, and times before the first clamp to 0.
          float k = Mathf.Clamp((time - penList[idx].timePen) / (penList[idx + 1].timePen - penList[idx].timePen), 0, 1);

          // Number and type come from the later entry unless k reaches 1; angle is lerped along
          // the shortest turn and distance linearly.
          penalty.number = (k == 1 ? penList[idx].number : penList[idx + 1].number);
          penalty.type = (k == 1 ? penList[idx].type : penList[idx + 1].type);
          penalty.angle = Mathf.LerpAngle(penList[idx].angle, penList[idx + 1].angle, k);
          penalty.distance = Mathf.Lerp(penList[idx].distance, penList[idx + 1].distance, k);
      }
  }

  /// <summary>
  /// Same count as GetCountAtTimeLV but without change detection, so the same value can be returned
  /// on every call.
  /// </summary>
  public int GetCountAtTimeMIROVIA(float t)
  {
    int ret = 0;
    foreach (Penalty p in penList)
    {
        if (p.timePen < t)
            ret = p.number;
    }

    return ret;
  }
}

/// <summary>
/// One penalty record: a count at a time, with a type and the distance and bearing used to draw it.
/// </summary>
[System.Serializable]
public class Penalty
{
  public int number;
  public float timePen;
  public int type;
  public float distance;
    public float angle;

  //Constructor
  public Penalty() { }
  public Penalty(int num, float t)
  {
    number = num;
    timePen = t;
  }
  public Penalty(int num, float t, int type)
  {
    number = num;
    timePen = t;
    this.type = type;
   }
  public Penalty(int num, float t, int type, float dist, float angle)
  {
      this.number = num;
      this.timePen = t;
      this.type = type;
      this.distance = dist;
      this.angle = angle;
  }
};
