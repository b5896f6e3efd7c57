/*
 * Morphs a MeshFilter mesh by interpolating between whole source meshes, rather than by blend
 * shapes. Awake gathers the source meshes, taking names from the inspector or a text file and
 * meshes from child objects or a model. It checks them, caches their vertex data and a working
 * copy of the first mesh, and then hands over to the subclass through PromptedAwake. Subclasses
 * call SetComplexMorph to write interpolated vertices and normals into that copy. Sail receives a
 * bitmask of hoisted sails and calls setSailUp or setSailDown, and the renderer stays hidden until
 * the first hoist.
 */
using UnityEngine;
using System;

public abstract class SailMorphBase : reciever_Sail {
        public float MorphSpeed = 1f;
        public float HoistMorphSpeed = 0.5f;

        public bool getSourceMeshesInChildren;
        public Transform srcModel;
        public int targetCount;
        public TextAsset targNamesTxt;
        public string[] targNames;
    public Mesh[] m_Meshes;
	public bool manualOveride;
    public int alternateSailID=0;

        protected int m_SrcMesh = -1;
        protected int m_DstMesh = -1;
        protected float m_Weight = -1;
        protected MeshData[] meshesData;
        protected Mesh m_Mesh;

        protected bool Up;
    protected byte sailID=1;
    protected YachtRace yachtRaceLink;
        protected Transform baseTransformLink;
        protected Renderer rend;
        protected Vector3[] vdst;
        protected Vector3[] ndst;
        protected float fsailPos;


private void Awake() {
            // A positive targetCount replaces any inspector-filled names and meshes with empty
            // arrays of that size, to be filled below.
            if (targetCount > 0) {
                targNames = new string[targetCount];
                m_Meshes = new Mesh[targetCount];
            }
            if (targNamesTxt) {
                // Names have to be loaded before either mesh lookup, because both look objects up
                // by these names.
                GetTargNamesFromFile();
            }
            if (getSourceMeshesInChildren) {
                GetSourceMeshesInChildren();
            } else if (srcModel) {
                GetMeshesFromModel();
            }
            rend = GetComponent<Renderer>();
            rend.enabled = false;
        try { baseTransformLink = transform.parent.parent;}
        catch (System.Exception) { Debug.Log("No parent.parent"); }
        MeshFilter filter = GetComponent<MeshFilter>();

            // Any failed check below returns early. That skips building meshesData, calling
            // PromptedAwake and applying alternateSailID.
            for (int i = 0; i < m_Meshes.Length; i++) {
                if (m_Meshes[i] == null) {
                    Debug.LogError("MeshMorpher mesh  " + i + " has not been setup correctly");
                    return;
                }
            }

            if (m_Meshes.Length < 2) {
                Debug.LogError("The mesh morpher needs at least 2 source meshes");
                return;
            }

            filter.sharedMesh = m_Meshes[0];
            // Reading filter.mesh after assigning sharedMesh makes Unity return an instance copy,
            // so morphing writes into that copy and leaves m_Meshes[0] untouched.
            m_Mesh = filter.mesh;

            int vc = m_Mesh.vertexCount;
            // Vertex i of one mesh is paired with vertex i of another, so all source meshes need
            // the same vertex count.
            for (int i = 0; i < m_Meshes.Length; i++) {
                if (m_Meshes[i].vertexCount != vc) {
                    Debug.LogError("Mesh " + i + " doesn't have the same number of vertices as the first mesh on " + gameObject.name);
                    return;
                }
            }

            meshesData = new MeshData[m_Meshes.Length];
            vdst = new Vector3[m_Mesh.vertexCount];
            ndst = new Vector3[m_Mesh.vertexCount];

            for (int i = 0; i < m_Meshes.Length; i++) {
                meshesData[i] = new MeshData(m_Meshes[i]);
            }
			PromptedAwake();
        // A positive alternateSailID replaces the default bit 1; the byte cast keeps only its low
        // eight bits.
        if (alternateSailID > 0) { sailID = (byte)alternateSailID; }
    }
	protected abstract void PromptedAwake();

