/*
 * Four speed units plus NONE, which comes last at index 4.
 */
using UnityEngine;

public enum SpeedUnit{
    KNOTS,
    MPS,
    MPH,
    KPH,
    NONE
}
