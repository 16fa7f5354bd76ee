// The project's own JSONUtility, absent from the first commit, written from its callers: JSON text to and from plain collections.
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// The framework's System.Text.Json does the reading and writing. Decoded objects become
/// Hashtables, arrays ArrayLists, whole numbers longs, other numbers doubles, and true/false bools.
/// </summary>
public static class JSONUtility
{
	private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static object decode_json(string json)
	{
		using (JsonDocument document = JsonDocument.Parse(json))
		{
			return to_object(document.RootElement);
		}
	}

	/// <summary>
	/// A string gives a quoted JSON string; Hashtables, ArrayLists, arrays and numbers are written
	/// as their JSON form.
	/// </summary>
	public static string encode_json(object value)
	{
		return JsonSerializer.Serialize(value, s_options);
	}

	public static string to_json(this Dictionary<string, string> table)
	{
		return JsonSerializer.Serialize(table, s_options);
	}

	private static object to_object(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = to_object(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(to_object(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (element.TryGetInt64(out whole))
				{
					return whole;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
