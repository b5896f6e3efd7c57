/*
 * Extends PosRotTime with an integer buoy state, passing zeros for two base arguments.
 */
using System;
using UnityEngine;

[Serializable]
public class BuoyPosRotTime : PosRotTime
{
	public int state;
	
	public BuoyPosRotTime(int state, float posX, float posY, float heading, float t, bool dataPnt) : base(posX, posY, heading, 0, 0, t, dataPnt)
	{
        this.state = state;
	}

	private int GetState()
	{
		return state;
	}
}
