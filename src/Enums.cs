/*
 * Declares global enums; tk2dTileFlags are combinable bits at positions 24 to 26, so FlipX with
 * Rot90 gives 0x05000000.
 */
using UnityEngine;
public enum VerticalAnchor
{
    Top,
    Middle,
    Bottom,
    None
}
public enum VolumeSliderType
{
        None,
        Music,
        Effects,
        Enviroment,
}
[System.Flags]
public enum tk2dTileFlags
{
        None = 0x0,
        FlipX = 1 << 24,
        FlipY = 1 << 25,
        Rot90 = 1 << 26
}
