// Stand-in for the Unity JSONObject class: our own small JSON parser and printer (only the members the game calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    /// <summary>
    /// The node kind is a private enum here, and key names sit in a private list at 424, whereas
    /// the library's JSONObject exposes its type and keys as public fields.
    /// </summary>
    enum Kind { Null, String, Number, Bool, Array, Object }

    Kind kind;
    List<string> keys;          // object field names, parallel to list
    string number;              // number text as received, for printing
    /// <summary>Array elements (or object values); null for other nodes. A JSON null element is a null-typed node.</summary>
    public List<JSONObject> list;
    /// <summary>String value; null for non-strings.</summary>
    public string str;
    public float n;
    public bool b;

    /// <summary>
    /// Private here, so code outside cannot build an empty node, unlike the library's public
    /// parameterless JSONObject constructor.
    /// </summary>
    JSONObject() { }

    /// <summary>Parses JSON text; throws FormatException on malformed input.</summary>
    public JSONObject(string json)
    {
        if (json == null) throw new ArgumentNullException("json");
        int i = 0;
        Read(json, ref i);
        SkipSpace(json, ref i);
        if (i != json.Length) throw Fail(json, i);
    }

    /// <summary>The value of field KEY of an object; null when absent or when this is not an object.</summary>
    public JSONObject GetField(string key)
    {
        if (kind != Kind.Object) return null;
        int index = keys.IndexOf(key);
        return index < 0 ? null : list[index];
    }

    /// <summary>Object only: strings, numbers and bools as text; other values skipped. Null for non-objects.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (kind != Kind.Object) return null;
        var result = new Dictionary<string, string>();
        for (int i = 0; i < keys.Count; i++)
        {
            JSONObject v = list[i];
            if (v.kind == Kind.String) result[keys[i]] = v.str;
            else if (v.kind == Kind.Number) result[keys[i]] = v.n.ToString(CultureInfo.InvariantCulture);
            else if (v.kind == Kind.Bool) result[keys[i]] = v.b.ToString();
        }
        return result;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (kind)
        {
            case Kind.Null: sb.Append("null"); break;
            case Kind.String: Quote(sb, str); break;
            // Prints the number text exactly as parsed, so 1.50 stays 1.50, whereas the library
            // has no stored text and prints numbers back from its value.
            case Kind.Number: sb.Append(number); break;
            case Kind.Bool: sb.Append(b ? "true" : "false"); break;
            case Kind.Array:
            case Kind.Object:
                sb.Append(kind == Kind.Array ? '[' : '{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    if (kind == Kind.Object) { Quote(sb, keys[i]); sb.Append(':'); }
                    list[i].Print(sb);
                }
                sb.Append(kind == Kind.Array ? ']' : '}');
                break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    // Parses one value at s[i] into this node.
    void Read(string s, ref int i)
    {
        SkipSpace(s, ref i);
        if (i >= s.Length) throw Fail(s, i);
        char c = s[i];
        if (c == '{' || c == '[')
        {
            bool isObject = c == '{';
            char close = isObject ? '}' : ']';
            kind = isObject ? Kind.Object : Kind.Array;
            list = new List<JSONObject>();
            if (isObject) keys = new List<string>();
            i++;
            SkipSpace(s, ref i);
            if (i < s.Length && s[i] == close) { i++; return; }
            while (true)
            {
                if (isObject)
                {
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != '"') throw Fail(s, i);
                    keys.Add(ReadString(s, ref i));
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw Fail(s, i);
                    i++;
                }
                var item = new JSONObject();
                item.Read(s, ref i);
                list.Add(item);
                SkipSpace(s, ref i);
                if (i >= s.Length) throw Fail(s, i);
                if (s[i] == close) { i++; return; }
                if (s[i] != ',') throw Fail(s, i);
                i++;
            }
        }
        if (c == '"') { kind = Kind.String; str = ReadString(s, ref i); return; }
        if (Word(s, ref i, "null")) { kind = Kind.Null; return; }
        if (Word(s, ref i, "true")) { kind = Kind.Bool; b = true; return; }
        if (Word(s, ref i, "false")) { kind = Kind.Bool; b = false; return; }
        int start = i;
        while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
        if (!float.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
            throw Fail(s, start);
        kind = Kind.Number;
        number = s.Substring(start, i - start);
    }

    // Reads a quoted string at s[i] (the opening quote) and unescapes it.
    static string ReadString(string s, ref int i)
    {
        var sb = new StringBuilder();
        i++;
        while (i < s.Length && s[i] != '"')
        {
            char c = s[i++];
            if (c != '\\') { sb.Append(c); continue; }
            if (i >= s.Length) break;
            c = s[i++];
            switch (c)
            {
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    int code;
                    if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        throw Fail(s, i);
                    sb.Append((char)code);
                    i += 4;
                    break;
                default: sb.Append(c); break;   // \" \\ \/
            }
        }
        if (i >= s.Length) throw Fail(s, i);
        i++;
        return sb.ToString();
    }

    static bool Word(string s, ref int i, string word)
    {
        if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
        i += word.Length;
        return true;
    }

    static void SkipSpace(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
    }

    static FormatException Fail(string s, int i)
    {
        return new FormatException("JSONObject: bad JSON at " + i + " in: " + (s.Length > 200 ? s.Substring(0, 200) + "..." : s));
    }
}
