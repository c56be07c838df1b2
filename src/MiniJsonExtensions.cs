/*
 * Extension methods that wrap MiniJSON encoding and decoding, so tables, dictionaries and strings
 * can be converted with method syntax.
 */
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj)
    {
        return MiniJSON.jsonEncode(obj);
    }


    public static string toJson(this Dictionary<string,string> obj)
    {
        return MiniJSON.jsonEncode(obj);
    }


    public static System.Collections.ArrayList arrayListFromJson(this string json)
    {
        // The as cast yields null whenever the decoded value is not an ArrayList.
        return MiniJSON.jsonDecode(json) as System.Collections.ArrayList;
    }


    public static System.Collections.Hashtable hashtableFromJson(this string json)
    {
        return MiniJSON.jsonDecode(json) as System.Collections.Hashtable;
    }
}
