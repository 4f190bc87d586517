// Stand-in for the JSONObject library, over System.Text.Json.
using System.Linq;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement value;

    // Text that is not JSON makes an empty object (Count 0), as the library does.
    public JSONObject(string text)
    {
        try { value = JsonSerializer.Deserialize<JsonElement>(text); }
        catch (JsonException) { }
    }

    JSONObject(JsonElement value) { this.value = value; }

    public int Count => value.ValueKind == JsonValueKind.Object ? value.EnumerateObject().Count()
        : value.ValueKind == JsonValueKind.Array ? value.GetArrayLength() : 0;

    // The i-th field value of an object, or the i-th item of an array.
    public JSONObject this[int index] => new JSONObject(value.ValueKind == JsonValueKind.Object
        ? value.EnumerateObject().ElementAt(index).Value : value[index]);

    public bool HasFields(string[] names) => value.ValueKind == JsonValueKind.Object && names.All(n => value.TryGetProperty(n, out _));

    public JSONObject GetField(string name) =>
        value.ValueKind == JsonValueKind.Object && value.TryGetProperty(name, out var v) ? new JSONObject(v) : null;

    // A string as written between its quotes, escapes left as they are.
    public string str => value.ValueKind == JsonValueKind.String ? value.GetRawText()[1..^1] : null;

    // The text as written, less the whitespace outside strings.
    public override string ToString()
    {
        var sb = new StringBuilder();
        bool inString = false, escaped = false;
        foreach (char c in value.ValueKind == JsonValueKind.Undefined ? "" : value.GetRawText())
        {
            if (inString)
            {
                if (escaped) escaped = false;
                else if (c == '\\') escaped = true;
                else if (c == '"') inString = false;
            }
            else if (char.IsWhiteSpace(c)) continue;
            else if (c == '"') inString = true;
            sb.Append(c);
        }
        return sb.ToString();
    }
}
