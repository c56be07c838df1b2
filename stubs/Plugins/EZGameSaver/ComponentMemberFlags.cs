// Stand-in for EZ Game Saver's ComponentMemberFlags: one flag per field and property of a component (in GetFields/GetProperties order).
using System;

[Serializable]
public struct ComponentMemberFlags
{
    public bool[] fields;
    public bool[] properties;
}
