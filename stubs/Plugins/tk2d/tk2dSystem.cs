// Stand-in for 2D Toolkit's tk2dSystem: a resource loaded by its GUID from Resources, under "tk2d/tk2d_<guid>".
using UnityEngine;

public class tk2dSystem
{
    public const string guidPrefix = "tk2d/tk2d_";

    public static T LoadResourceByGUID<T>(string guid) where T : Object
    {
        return Resources.Load(guidPrefix + guid, typeof(T)) as T;
    }
}
