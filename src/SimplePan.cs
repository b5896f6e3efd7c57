/*
 * Scrolls two texture offsets on thisMat every frame after Update, one offset for each list of
 * property names.
 */
using UnityEngine;

public class SimplePan : MonoBehaviour {

public Material thisMat;

public string[] primaries;
public string[] secondaries;

public Vector2 primaryMovement;
public Vector2 secondaryMovement;

Vector2 primaryPos=Vector2.zero;
Vector2 secondaryPos=Vector2.zero;

void Start () {
	
}

void LateUpdate () {
	
	// Mathf.Repeat keeps each component in [0,1), so 0.95 plus a 0.1 step becomes 0.05.
	primaryPos=new Vector2( Mathf.Repeat(primaryPos.x+primaryMovement.x*Time.deltaTime, 1), Mathf.Repeat(primaryPos.y+primaryMovement.y*Time.deltaTime, 1));
	secondaryPos=new Vector2( Mathf.Repeat(secondaryPos.x+secondaryMovement.x*Time.deltaTime, 1), Mathf.Repeat(secondaryPos.y+secondaryMovement.y*Time.deltaTime, 1));

	foreach(string use in primaries) {
		thisMat.SetTextureOffset(use, primaryPos);
	}
	foreach(string use in secondaries) {
		thisMat.SetTextureOffset(use, secondaryPos);
	}	

}
}
