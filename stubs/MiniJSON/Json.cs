// Stand-in for MiniJSONSS (the studio's copy of MiniJSON): Json.Serialize/Deserialize handed on to System.Text.Json.
// Deserialize gives Dictionary<string,object> for objects, List<object> for arrays, long for integers,
// double for other numbers, bool, string and null; it returns null when the text is not JSON.
// Serialize writes IDictionary, IList, string, bool, numbers (culture-invariant), null, and any other object as its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSONSS
{
	public static class Json
	{
		static readonly JsonWriterOptions _writerOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, _writerOptions))
					Write(writer, obj);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
				writer.WriteNullValue();
			else if (value is string || value is char)
				writer.WriteStringValue(value.ToString());
			else if (value is bool)
				writer.WriteBooleanValue((bool)value);
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)value)
					Write(writer, item);
				writer.WriteEndArray();
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
				writer.WriteNumberValue(Convert.ToInt64(value));
			else if (value is ulong)
				writer.WriteNumberValue((ulong)value);
			else if (value is float)
				WriteReal(writer, (float)value);
			else if (value is double)
				WriteReal(writer, (double)value);
			else if (value is decimal)
				writer.WriteNumberValue((decimal)value);
			else
				writer.WriteStringValue(value.ToString());
		}

		static void WriteReal(Utf8JsonWriter writer, float value)
		{
			if (float.IsFinite(value))
				writer.WriteNumberValue(value);
			else
				writer.WriteNullValue();
		}

		static void WriteReal(Utf8JsonWriter writer, double value)
		{
			if (double.IsFinite(value))
				writer.WriteNumberValue(value);
			else
				writer.WriteNullValue();
		}
	}
}
