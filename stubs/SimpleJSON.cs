// Stand-in for SimpleJSON, through System.Text.Json: parsing, keys, arrays and string values.
// A missing key gives a node whose string is null and whose array is empty; text that is not JSON
// parses to nothing.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse (string text)
		{
			try {
				return new JSONNode (JsonDocument.Parse (text).RootElement);
			} catch (JsonException) {
				return null;
			}
		}
	}

	public class JSONNode
	{
		readonly JsonElement element;

		internal JSONNode (JsonElement element)
		{
			this.element = element;
		}

		public JSONNode this [string key] {
			get {
				JsonElement child = default;
				if (element.ValueKind == JsonValueKind.Object)
					element.TryGetProperty (key, out child);
				return new JSONNode (child);
			}
		}

		public IEnumerable<JSONNode> AsArray {
			get {
				if (element.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in element.EnumerateArray ())
						yield return new JSONNode (item);
			}
		}

		public static implicit operator string (JSONNode node)
		{
			JsonValueKind kind = node.element.ValueKind;
			return kind == JsonValueKind.String ? node.element.GetString () : kind == JsonValueKind.Undefined || kind == JsonValueKind.Null ? null : node.element.GetRawText ();
		}
	}
}
