/*
 * Configures a yacht from a packed integer key in the same way as StarClassPacketProcessor, except
 * that the stored team is the packed field plus one. Team numbers and the generic Boat labels
 * therefore start at 1. The team entry on the TextureController supplies the names, flag, texture
 * and colour, and PatchImport is told of the yacht when an instance exists.
 */
using UnityEngine;
using System;
using StateControlEnums;


public class StarClassPacketProcessorOld : MiroViaPacketProcessorV2 
{


	public override void SetupYacht(YachtController yc, int key) {
		int boatPosNum = 0;

		int PlayersChoice = 1;

		boatPosNum = key >> 15;
		// A packed team field of 0 becomes team 1, which the clamp below turns into entry index 0.
		yc.team = ((key >> 6) & 511) + 1;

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
		try{
			// If no object was found, GetComponent throws on null and the method returns after
			// logging, with only the team and boat number set.
			t = globalScripts.GetComponent<TextureController> ();
		}
		catch(Exception e){
			Debug.Log ("TextureController Fail:");
			Debug.Log (e +" "+StateController.textureBankTag);
			return;
		}

		// Since team is at least 1 here, the index is at least 0, and a team above the entry count
		// clamps to the last entry.
		int teamIndex = Mathf.Clamp(yc.team,0,t.yachtEntries.Length) - 1;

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
			// Grid sampling as in the other processor: with 40 entries, index 35 samples at x =
			// 3/32 and y = 1.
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
