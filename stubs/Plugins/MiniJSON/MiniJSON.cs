// Stand-in for the MiniJSON toolkit: a JSON encoder and decoder over Hashtable, ArrayList, string, double, bool and null.
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
    // Objects become Hashtable, arrays ArrayList, numbers double. Malformed text gives null.
    public static object jsonDecode(string json)
    {
        if(json == null)
            return null;
        int i = 0;
        bool ok = true;
        object value = ParseValue(json, ref i, ref ok);
        SkipWhite(json, ref i);
        return ok && i == json.Length ? value : null;
    }

    // Any IDictionary becomes an object, any other enumerable an array, numbers are written invariantly.
    public static string jsonEncode(object json)
    {
        StringBuilder sb = new StringBuilder();
        WriteValue(sb, json);
        return sb.ToString();
    }

    static void SkipWhite(string s, ref int i)
    {
        while(i < s.Length && char.IsWhiteSpace(s[i]))
            i++;
    }

    static object ParseValue(string s, ref int i, ref bool ok)
    {
        SkipWhite(s, ref i);
        if(i >= s.Length)
        {
            ok = false;
            return null;
        }
        char c = s[i];
        if(c == '{')
            return ParseObject(s, ref i, ref ok);
        if(c == '[')
            return ParseArray(s, ref i, ref ok);
        if(c == '"')
            return ParseString(s, ref i, ref ok);
        if(c == '-' || char.IsDigit(c))
            return ParseNumber(s, ref i, ref ok);
        if(Word(s, ref i, "true"))
            return true;
        if(Word(s, ref i, "false"))
            return false;
        if(Word(s, ref i, "null"))
            return null;
        ok = false;
        return null;
    }

    static bool Word(string s, ref int i, string w)
    {
        if(string.CompareOrdinal(s, i, w, 0, w.Length) != 0)
            return false;
        i += w.Length;
        return true;
    }

    static Hashtable ParseObject(string s, ref int i, ref bool ok)
    {
        Hashtable table = new Hashtable();
        i++;
        SkipWhite(s, ref i);
        if(i < s.Length && s[i] == '}')
        {
            i++;
            return table;
        }
        while(ok)
        {
            SkipWhite(s, ref i);
            if(i >= s.Length || s[i] != '"')
                break;
            string name = ParseString(s, ref i, ref ok);
            SkipWhite(s, ref i);
            if(!ok || i >= s.Length || s[i] != ':')
                break;
            i++;
            table[name] = ParseValue(s, ref i, ref ok);
            SkipWhite(s, ref i);
            if(i < s.Length && s[i] == ',')
            {
                i++;
                continue;
            }
            if(i < s.Length && s[i] == '}')
            {
                i++;
                return table;
            }
            break;
        }
        ok = false;
        return null;
    }

    static ArrayList ParseArray(string s, ref int i, ref bool ok)
    {
        ArrayList list = new ArrayList();
        i++;
        SkipWhite(s, ref i);
        if(i < s.Length && s[i] == ']')
        {
            i++;
            return list;
        }
        while(ok)
        {
            list.Add(ParseValue(s, ref i, ref ok));
            SkipWhite(s, ref i);
            if(i < s.Length && s[i] == ',')
            {
                i++;
                continue;
            }
            if(i < s.Length && s[i] == ']')
            {
                i++;
                return list;
            }
            break;
        }
        ok = false;
        return null;
    }

    static string ParseString(string s, ref int i, ref bool ok)
    {
        StringBuilder sb = new StringBuilder();
        i++;
        while(i < s.Length)
        {
            char c = s[i++];
            if(c == '"')
                return sb.ToString();
            if(c != '\\')
            {
                sb.Append(c);
                continue;
            }
            if(i >= s.Length)
                break;
            c = s[i++];
            switch(c)
            {
                case '"': case '\\': case '/': sb.Append(c); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    int code;
                    if(i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                    {
                        ok = false;
                        return null;
                    }
                    sb.Append((char)code);
                    i += 4;
                    break;
                default:
                    ok = false;
                    return null;
            }
        }
        ok = false;
        return null;
    }

    static object ParseNumber(string s, ref int i, ref bool ok)
    {
        int start = i;
        while(i < s.Length && "0123456789+-.eE".IndexOf(s[i]) >= 0)
            i++;
        double d;
        if(double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            return d;
        ok = false;
        return null;
    }

    static void WriteValue(StringBuilder sb, object value)
    {
        if(value == null)
            sb.Append("null");
        else if(value is string || value is char)
            WriteString(sb, value.ToString());
        else if(value is bool)
            sb.Append((bool)value ? "true" : "false");
        else if(value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach(DictionaryEntry e in (IDictionary)value)
            {
                if(!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, e.Key.ToString());
                sb.Append(':');
                WriteValue(sb, e.Value);
            }
            sb.Append('}');
        }
        else if(value is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach(object o in (IEnumerable)value)
            {
                if(!first)
                    sb.Append(',');
                first = false;
                WriteValue(sb, o);
            }
            sb.Append(']');
        }
        else if(value is System.Enum)
            WriteString(sb, value.ToString());
        else if(value.GetType().IsPrimitive || value is decimal)
        {
            double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if(double.IsNaN(d) || double.IsInfinity(d))
                sb.Append("null");
            else
                sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
        }
        else
            WriteString(sb, value.ToString());
    }

    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach(char c in s)
        {
            switch(c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if(c < ' ' || c > '~')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
