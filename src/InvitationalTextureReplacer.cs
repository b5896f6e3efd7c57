/*
 * Gives one boat a replacement texture for each race. Start polls each frame for the Engine's
 * StateController. Update then starts replaceBoatTex whenever the active race ID changes. That
 * coroutine downloads targetFile for the race, finds the boat's team number and broadcasts the
 * texture to that yacht.
 */
using UnityEngine;
using System.Collections;

public class InvitationalTextureReplacer : MonoBehaviour {
	public Texture2D replacementTexture;
	private StateController stateLink;

	public string targetFile = "LeadBoat.txt";

	/// <summary>
	/// Starts at -1 so that the first active race always triggers a load.
	/// </summary>
	private int raceID = -1;
	private bool bTextureSet = true;

	private  IEnumerator Start() {
		while (stateLink == null) {
			GameObject go = GameObject.FindWithTag("Engine");
			if(go) {
				stateLink = go.GetComponent<StateController>();
			}
			yield return null;
		}
		yield return null;
	}
	
	void Update () {
		if (stateLink && stateLink.HasActiveYachtRace() && stateLink.getActiveYachtRace().ID != raceID) {
			raceID = stateLink.getActiveYachtRace().ID;
			StartCoroutine (replaceBoatTex (stateLink.getActiveYachtRace ()));
		}
	}

    private IEnumerator replaceBoatTex(YachtRace thisYachtRace){
		bTextureSet = false;

		WWW leaderBoatList = new WWW(FileLoadManager.Instance.FormDownLoadFileString(stateLink.getRaceDir(), targetFile, true));
		yield return leaderBoatList;
		if (leaderBoatList.error != null) {
			Debug.LogError("Error loading " + targetFile + " e: " + leaderBoatList.error);
			bTextureSet = true;
			yield break;
		}

		Debug.Log ("Loaded Texture Replacement File");
		yield return null;


		int raceNum = Mathf.FloorToInt (raceID / 10.0f);
		string[] lineEntries = leaderBoatList.text.Split('\n');

		if (lineEntries.Length <= raceNum) {
			Debug.LogError ("Not enough race entries in " + targetFile);
			bTextureSet = true;
			yield break;
		}

		string[] boatRecord = lineEntries[raceNum].Split(';');
		int boatNum = -1;
		if (boatRecord.Length > 1 && !int.TryParse(boatRecord[1], out boatNum))
			boatNum = -1;
		if (boatNum < 0)
			yield break;

		// Retries each frame until a yacht with that team is present in the race.
		while (bTextureSet == false) {
			foreach (YachtWrapper y in thisYachtRace.yachts) {
				if (y.contr.team == boatNum) {
					y.contr.BroadcastMessage ("invitationalReplaceTexture", replacementTexture, SendMessageOptions.DontRequireReceiver);
					Debug.Log ("replaced leader boat texture");
					bTextureSet = true;
                    yield break;
                }
			}
			yield return null;
		}

		bTextureSet = true;
		yield return null;
	}
}
