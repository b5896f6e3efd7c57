/*
 * Serializable record pairing an integer data range with a prefab, texture, center offset, boat
 * flag and dimensions.
 */
using System;
using UnityEngine;

[Serializable]
public class windPointEntry
{
    public string name = "windPoint";
    public int dataRangeMin;
    public int dataRangeMax;
    public GameObject modelPrefab;
    public Texture2D modelTexture;
    public Vector3 centerOffset = Vector3.zero;
    public bool bIsBoat;
    public float width;
    public float length;
}
