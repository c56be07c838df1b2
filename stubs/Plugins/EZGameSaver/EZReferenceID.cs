// Stand-in for EZ Game Saver's EZReferenceID: the saved id of a GameObject (componentIndex 0) or of its component at slot componentIndex (component i + 1).
using System;
using System.Globalization;

[Serializable]
public class EZReferenceID
{
    public Guid objGUID = Guid.Empty;
    public int componentIndex = -1;

    public EZReferenceID()
    {
    }

    public EZReferenceID(Guid guid, int index)
    {
        objGUID = guid;
        componentIndex = index;
    }

    // Parses the form ToString writes ("<32 hex digits>:<index>"); anything else is the empty reference.
    public EZReferenceID(string data)
    {
        if(string.IsNullOrEmpty(data))
            return;
        int sep = data.LastIndexOf(':');
        Guid guid;
        int index;
        if(sep > 0 && Guid.TryParseExact(data.Substring(0, sep), "N", out guid)
            && int.TryParse(data.Substring(sep + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
        {
            objGUID = guid;
            componentIndex = index;
        }
    }

    public override string ToString()
    {
        return objGUID.ToString("N") + ":" + componentIndex.ToString(CultureInfo.InvariantCulture);
    }
}
