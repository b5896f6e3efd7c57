/*
 * Describes objects that hold a list of Position entries, answer time-based position, rotation and
 * progress queries, and carry display data such as flag, colour, scale and model type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public interface IObjectData
{
    int MaxTimeSecs { get; }
    int MinTimeSecs { get; }
    Texture2D Flag { get; set; }
    void UpdateFloorPointerForTime(float t);
    /// <summary>
    /// This and GetRotationAtTime take no time argument, so any time they use must come from state
    /// the implementer keeps.
    /// </summary>
    Vector3 GetPositionAtTime();
    float GetProgressAtTime(float t);
    Quaternion GetRotationAtTime();
    /// <summary>
    /// The interface exposes only a getter here; entries are added through AddPosition.
    /// </summary>
    List<Position> Positions { get; }
    void AddPosition(Position p);
    bool IsInClass(int cls);

    bool IsTarget { get; set; }
    int StartTime { get; set; }
    int FinishTime { get; set; }
    int FinishTimeCorrected { get; }
    bool JustSelected { get; set; }
    float ModelScale { get; set; }
    Color Colour { get; }
    string Name { get; }
    ModelType Type { get; }
    string ModelLookup { get; set; }
	int ID { get; }



}
