// Stand-in for EZ Game Saver's ComponentMemberListComparer: orders ComponentMemberLists by component name, then slot.
using System;
using System.Collections;

public class ComponentMemberListComparer : IComparer
{
    public int Compare(object x, object y)
    {
        ComponentMemberList a = (ComponentMemberList)x;
        ComponentMemberList b = (ComponentMemberList)y;
        int byName = string.CompareOrdinal(a.name, b.name);
        return byName != 0 ? byName : a.componentIndex.CompareTo(b.componentIndex);
    }
}
