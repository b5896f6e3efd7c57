/*
 * Edit-mode exporter: when bProcessAssets is ticked, the next Update appends an XML-style <boats>
 * block to PatchExport.txt in the streaming assets folder and then clears the flag so it runs
 * once. The block names this object's base texture and adds one <patch> per direct child.
 * yachtTarget pairs a YachtController with a number.
 */
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class PatchExport : MonoBehaviour {
	
	public bool bProcessAssets;
	
	public TextAsset exportFile;
	
	void Start () {
	
	
	}
	
	// Update is called once per frame
	void Update () {

		if (bProcessAssets)
		{
			processAsset();
		}
	}
	
	void processAsset()
	{


		if(!exportFile)
		{
			Debug.LogError("You must assign an export text file");
			bProcessAssets = false;
		}
		
		string filePath = Path.Combine(Application.streamingAssetsPath, "PatchExport.txt");
		// The true argument opens the file for appending, so each export adds another <boats>
		// block after the earlier ones.
		using(StreamWriter outputFile = new StreamWriter(filePath,true))
		{
			outputFile.WriteLine("<boats>");
			outputFile.WriteLine("\t<boat basetexture=\"" + gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture.name + "\">");
			foreach (Transform child in transform)
			{
				outputFile.WriteLine("\t\t<patch>");
				// Children with a TextMesh export their text and an empty texture; every other
				// child exports its renderer's texture name and empty text.
				if(child.gameObject.GetComponent<TextMesh>())
				{
					outputFile.WriteLine("\t\t\t<texture tex=\"\" />");
					outputFile.WriteLine("\t\t\t<textmesh text=\"" + child.gameObject.GetComponent<TextMesh>().text + "\" />");
				}
				else
				{
					outputFile.WriteLine("\t\t\t<texture tex=\"" + child.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture.name + "\" />");
					outputFile.WriteLine("\t\t\t<textmesh text=\"\" />");
				}
				// Maps local X and Z to values around 0.5: local X 1 gives x 0.30, and local Z
				// -2.5 gives y 0.00. rot is the local Y Euler angle, and width and height are the
				// X and Z scales.
				outputFile.WriteLine("\t\t\t<placement x=\"" + ( 0.5f - child.localPosition[0] / 5f ).ToString("F2") + "\" y=\"" + ( 0.5 + child.localPosition[2] / 5f ).ToString("F2") + "\" rot=\"" + child.localEulerAngles[1].ToString("F2") + "\" width=\"" + child.localScale[0].ToString("F2") + "\" height=\"" + child.localScale[2].ToString("F2") + "\" />");
				outputFile.WriteLine("\t\t</patch>");
			}
			
			outputFile.WriteLine("\t</boat>");
			outputFile.WriteLine("</boats>");
		}
		
		
		bProcessAssets = false;
	}
}
[System.Serializable]
class yachtTarget {
	public YachtController thisController;
	public int thisNumber;
}
