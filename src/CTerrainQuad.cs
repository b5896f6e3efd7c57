using System;
using UnityEngine;

/// <summary>
/// One quad of CTerrainObject's quad tree: a square cell with a height grid and a texture, drawn
/// while in view and refined into its four children when the view is close enough.
///
/// Quad file, named by GenerateQuadFilename ("level_cellX_cellY.quad") beside the terrain index,
/// numbers little-endian:
///   byte     version (1)
///   byte     child count of the first quad: 0, or 4 when its children's records follow in this file
///   int32    bytes in this subtree (a statistic only)
///   quad record:
///     int32    n, grid vertices a side (2 or more)
///     float32  n*n heights in metres, rows from the south edge northwards, each row west to east,
///              spread evenly over the cell that GetCellOriginWidthAndMPP gives
///     int32    m, image bytes
///     m bytes  the cell's texture, PNG or JPEG, north at the top
///     per child (south-west, south-east, north-west, north-east): byte child count, quad record
/// A quad whose children are not in its file asks for their files when the view is close, down to
/// level mLevels - 1. Cell x and y count east and north from the botLeft of the index.
/// </summary>
public class CTerrainQuad : MonoBehaviour {

	public bool mActive;
	public int mLastRendered;
	public CTerrainQuad[] mChildren = new CTerrainQuad[4];

	CTerrainObject mTerrain;
	int mLevel, mCellX, mCellY, mGrid;
	float mLeft, mBot, mWidth;
	double mMPP;
	float[] mHeights;
	byte[] mImage;
	Bounds mBounds;
	bool mChildrenRequested;
	Mesh mMesh;
	Texture2D mTexture;
	Material mMaterial;

	public static string GenerateQuadFilename(int level, int cellX, int cellY){
		return level + "_" + cellX + "_" + cellY + ".quad";
	}

	public void CreateQuad(byte[] bytes, ref int offset, byte numChildren, int level, int cellX, int cellY, CTerrainObject root){
		mTerrain = root;
		mLevel = level;
		mCellX = cellX;
		mCellY = cellY;
		double left, bot, width;
		root.GetCellOriginWidthAndMPP(level, cellX, cellY, out left, out bot, out width, out mMPP);
		mLeft = (float)(left - root.mWorldOffsetX);
		mBot = (float)(bot - root.mWorldOffsetY);
		mWidth = (float)width;

		mGrid = BitConverter.ToInt32(bytes, offset);
		offset += 4;
		mHeights = new float[mGrid * mGrid];
		Buffer.BlockCopy(bytes, offset, mHeights, 0, mHeights.Length * 4);
		offset += mHeights.Length * 4;
		float lo = mHeights[0], hi = mHeights[0];
		foreach (float h in mHeights){
			lo = Mathf.Min(lo, h);
			hi = Mathf.Max(hi, h);
		}
		mBounds = new Bounds(new Vector3(mLeft + mWidth / 2, (lo + hi) / 2, mBot + mWidth / 2), new Vector3(mWidth, hi - lo, mWidth));

		mImage = new byte[BitConverter.ToInt32(bytes, offset)];
		offset += 4;
		Array.Copy(bytes, offset, mImage, 0, mImage.Length);
		offset += mImage.Length;

		for (int i = 0; i < numChildren; i++){
			byte childChildren = bytes[offset++];
			int cx = cellX * 2 + (i & 1), cy = cellY * 2 + (i >> 1);
			GameObject go = new GameObject(GenerateQuadFilename(level + 1, cx, cy));
			go.layer = gameObject.layer;
			go.transform.parent = transform;
			mChildren[i] = go.AddComponent<CTerrainQuad>();
			mChildren[i].CreateQuad(bytes, ref offset, childChildren, level + 1, cx, cy, root);
			mChildren[i].mActive = true;
		}
	}

	/// <summary>
	/// Refines while a texel of this level is wider than a screen pixel at the box's nearest point.
	/// </summary>
	public void QuadUpdate(){
		if (!mActive || !InView())
			return;
		Vector3 eye = mTerrain.sceneCamara.transform.position;
		float dist = Vector3.Distance(eye, Vector3.Max(mBounds.min, Vector3.Min(mBounds.max, eye)));
		if (mLevel < mTerrain.mLevels - 1 && mMPP > mTerrain.mOneScreenPixelWidthA + dist * mTerrain.mOneScreenPixelWidthB){
			if (ChildrenReady()){
				foreach (CTerrainQuad child in mChildren)
					child.QuadUpdate();
				return;
			}
			if (!mChildrenRequested && !mTerrain.mDisableQuadLoading){
				mChildrenRequested = true;
				for (int i = 0; i < 4; i++){
					TerrainCallbackArgs args;
					args.tObj = mTerrain;
					args.parent = transform;
					args.quadRefIdx = i;
					args.level = mLevel + 1;
					args.cellX = mCellX * 2 + (i & 1);
					args.cellY = mCellY * 2 + (i >> 1);
					mTerrain.RequestTerrainQuadLoad(args);
				}
			}
		}
		Draw();
	}

	bool ChildrenReady(){
		foreach (CTerrainQuad child in mChildren)
			if (!child || !child.mActive)
				return false;
		return true;
	}

