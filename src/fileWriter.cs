/*
 * Saves a MeshFilter's mesh to a .bin file and rebuilds a mesh from such a file. Writing stores
 * precision, then vertex and index counts as Int64, then each vertex divided by precision, moved
 * to world space and truncated to three Int32s, then each UV as two ushorts, then each triangle
 * index as a ushort. importMesh fetches the bytes with WWW, and the reader parses the same layout
 * in the same order, yielding a frame between sections. It then assigns the mesh and deactivates
 * the object. bDone turns true when either path ends or the load fails, so callers can poll it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class fileWriter : MonoBehaviour
{
	private MeshFilter objectMesh;
	//One exported
	public bool triggerSelfWrite;

	/// <summary>
	/// UVs are scaled by 2048 and offset by this so values from about -16 to +16 fit a ushort; e.g.
	/// u = 0.5 writes 1024 + 32767 = 33791.
	/// </summary>
	private int shortShift = 32767; //For shifting negative values into the unsigned short range
	/// <summary>
	/// Neither this nor int24Max is read anywhere.
	/// </summary>
	private System.UInt32 intShift = 2147483648; //Used to shift from 24 to 32 bits
	private int int24Max = 16777215; //Max number possible for 24 bit

	private bool m_done;
	private float routineTimes;
	//VDF
	public float precision = 1f;

	public bool bDone
	{
		get{return m_done;}
		set{m_done = value;}
	}
	public void processMesh(string thisPath)
	{
		objectMesh = gameObject.GetComponent<MeshFilter>();

		writeObjectData(thisPath);
	}
	
	public void importMesh(string thisFile)
	{
		StartCoroutine(loadDataFile(thisFile));
	}
	
	IEnumerator loadDataFile(string thisFile)
	{
		WWW newFile = new WWW (thisFile);
		
		yield return newFile;
		
		if (newFile.error != null && newFile.error.Length > 0)
		{
			Debug.LogError("Error in Mesh loading: "+newFile.error);
			bDone = true;
			yield break;
		}
		
		StartCoroutine(importObjectData(newFile.bytes));
	}
	
	
	/// <summary>
	/// Packs the low 24 bits of the truncated value with the high byte first; e.g. 70000 (0x011170)
	/// gives 0x01, 0x11, 0x70.
	/// </summary>
	byte[] get24Int(float thisVal)
	{
		int newVal = (int)thisVal;
		byte[] valToByte = new byte[3];
		
		valToByte[0] = (byte)(newVal >> 16);
		
		valToByte[1] = (byte)(newVal >> 8);
		
		valToByte[2] = (byte)(newVal);
		
		return valToByte;
	}
	
	void return24Int(byte[] bytes)
	{
		// Reverses get24Int and only logs the result: 0x01, 0x11, 0x70 gives 112 + 17*256 +
		// 1*65536 = 70000.
		int retVal = bytes[2] + (bytes[1] * 0x100) + (bytes[0] * 0x10000);
		
		Debug.Log("Returned number: "+retVal);
	}
	
	public void writeObjectData(string thisPath)
	{

		// The file is named after the GameObject and placed in the given folder; FileMode.Create
		// overwrites an existing file. processMesh must run first so objectMesh is set.
		using(BinaryWriter writer = new BinaryWriter(File.Open(thisPath+"/"+gameObject.name+".bin", FileMode.Create)))
		{
			writer.Write(precision);
			writer.Write((Int64)objectMesh.sharedMesh.vertexCount);
			writer.Write((Int64)objectMesh.sharedMesh.triangles.Length);
			
			//Verts Should be ordered, assists in sending less than first iteration, now sending along predictable axis
			//If map is larger on one axis, preceeding numbers will be 0, which can be compressed
			for(int i=0;i<objectMesh.sharedMesh.vertexCount;i++)
			{
				Vector3 currentVert = worldPositionVert(objectMesh.sharedMesh.vertices[i]);

				// The cast truncates toward zero; a precision below 1 scales local coordinates up
				// before this, keeping finer steps.
				writer.Write((int)currentVert.x);
				writer.Write((int)currentVert.y);
				writer.Write((int)currentVert.z);
			}
			
			for(int i=0;i<objectMesh.sharedMesh.vertexCount;i++)
			{
				//Shift negative values into the unsigned short range
				writer.Write((ushort)((objectMesh.sharedMesh.uv[i].x*2048f)+shortShift));
				writer.Write((ushort)((objectMesh.sharedMesh.uv[i].y*2048f)+shortShift));
			}

			Debug.Log("Triangles: "+objectMesh.sharedMesh.triangles.Length);
			for(int i=0;i<objectMesh.sharedMesh.triangles.Length;i++)
			{
				// Each index takes 2 bytes; the reader takes them back as UInt16.
				writer.Write((ushort)objectMesh.sharedMesh.triangles[i]);
			}
		}

		bDone = true;
	}

	public IEnumerator importObjectData(byte[] thisData)
	{
		routineTimes = Time.realtimeSinceStartup;
		bDone = false;
		
		long vertCount = 24;
		long triPoints = 36;
		
		Mesh mesh = new Mesh();
		mesh.name = "objMesh";
		
		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();
		
		int index = 0;
		
		//Get our precision
		precision = System.BitConverter.ToSingle(thisData,index);
		index+=4;
		
		//Get counts
		vertCount = System.BitConverter.ToInt64(thisData,index);
		index+=8;
		triPoints = System.BitConverter.ToInt64(thisData,index);
		index+=8;
		
		//Pre-init
		mesh.vertices = new Vector3[vertCount];
		mesh.uv = new Vector2[vertCount];
		mesh.triangles = new int[triPoints];
		
		Vector3[] newVerts = new Vector3[vertCount];
		Vector2[] newUV = new Vector2[vertCount];
		int[] newTris = new int[triPoints];
		
		//Verts list
		for(int i=0;i<vertCount;i++)
		{
			Vector3 newVert = Vector3.zero;
			
			newVert.x = System.BitConverter.ToInt32(thisData,index);
			index+=4;
			newVert.y = System.BitConverter.ToInt32(thisData,index);
			index+=4;
			newVert.z = System.BitConverter.ToInt32(thisData,index);
			index+=4;

			// Undoes worldPositionVert: the world point is taken back to local space, then
			// multiplied by precision.
			verts.Add(reverseWorldPosition(newVert));
		}
		mesh.SetVertices(verts);
		yield return null;
		
		for(int i=0;i<vertCount;i++)
		{
			Vector2 newUVs = Vector2.zero;
			// Both UV components are read from consecutive 2-byte slots before advancing 4; e.g.
			// stored 33791 gives (33791 - 32767) / 2048 = 0.5.
			newUVs.x = (System.BitConverter.ToUInt16(thisData,index) - shortShift) / 2048f;
			newUVs.y = (System.BitConverter.ToUInt16(thisData,index+2) - shortShift) / 2048f;
			index+=4;

			uvs.Add(newUVs);
		}
		mesh.SetUVs(0,uvs);
		yield return null;
		//Tris Are less so lets set them in one go
		for(int i=0;i<triPoints;i++)
		{
			tris.Add(System.BitConverter.ToUInt16(thisData,index));
			index+=2;
		}
		mesh.SetTriangles(tris,0);
		yield return null;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		gameObject.GetComponent<MeshFilter>().mesh = mesh;
		
		// The rebuilt object is left inactive; bDone is set one frame later.
		gameObject.SetActive(false);
		yield return null;
		
		bDone = true;
	}
	
	public Vector3 reverseWorldPosition(Vector3 thisVert)
	{
		Vector3 retVal = transform.InverseTransformPoint(thisVert);
		retVal*=precision;
		return retVal;
	}

	public Vector3 worldPositionVert(Vector3 thisVert)
	{
		Vector3 newPos = thisVert / precision;
		
		return transform.TransformPoint(newPos);
	}
	// Update is called once per frame
	void Update ()
	{
	}
}
