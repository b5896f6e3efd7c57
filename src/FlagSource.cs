/*
 * Abstract component base whose subclasses expose a collection of Flag objects.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class FlagSource : MonoBehaviour{
    public abstract Flag[] Flags { get; }
}
