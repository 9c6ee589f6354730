// Stand-in for the JSONObject script (a third-party JSON reader): parses with System.Text.Json; text that is not JSON throws.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
    public string str;
    public float f;
    readonly List<JSONObject> list = new List<JSONObject>();
    readonly List<string> keys = new List<string>();

    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        using (JsonDocument doc = JsonDocument.Parse(text))
        {
            Read(doc.RootElement);
        }
    }

    JSONObject(JsonElement e)
    {
        Read(e);
    }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                f = float.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                break;
        }
    }

    public int Count { get { return list.Count; } }

    public JSONObject this[int index] { get { return list[index]; } }

    /// <summary>The field's value, or null when this is not an object or has no such field.</summary>
    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }
}
