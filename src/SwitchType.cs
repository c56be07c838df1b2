using UnityEngine;

/// <summary>
/// Values are implicit (OnOnly 0, OnOff 1, LeftRight 2). Append new kinds at the end so stored
/// values keep their meaning.
/// </summary>
public enum SwitchType
{
    /// <summary>
    /// One state
    /// </summary>
    OnOnly,
    
    /// <summary>
    /// Two states: on and off
    /// </summary>
    OnOff,
    LeftRight
}