	/// <summary>
	/// Out of view when all eight corners of the box lie behind one frustum plane.
	/// </summary>
	bool InView(){
		foreach (Plane p in mTerrain.frustrumPlanes){
			bool inside = false;
			for (int i = 0; i < 8; i++)
				inside |= p.GetSide(Corner(i));
			if (!inside)
				return false;
		}
		return true;
	}

	Vector3 Corner(int i){
		return new Vector3((i & 1) == 0 ? mBounds.min.x : mBounds.max.x, (i & 2) == 0 ? mBounds.min.y : mBounds.max.y, (i & 4) == 0 ? mBounds.min.z : mBounds.max.z);
	}

	/// <summary>
	/// The mesh and texture are built when first drawn and again after UnloadMeshAndTexture.
	/// </summary>
	void Draw(){
		if (mMesh == null){
			Vector3[] verts = new Vector3[mGrid * mGrid];
			Vector2[] uvs = new Vector2[verts.Length];
			int[] tris = new int[(mGrid - 1) * (mGrid - 1) * 6];
			float step = mWidth / (mGrid - 1);
			int t = 0;
			for (int r = 0; r < mGrid; r++){
				for (int c = 0; c < mGrid; c++){
					int a = r * mGrid + c;
					verts[a] = new Vector3(mLeft + c * step, mHeights[a], mBot + r * step);
					uvs[a] = new Vector2((float)c / (mGrid - 1), (float)r / (mGrid - 1));
					if (r < mGrid - 1 && c < mGrid - 1){
						tris[t++] = a; tris[t++] = a + mGrid; tris[t++] = a + 1;
						tris[t++] = a + 1; tris[t++] = a + mGrid; tris[t++] = a + mGrid + 1;
					}
				}
			}
			mMesh = new Mesh();
			mMesh.vertices = verts;
			mMesh.uv = uvs;
			mMesh.triangles = tris;
			mMesh.RecalculateNormals();
			mMesh.RecalculateBounds();
			mTexture = new Texture2D(2, 2);
			mTexture.LoadImage(mImage);
			mMaterial = GlobalSettings.Instance.QuadMaterialInstance;
			mMaterial.mainTexture = mTexture;
			mTerrain.AddQuadToListOfLoadedQuads(this);
		}
		mLastRendered = mTerrain.mFrameCount;
		Graphics.DrawMesh(mMesh, Vector3.zero, Quaternion.identity, mMaterial, gameObject.layer, mTerrain.sceneCamara);
		GlobalSettings.Instance.QuadsRenderedThisFrame++;
		mTerrain.KeepTrackOfMaxHeight(mBounds.max.y);
		mTerrain.KeepTrackOfNearestDistance(mBounds);
	}

	public void UnloadMeshAndTexture(){
		Destroy(mMesh);
		Destroy(mTexture);
		Destroy(mMaterial);
		mMesh = null;
	}

	/// <summary>
	/// Draws the edges of the boxes of the quads drawn this frame, inside the caller's GL.LINES.
	/// </summary>
	public void DrawBoundingBox(){
		if (mLastRendered == mTerrain.mFrameCount){
			for (int i = 0; i < 8; i++){
				for (int bit = 1; bit < 8; bit <<= 1){
					if ((i & bit) == 0){
						GL.Vertex(Corner(i));
						GL.Vertex(Corner(i | bit));
					}
				}
			}
		}
		foreach (CTerrainQuad child in mChildren)
			if (child)
				child.DrawBoundingBox();
	}

	public bool InThisQuad2D(ref Vector3 pt){
		return pt.x >= mLeft && pt.x <= mLeft + mWidth && pt.z >= mBot && pt.z <= mBot + mWidth;
	}

	/// <summary>
	/// Sets pt.y from the deepest loaded quad under pt and returns that quad.
	/// </summary>
	public CTerrainQuad PointSampleHeight(ref Vector3 pt, ref int foundAtLevel){
		foreach (CTerrainQuad child in mChildren)
			if (child && child.mActive && child.InThisQuad2D(ref pt))
				return child.PointSampleHeight(ref pt, ref foundAtLevel);
		pt.y = HeightAt(pt);
		foundAtLevel = mLevel;
		return this;
	}

	/// <summary>
	/// The height from this quad's own grid, without descending (the root's grid is the coarsest).
	/// </summary>
	public float RoughTerrainHeight(Vector3 pt){
		return HeightAt(pt);
	}

	/// <summary>
	/// Bilinear in the grid cell under pt; points outside the quad take the nearest edge.
	/// </summary>
	float HeightAt(Vector3 pt){
		float gx = Mathf.Clamp01((pt.x - mLeft) / mWidth) * (mGrid - 1);
		float gz = Mathf.Clamp01((pt.z - mBot) / mWidth) * (mGrid - 1);
		int c = Mathf.Min((int)gx, mGrid - 2), r = Mathf.Min((int)gz, mGrid - 2);
		int a = r * mGrid + c;
		return Mathf.Lerp(Mathf.Lerp(mHeights[a], mHeights[a + 1], gx - c), Mathf.Lerp(mHeights[a + mGrid], mHeights[a + mGrid + 1], gx - c), gz - r);
	}
}
