/*
 * Base component with an empty virtual Sail hook taking a byte.
 */
using UnityEngine;

public class reciever_Sail:MonoBehaviour {
	
	public virtual void Sail(byte sails){}
}
