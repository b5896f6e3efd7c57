/*
 * Adds a flag to the yacht label: Start repeats the base setup, then a coroutine waits frame by
 * frame until setController supplies a yacht, loads the GameObject at Resources path "flags/" plus
 * the yacht's flag, and hands its UIAtlas to flagSprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class boatBillBoardAC35 : boatBillBoard 
{
	public UISprite flagSprite;
	void Start()
	{
		transformLink = transform;
		cam = Camera.main;
		orthoCam = GameObject.FindWithTag("GUICAM").GetComponent<Camera>();
		orthoCamTrans = orthoCam.transform;
		StartCoroutine(loadFlagpack());
	}

	IEnumerator loadFlagpack()
	{
		while(ourYacht == null)
		{
			yield return null;
		}

		string filepath = "flags/"+ourYacht.flag;
		object flagResource = Resources.Load(filepath);

		// A missing resource is logged and flagSprite keeps its current atlas.
		if(flagResource == null)
		{
			Debug.Log("Flag for "+ourYacht.teamName+" : "+filepath+" not found");
			yield break;
		}

		var flagPack = ((GameObject)flagResource).GetComponent<UIAtlas>();
		
		flagSprite.atlas = flagPack;
		
		yield return null;
	}
}
