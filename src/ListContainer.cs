/*
 * Serializable nesting: MasterList holds ListContainers, each holding a list of ints.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListContainer
{
    public List<int> values = new List<int>() { };
}

[Serializable]
public class MasterList
{
    public List<ListContainer> values = new List<ListContainer>() { };
}
