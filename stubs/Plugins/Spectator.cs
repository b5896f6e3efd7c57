// Stand-in for the native spectator DLL: starting it only logs; the UDP feed itself is received by ServerData.
using UnityEngine;

public static class Spectator
{
	public static void StartSpectator()
	{
		Debug.Log("Spectator client started");
	}
}
