/*
 * On start, activates this object if the current device platform is in Targets and deactivates it
 * otherwise. Setting EnableTarget to false inverts both outcomes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformSpecificObject : MonoBehaviour {

    public List<DevicePlatform> Targets = new List<DevicePlatform>();

    public bool EnableTarget = true;

    void Start()
    {
        if (Targets.Contains(DBGlobal.DevicePlatform))
        {
            gameObject.SetActive(EnableTarget);
        }
        else
        {
            gameObject.SetActive(!EnableTarget);
        }        
    }

}
