/*
 * Holds MatchEntry objects and turns each into a menu label or pop-up string, in list order. Any
 * element that is not a MatchEntry makes the cast throw.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MatchEntriesArray : ArrayList {
	
	public string[] getList() {
		string[] output = new string[Count];
		for(int i = 0; i < output.Length; i++) {
			output[i] = ((MatchEntry)this[i]).menuLabel();
		}
		return output;
	}
	
	/// <summary>
	/// This overload passes team names to each entry; the one below calls the parameterless
	/// version.
	/// </summary>
	public string[] getPopUps(string[] teamNames) {
		string[] output = new string[Count];
		for(int i = 0; i < output.Length; i++) {
			output[i] = ((MatchEntry)this[i]).popUp(teamNames);
		}
		return output;
	}
	
	public string[] getPopUps() {
		string[] output = new string[Count];
		for(int i = 0; i < output.Length; i++) {
			output[i] = ((MatchEntry)this[i]).popUp();
		}
		return output;
	}
}
