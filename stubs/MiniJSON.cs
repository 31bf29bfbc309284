// Stand-in for MiniJSON: Json.Deserialize gives Dictionary<string, object>, List<object>, string, long, double,
// bool or null (null for text that is not JSON); Json.Serialize writes those and other numbers, chars, lists and
// dictionaries. System.Text.Json does the reading and writing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return Read(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var map = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						map[property.Name] = Read(property.Value);
					return map;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			switch (value)
			{
				case null:
					writer.WriteNullValue();
					break;
				case string text:
					writer.WriteStringValue(text);
					break;
				case bool flag:
					writer.WriteBooleanValue(flag);
					break;
				case char letter:
					writer.WriteStringValue(letter.ToString());
					break;
				case IDictionary map:
					writer.WriteStartObject();
					foreach (DictionaryEntry entry in map)
					{
						writer.WritePropertyName(entry.Key.ToString());
						Write(writer, entry.Value);
					}
					writer.WriteEndObject();
					break;
				case IEnumerable list:
					writer.WriteStartArray();
					foreach (object item in list)
						Write(writer, item);
					writer.WriteEndArray();
					break;
				case float single:
					writer.WriteNumberValue(single);
					break;
				case double number:
					writer.WriteNumberValue(number);
					break;
				case decimal money:
					writer.WriteNumberValue(money);
					break;
				case ulong big:
					writer.WriteNumberValue(big);
					break;
				case sbyte or byte or short or ushort or int or uint or long:
					writer.WriteNumberValue(Convert.ToInt64(value));
					break;
				default:
					writer.WriteStringValue(value.ToString());
					break;
			}
		}
	}
}
