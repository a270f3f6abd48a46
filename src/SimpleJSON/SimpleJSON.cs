/*
 * Wraps System.Text.Json in a small read-only node API. JSON.Parse builds a root JSONNode, string
 * indexers walk into objects, and Value, AsInt and the implicit string conversion read leaf
 * values. A missing key or a lookup on a non-object yields a node with no element rather than
 * null, so chained lookups do not throw. Operator ! tests for such a node or for a JSON null.
 */
using System;
using System.Text.Json;

namespace SimpleJSON
{
	public enum JSONNodeType
	{
		/// <summary>
		/// Values start at 1, so default(JSONNodeType) matches no member.
		/// </summary>
		Array = 1,
		Object = 2,
		String = 3,
		Number = 4,
		NullValue = 5,
		Boolean = 6,
		None = 7,
	}
	public enum JSONTextMode
	{
		Compact,
		Indent
	}

	public class JSONNode
	{
		/// <summary>
		/// Null marks an absent node, which Tag reports as None.
		/// </summary>
		readonly JsonElement? element;

		JSONNode(JsonElement? element) { this.element = element; }

		public JSONNodeType Tag
		{
			get
			{
				if (element == null) return JSONNodeType.None;
				switch (element.Value.ValueKind)
				{
					case JsonValueKind.Array: return JSONNodeType.Array;
					case JsonValueKind.Object: return JSONNodeType.Object;
					case JsonValueKind.String: return JSONNodeType.String;
					case JsonValueKind.Number: return JSONNodeType.Number;
					case JsonValueKind.True:
					case JsonValueKind.False: return JSONNodeType.Boolean;
					default: return JSONNodeType.NullValue;
				}
			}
		}

		public JSONNode this[string key]
		{
			get
			{
				JsonElement value;
				return new JSONNode(Tag == JSONNodeType.Object && element.Value.TryGetProperty(key, out value) ? value : (JsonElement?)null);
			}
		}

		public string Value
		{
			get
			{
				switch (Tag)
				{
					case JSONNodeType.None:
					case JSONNodeType.NullValue: return null;
					case JSONNodeType.String: return element.Value.GetString();
					// Numbers, booleans, arrays and objects return their raw JSON text, for
					// example true or [1,2].
					default: return element.Value.GetRawText();
				}
			}
		}

		public int AsInt
		{
			get
			{
				double number;
				// Numbers truncate toward zero, so 2.9 becomes 2; a string such as "7" is parsed
				// with invariant culture, and anything unparsable gives 0.
				if (Tag == JSONNodeType.Number) return (int)element.Value.GetDouble();
				return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? (int)number : 0;
			}
		}

		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

		public static bool operator !(JSONNode node) { return node == null || node.Tag == JSONNodeType.None || node.Tag == JSONNodeType.NullValue; }

		/// <summary>
		/// Clone copies the root element so that it stays usable on its own, apart from the
		/// JsonDocument that parsed it.
		/// </summary>
		public static JSONNode Parse(string json) { return new JSONNode(JsonDocument.Parse(json).RootElement.Clone()); }
	}

	public static class JSON
	{
		public static JSONNode Parse(string json) { return JSONNode.Parse(json); }
	}
}
