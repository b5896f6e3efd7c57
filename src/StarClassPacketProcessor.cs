/*
 * Configures a yacht from a packed integer key. It unpacks boat position, team and player choice,
 * then looks up the team's entry on a TextureController found by name or tag. From that entry it
 * sets the names, flag, texture and colour, and it registers the yacht with PatchImport when an
 * instance exists.
 */
using UnityEngine;
using System;
using StateControlEnums;


public class StarClassPacketProcessor : MiroViaPacketProcessorV2 
{


	public override void SetupYacht(YachtController yc, int key) {
		int boatPosNum = 0;

		int PlayersChoice = 1;

		// Bits 15 and up hold the boat position, bits 6 to 14 the team (0 to 511) and bits 0 to 5
		// the player choice. For example, key 98626 gives position 3, team 5 and choice 2.
		boatPosNum = key >> 15;
		yc.team = (key >> 6) & 511;

		PlayersChoice = key & 63;

		yc.setBoatNum (boatPosNum);



		if(StateController.forceLVFleetRacing)
		{
			yc.boatNum = PlayersChoice-1;

		}

		GameObject globalScripts =GameObject.Find(StateController.textureBankTag);

		if (!globalScripts){
		
			globalScripts = GameObject.FindWithTag(StateController.textureBankTag);
		}
		TextureController t;
		// If neither lookup finds an object, GetComponent throws on null and the method returns
		// after logging. The team and boat number are already set by then, but no names or colour
		// are.
		try{
			t = globalScripts.GetComponent<TextureController> ();
		}
		catch(Exception e){
			Debug.Log ("TextureController Fail:");
			Debug.Log (e +" "+StateController.textureBankTag);
			return;
		}

		// A team of 0 takes the first entry, and a team above the entry count clamps to the last entry.
		int teamIndex = Mathf.Clamp(yc.team,1,t.yachtEntries.Length) - 1;

		// An entry whose name is empty or NONE still supplies the flag, but the labels fall back
		// to the team number, as in Boat 5.
		if (t.yachtEntries[teamIndex].teamName != string.Empty && t.yachtEntries[teamIndex].teamName != "NONE"){
			yc.teamName = 		t.yachtEntries[teamIndex].teamName;
			yc.teamLabel = 		t.yachtEntries[teamIndex].teamLabel;
			yc.legendHover = 	t.yachtEntries[teamIndex].legendHover;
			yc.flag=			t.yachtEntries[teamIndex].flag;
			yc.BroadcastMessage("setYachtTexture",t.yachtEntries[teamIndex].boatTexture,SendMessageOptions.DontRequireReceiver);

		}
		else{
			yc.Flag=t.yachtEntries[teamIndex].flag;
			yc.name = "Boat"+yc.team;
			yc.teamName = "Boat "+yc.team;
			yc.teamLabel = "Boat "+yc.team;
			yc.legendHover="Boat "+yc.team;
		}
		if (t.colorBoard){
			// The colour board is read as a grid up to 32 columns wide. With 40 entries xmax is 32
			// and ypix is 2, so team index 3 samples at x = 3/32, y = 0.5 of the texture, and
			// index 35 samples at x = 3/32, y = 1.
			float xmax = Mathf.Min(32,t.yachtEntries.Length);
		
			float ymax = Mathf.Floor(t.yachtEntries.Length/xmax) +1;
			float ypix = Mathf.RoundToInt(Mathf.Max(ymax,2));
		
			float xpos = Mathf.Repeat(teamIndex,xmax)/xmax;
			float ypos = Mathf.Floor(teamIndex/xmax) +1;
			float yposmax = ypos/ypix;
		
			yc.colour = t.colorBoard.GetPixel(Mathf.RoundToInt(xpos*t.colorBoard.width),Mathf.RoundToInt(yposmax*t.colorBoard.height));
		}
		else{
			yc.colour = t.yachtEntries[teamIndex].colour;
		}
		if(PatchImport.Instance != null) {
			PatchImport.Instance.addYachtCall(yc, yc.team);
		}

	}
}