    void OnDestroy() {
            // Source meshes are destroyed only on mobile platforms, and only when they are this
            // sail's own copies taken from its children; a model's or the inspector's are shared.
            if (getSourceMeshesInChildren && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)) {
                foreach (Mesh mesh in m_Meshes) {
                    DestroyImmediate(mesh, true);
                }
            }
        }
    void Start() {
        yachtRaceLink=transform.root.GetComponent<YachtRace>();
    }
    protected void GetTargNamesFromFile() {
            string[] names = targNamesTxt.text.Split('\n');
            // Fewer lines than targets is logged, and only as many names as there are lines are
            // copied; a name left unset leaves its mesh unset for the check in Awake.
            if (names.Length < targNames.Length) {Debug.Log("Number of file targets is less than required");}
            for (int i = 0; i < targNames.Length && i < names.Length; i++) {targNames[i] = names[i];}
        }
        private void GetMeshesFromModel() {
            if (m_Meshes.Length != targNames.Length) { Debug.Log("Error with mesh names and/or mesh count"); return; }
            for (int i = 0; i < targNames.Length; i++) {
                try {
                    // Meshes from the model are shared. A name that is not found makes this throw;
                    // the exception is logged and the slot stays null for Awake's check.
                    Transform srcObj = srcModel.Find(targNames[i]);
                    MeshFilter filter = srcObj.GetComponent<MeshFilter>();
                    m_Meshes[i] = filter.sharedMesh;
                } catch (Exception e) { Debug.Log(e); }
            }
        }
        private void GetSourceMeshesInChildren() {
            if (m_Meshes.Length != targNames.Length) { Debug.Log("Error with mesh names and/or mesh count"); return; }
            for (int i = 0; i < targNames.Length; i++) {
                try {
                    Transform tempTrans = transform.Find(targNames[i]);
                    if (tempTrans == null) {
                        Debug.LogError("Error with target: " + targNames[i]);
                    }
                    // Reading .mesh gives this sail its own copy before the child is destroyed. A
                    // missing child is logged, then the null access throws and is caught, leaving
                    // the slot null.
                    m_Meshes[i] = tempTrans.GetComponent<MeshFilter>().mesh;
                    Destroy(tempTrans.gameObject);
                } catch (Exception e) { Debug.Log(e); }
            }
        }


    protected void SetComplexMorph(int srcIndex, int dstIndex, float t) {
            // Skips the work when the same pair and weight were applied last time. The -1 starting
            // values make the first call always run.
            if (m_SrcMesh == srcIndex && m_DstMesh == dstIndex && Mathf.Approximately(m_Weight, t)) { return; }

            for (int i = 0; i < vdst.Length; i++) {
                // t = 0 gives the source mesh and 1 gives the destination; 0.25 places each vertex
                // and normal a quarter of the way along.
                vdst[i] = Vector3.Lerp(meshesData[srcIndex].vertices[i], meshesData[dstIndex].vertices[i], t);
                ndst[i] = Vector3.Lerp(meshesData[srcIndex].normals[i], meshesData[dstIndex].normals[i], t);
            }

            m_Mesh.vertices = vdst;
            m_Mesh.normals = ndst;
            // Bounds are recalculated so that culling matches the moved vertices.
            m_Mesh.RecalculateBounds();

            m_SrcMesh = srcIndex;
            m_DstMesh = dstIndex;
            m_Weight = t;
        }
    public void setYachtTexture(Texture2D tex){
        GetComponent<Renderer>().material.mainTexture=tex;
    }
    public virtual void setSailUp() {
        Up = true;
        // Only the hoist turns the renderer on; setSailDown leaves it as it is.
        GetComponent<Renderer>().enabled = true;
    }
    public virtual void setSailDown() {
        Up = false;
    }

    public virtual float GetSailPos() {
        return fsailPos;
    }
    public override void Sail(byte sails) {
		if(manualOveride){return;}
        // sails is a bitmask. With sailID 2, sails 3 (binary 011) hoists this sail and sails 5
        // (binary 101) lowers it.
        if((sails&sailID)>0){
            setSailUp();
        }else{
            setSailDown();
        } 
    }
}
