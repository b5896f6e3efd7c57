/*
 * Four mouse button events: DOWN, DOUBLE, UP and HELD.
 */
using UnityEngine;

public enum MouseButtonAction
{

    DOWN,
    DOUBLE,
    UP,
    HELD

}
