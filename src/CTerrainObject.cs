using System;
using System.Collections ;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CTerrainObject : MonoBehaviour, GLRenderer {
	
	// The transform offsets are for when the terrain is moved using the x,y coordinates
	public double mWorldOffsetX = 538800;
	public double mWorldOffsetY = 5602200;
	
	public bool AddMeshColliders;
	public string terrainIndex;
	public string terrainFolder;
	public bool hackVar = true;
	
	public Camera sceneCamara;

	////////////////////////////////////
	// advanced debug variables
	public int mQuadsLoaded = 0;
	public float mMeshLoadMilli = 0f;
	public float mTexCreateMilli = 0f;
	public float mJpgLoadMilli = 0f;
	/////////////////////////////////////
	
	// current pixel width
	public double mOneScreenPixelWidthA;
	public double mOneScreenPixelWidthB;		
	
	// terrain data that is read in the .txt file
	public int mLevels;
	public double mBaseTileWidthCM;
	public int mTileResolution;
	public double mLeft;
	public double mBot;
	public string mapgridName;
	public int mTreesLoaded = 0;
	public int mSubTreeBytes = 0;
	
	// loaded mesh limiting stuff
	const int MAX_LOADED_MESHES = 250;
	public int mFrameCount;
	List<CTerrainQuad> mQuadsWithMeshes;

	// heirarchy / culling stuff / memory stuff
	public CTerrainQuad mRoot= null;
	
	public Plane[] frustrumPlanes;
	
	// hgt lookup caching
	CTerrainQuad mLastHgtLookupQuad = null;

	public bool mDisableQuadLoading = false;
	
	public bool mLoadFromStartupParams = false;
	
	private Shader terrainShader;
	
	// functions
	IEnumerator Start(){
		
		if (!sceneCamara){
			sceneCamara = Camera.main;
		}
		
		mQuadsWithMeshes = new List<CTerrainQuad>();
		mQuadsWithMeshes.Capacity = MAX_LOADED_MESHES;
		
		// wait for world to be made
		while(FileLoadManager.Instance == null){
			yield return null;
		}
		
		// wait for RenderGL before submitting
		while(RenderGL.Instance == null){
			yield return null;
		}
		RenderGL.Instance.SubmitForRenderGL(this);
		
		// Wait for GlobalSettings to be ready
		while (GlobalSettings.Instance == null){
			yield return null;
		}
		// Get the terrain shader so LOD can be adjusted
		terrainShader = GlobalSettings.Instance.quadMaterial.shader;
		
		// Tell the global settings about this terrain
		GlobalSettings.Instance.TheTerrain = this;
		
		Initialize ( terrainIndex );
		
	}
	
	public void Initialize ( string index ) {
		terrainIndex = index;

		string delim = "\\/" ;
		// Keeps the folder including the trailing slash; with no slash, slashIdx is -1 and the
		// folder is empty.
		int slashIdx = terrainIndex.LastIndexOfAny(delim.ToCharArray());
		terrainFolder = terrainIndex.Substring( 0 , slashIdx + 1 );

		CreateCTerrainObject(terrainIndex);
	}
	
	void Update(){
		TerrainUpdate();
	}

	public void TerrainUpdate(){

		// keep track of frames
		mFrameCount ++;
		
		GlobalSettings.Instance.QuadsRenderedLastFrame = GlobalSettings.Instance.QuadsRenderedThisFrame;
		GlobalSettings.Instance.QuadsRenderedThisFrame = 0;
		
		// get frustrum planes for frustrum culling
		frustrumPlanes = GeometryUtility.CalculateFrustumPlanes(sceneCamara);
		
		// get screen pixel width at unit distance from camera, used to aid terrain seam comparisons 
		// and LOD
		int pixelHeightOfCam = UnityEngine.Screen.height;
		float camFovInRadians = sceneCamara.fieldOfView*Mathf.Deg2Rad;
		mOneScreenPixelWidthA = 0;
		// Tangent of half the vertical FOV over half the pixel height gives the world width of one
		// pixel at unit distance; 60 degrees on 1000 px gives about 0.00115.
		mOneScreenPixelWidthB =  Mathf.Tan(camFovInRadians*0.5f)/(pixelHeightOfCam*0.5f);

		// start laying out the tree..
		if ( mRoot != null ){
			// Reset before the tree walk so the quads' KeepTrack calls rebuild the maxima and
			// nearest distance for this frame only.
			maxHeightOfDrawnBoundingBoxes = 0f;
			quadNearestDistance = 1e5f;
			mRoot.QuadUpdate();
		}
	}
	
	public void CreateCTerrainObject ( string indexName ){
		FileLoadManager.Instance.GetFile(FileType.TERRAIN, indexName, CTerrainIndexLoaded, null );
	}
	
	void CTerrainIndexLoaded( WWW www, object dummyArgs ){
		
		if (www == null) {
			Debug.Log ("Something Went Wrong with loading");
		} else {
			// get the whole tree header stuff like base pixel width, resolution and left and bot
			string[] lines = www.text.Split('\n');

			foreach (string line in lines) { 
				// Lines with fewer than two tokens are skipped; a parse failure on one line is
				// logged and the remaining lines still apply.
				string[] tokens = System.Text.RegularExpressions.Regex.Split(line, @"\s+");
				if (tokens.Length < 2) {
					continue;
				}

				try {
					switch(tokens[0]){
						case "version":
							int version = Int32.Parse(tokens[1]);
							break;
						
						case "levels":
							mLevels = Int32.Parse(tokens[1]);
							break;
							
						case "baseTileWidthCentimetres":
							mBaseTileWidthCM = Double.Parse(tokens[1]);
							break;
							
						case "baseTilePixelWidth":
							mTileResolution = Int32.Parse(tokens[1]);
							break;
						
						case "mapGrid":
							mapgridName = tokens[1];
							break;
						
						case "botLeft":
							mLeft = Double.Parse(tokens[1]);
							mBot = Double.Parse(tokens[2]);
							break;
					}
				} catch (Exception ex) {
					Debug.Log (ex.Message);
					continue;
				}
			}

			// set up the root quad
			TerrainCallbackArgs args;
			args.tObj = this;
			args.parent = transform;
			args.quadRefIdx = 0;
			args.level = 0;
			args.cellX = 0;
			args.cellY = 0;
			
			// The root quad is always level 0, cell 0,0; children are requested through the same
			// path.
			RequestTerrainQuadLoad(args);
		}
	}
	
	public void RequestTerrainQuadLoad(TerrainCallbackArgs args){
		FileLoadManager.Instance.GetFile(FileType.TERRAIN, terrainFolder + CTerrainQuad.GenerateQuadFilename(args.level, args.cellX, args.cellY), TerrainQuadLoaded, args );
	}
	
	public void TerrainQuadLoaded(WWW www, System.Object data){
		if ( www != null ){
			TerrainCallbackArgs args = (TerrainCallbackArgs) data;

			// get the bytes out
			CTerrainQuad quad = ReadQuadTree( www.bytes, args.level, args.cellX, args.cellY, args.tObj, args.parent );
			quad.mActive = true;
			if ( args.level == 0 ) mRoot = quad; else args.parent.GetComponent<CTerrainQuad>().mChildren[args.quadRefIdx] = quad;
		}
	}
	
	public static CTerrainQuad ReadQuadTree(byte[] bytes, int level, int cellX, int cellY, CTerrainObject root, Transform parent){
		GameObject theGO;
		CTerrainQuad quad;
		int offset = 0;
		byte version;
		byte numChildren;
		int subTreeBytes;
		
		// Header layout: version byte, child count byte, then a 32-bit subtree size.
		version = bytes[offset++];
		numChildren = bytes[offset++];
		// offset += 4 evaluates to 6, so the size is read from bytes 6..9 and offset is left at 6
		// for CreateQuad.
		subTreeBytes = BitConverter.ToInt32(bytes, offset += 4);

		theGO = new GameObject(CTerrainQuad.GenerateQuadFilename(level, cellX, cellY));
		quad = theGO.AddComponent<CTerrainQuad>();

		theGO.layer = 8; 

		// pass the offset by reference so it advances after this call
		quad.CreateQuad(bytes, ref offset, numChildren, level, cellX, cellY, root);

		quad.transform.parent = parent;

		// stats
		root.mTreesLoaded ++;
		root.mSubTreeBytes += subTreeBytes;

		return quad;
	}
	
	public void GetCellOriginWidthAndMPP(int level, int cellX, int cellY, out double leftX, out double botY, out double width, out double mpp){
		// Level 0 covers 2^(mLevels-1) base tiles per side and the deepest level one; e.g. mLevels
		// 5 at level 2 gives a multiplier of 4.
		int multiplier = 1 << (mLevels-1-level);
		leftX = mLeft + cellX*multiplier*mBaseTileWidthCM/100;
		botY = mBot + cellY*multiplier*mBaseTileWidthCM/100;
		width = multiplier*mBaseTileWidthCM/100;
		// Metres per pixel: tile width in centimetres over pixel resolution, divided by 100.
		mpp = multiplier*mBaseTileWidthCM/mTileResolution/100;
	}
		
	public void DrawGL(){
		if ( mRoot != null ){
			// experimental GL bounding box drawing
			if ( GlobalSettings.Instance.drawBoundingBoxes ){
				GL.Color(Color.white);
				GL.Begin(GL.LINES);
					mRoot.DrawBoundingBox();
				GL.End();
			}

		}
	}
	
	public void DisableTerrainLoading ( bool lockItDown ){
		mDisableQuadLoading = lockItDown;
	}
	
	public void AddQuadToListOfLoadedQuads ( CTerrainQuad quad ){
		quad.mLastRendered = mFrameCount;
		// At the cap the quad rendered longest ago is evicted and its slot reused, so the list
		// never exceeds MAX_LOADED_MESHES.
		if ( mQuadsWithMeshes.Count >= MAX_LOADED_MESHES) {
			
			int quadIdx = 0;
			// Linear scan; ties keep the earliest index.
			for (int i = 1; i < mQuadsWithMeshes.Count; i ++ ) {
				if (mQuadsWithMeshes[i].mLastRendered < mQuadsWithMeshes[quadIdx].mLastRendered) {
					quadIdx = i;
				}
			}
			mQuadsWithMeshes[quadIdx].UnloadMeshAndTexture();
			mQuadsWithMeshes[quadIdx] = quad;
					
		} else {
			mQuadsWithMeshes.Add(quad);
		}
	}

	public void PointSampleHeight(ref Vector3 pt, ref int foundAtLevel){
		// try to use the same quad we used last time for faster lookups
		if ((mLastHgtLookupQuad == null) || !mLastHgtLookupQuad.InThisQuad2D(ref pt)){
			mLastHgtLookupQuad = mRoot;
		}
		
		mLastHgtLookupQuad = mLastHgtLookupQuad.PointSampleHeight(ref pt, ref foundAtLevel);
	}

	public float RoughTerrainHeight ( Vector3 pt ){
		if ( mRoot ){
			return mRoot.RoughTerrainHeight(pt);
		} else {
			return 0;
		}
	}
	
	public float maxHeightOfDrawnBoundingBoxes = 1e5f;
	float quadNearestDistance = 1e5f;

	public void KeepTrackOfMaxHeight ( float myHgt ){
		if ( myHgt > maxHeightOfDrawnBoundingBoxes ){
			maxHeightOfDrawnBoundingBoxes = myHgt;
		}
	}

	public float GetMaxHeightOfDrawnQuads ( ){
		return maxHeightOfDrawnBoundingBoxes; 
	}
	
	public void KeepTrackOfNearestDistance ( Bounds bb) {
		
		Vector3 pt = sceneCamara.transform.position;
		// Clamps the camera position onto the box, giving the box point nearest the camera.
		for (int i = 0; i < 3; i++) {
			if (pt[i] < bb.min[i]) {
				pt[i] = bb.min[i];
			}
			if (pt[i] > bb.max[i]) {
				pt[i] = bb.max[i];
			}
		}
		Vector3 ptDir = pt - sceneCamara.transform.position;
		float forwardDist = Vector3.Dot(ptDir, sceneCamara.transform.forward);
		bool inFront = false;
		if (forwardDist < 0.0f) {
			inFront = true;
		} else if ((forwardDist > 0.0f) && (!frustrumPlanes[2].GetSide(pt))) {
			inFront = true;
		}
		if (inFront) {
			// keep whichever is closest of pt or the intersection of the quad with the front frustrum plane
			float[] dists = new float[4];
			Vector3[] corners = new Vector3[4];
			corners[0].Set(bb.min.x, bb.max.y, bb.min.z);
			dists[0] = frustrumPlanes[2].GetDistanceToPoint(corners[0]);
			corners[1].Set(bb.max.x, bb.max.y, bb.min.z);
			dists[1] = frustrumPlanes[2].GetDistanceToPoint(corners[1]);
			corners[2].Set(bb.max.x, bb.max.y, bb.max.z);
			dists[2] = frustrumPlanes[2].GetDistanceToPoint(corners[2]);
			corners[3].Set(bb.min.x, bb.max.y, bb.max.z);
			dists[3] = frustrumPlanes[2].GetDistanceToPoint(corners[3]);
			
			// Among box top-edge crossings of that plane, the smallest forward distance wins; with
			// no crossing it stays -1 and is ignored below.
			forwardDist = -1.0f;
			for (int i = 0; i < 4; i++) {
				int j = (i + 1) % 4;
				if (dists[i] * dists[j] <= 0.0f) {
					float s = (0.0f - dists[i]) / (dists[j] - dists[i]);
					pt = Vector3.Lerp(corners[i], corners[j], s);
					
					pt -= sceneCamara.transform.position;
					s = Vector3.Dot(pt, sceneCamara.transform.forward);
					if ((forwardDist < 0.0f) || (s < forwardDist)) {
						forwardDist = s;
					}
				}
			}
		}
		// Only non-negative distances count, so boxes wholly behind the camera never lower the
		// nearest value.
		if ((forwardDist >= 0.0f) && (forwardDist < quadNearestDistance)) {
			quadNearestDistance = forwardDist;
		}
	}
	
	public float GetNearClipOfDrawnQuads() {
		return quadNearestDistance;
	}

	// Needed for LOD / Draw/Collide stuff
	// Asks for a shader LOD, responds with current set LOD
	// sending a smaller number increases the detail terrain can show
	// Returns a negative number if it can't be set
	public int RequestShaderLOD(int lod)
	{
		// See if terrain is ready to be thrown into LOD
		if (terrainShader)
		{
			// Save previous lod, then try to set a new one
			int prevLod = terrainShader.maximumLOD;
			// Only lowers the LOD, or sets it when either value is negative, so the most detailed
			// request wins; the previous value is returned.
			if ((prevLod < 0) || (lod < 0) || (lod < prevLod))
			{
				terrainShader.maximumLOD = lod;
			}
			return prevLod;
		}
		else
		{
			return -1;
		}
	}
}
