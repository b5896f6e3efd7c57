/*
 * FlagSource exposing its inspector-set AnimatedFlag array as Flags.
 */
using System;
using UnityEngine;

[Serializable()]
public class AnimatedFlagSource : FlagSource
{
	public AnimatedFlag[] flags;

	public override Flag[] Flags {
		get { return flags; }
	}
}
