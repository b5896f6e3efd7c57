/*
 * Groups a terrain object, parent Transform, quad index, level and cell coordinates into one
 * value-type argument.
 */
using UnityEngine;

public struct TerrainCallbackArgs
{
    public CTerrainObject tObj;
    public Transform parent;
    public int quadRefIdx;
    public int level;
    public int cellX;
    public int cellY;
}
