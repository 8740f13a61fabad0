// Stand-in for Boomlagoon.JSON, a small JSON library: a JSON object parsed from text and read by
// key, with the parsing handed on to System.Text.Json. Only the members the game calls.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONObject
	{
		readonly JsonElement mElement;

		JSONObject(JsonElement element) { mElement = element; }

		/// <summary>The object the text holds; null when the text is not JSON or not an object.</summary>
		public static JSONObject Parse(string jsonString)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(jsonString))
				{
					if (document.RootElement.ValueKind != JsonValueKind.Object) return null;
					return new JSONObject(document.RootElement.Clone());
				}
			}
			catch (JsonException) { return null; }
		}

		/// <summary>The string under the key; null when there is none.</summary>
		public string GetString(string key)
		{
			JsonElement value;
			return mElement.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
		}

		/// <summary>The number under the key; 0 when there is none.</summary>
		public double GetNumber(string key)
		{
			JsonElement value;
			return mElement.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetDouble() : 0;
		}

		/// <summary>The array under the key; null when there is none.</summary>
		public JSONArray GetArray(string key)
		{
			JsonElement value;
			return mElement.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.Array ? new JSONArray(value) : null;
		}

		internal static JSONObject From(JsonElement element) { return element.ValueKind == JsonValueKind.Object ? new JSONObject(element) : null; }
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly JsonElement mElement;

		internal JSONArray(JsonElement element) { mElement = element; }

		public IEnumerator<JSONValue> GetEnumerator()
		{
			foreach (JsonElement item in mElement.EnumerateArray()) yield return new JSONValue(item);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class JSONValue
	{
		readonly JsonElement mElement;

		internal JSONValue(JsonElement element) { mElement = element; }

		/// <summary>The value as an object; null when it is not one.</summary>
		public JSONObject Obj { get { return JSONObject.From(mElement); } }
	}
}
