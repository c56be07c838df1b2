// Stand-in for EZ Game Saver's ComponentMemberList: the names of the fields and properties saved for one component.
using System;

[Serializable]
public class ComponentMemberList
{
    public string name = string.Empty;
    public int componentIndex;
    public string[] fields = new string[0];
    public string[] properties = new string[0];

    public bool IsEmpty()
    {
        return (fields == null || fields.Length == 0) && (properties == null || properties.Length == 0);
    }

    public void SortMembers()
    {
        fields = fields ?? new string[0];
        properties = properties ?? new string[0];
        Array.Sort(fields, StringComparer.Ordinal);
        Array.Sort(properties, StringComparer.Ordinal);
    }

    public void AddField(string member)
    {
        fields = Add(fields, member);
    }

    public void RemoveField(string member)
    {
        fields = Remove(fields, member);
    }

    public void AddProperty(string member)
    {
        properties = Add(properties, member);
    }

    public void RemoveProperty(string member)
    {
        properties = Remove(properties, member);
    }

    static string[] Add(string[] list, string member)
    {
        list = list ?? new string[0];
        if(Array.IndexOf(list, member) >= 0)
            return list;
        string[] grown = new string[list.Length + 1];
        list.CopyTo(grown, 0);
        grown[list.Length] = member;
        return grown;
    }

    static string[] Remove(string[] list, string member)
    {
        return list == null ? new string[0] : Array.FindAll(list, s => s != member);
    }
}
