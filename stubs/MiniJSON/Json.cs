// Stand-in for the MiniJSON parser: reads and writes JSON through System.Text.Json, with the boxed types the game unboxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace AmplitudeNS.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;; whole numbers are
		/// boxed int (long when too large for int), other numbers float. Invalid JSON gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}

			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, options))
				{
					WriteValue(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Number:
					// MiniJSON itself boxes whole numbers as long and other numbers as double;
					// here they come back as int (long only past int range) and float, so code
					// casting to long or double fails.
					return ToNumber(element);
				default:
					return null;
			}
		}

		private static object ToNumber(JsonElement element)
		{
			string text = element.GetRawText();
			if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
			{
				int intValue;
				if (element.TryGetInt32(out intValue))
				{
					return intValue;
				}
				long longValue;
				if (element.TryGetInt64(out longValue))
				{
					return longValue;
				}
			}
			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static void WriteValue(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
				return;
			}

			if (value is string)
			{
				writer.WriteStringValue((string)value);
				return;
			}

			if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
				return;
			}

			if (value is char)
			{
				writer.WriteStringValue(value.ToString());
				return;
			}

			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dictionary)
				{
					writer.WritePropertyName(entry.Key.ToString());
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
				return;
			}

			var enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				writer.WriteStartArray();
				foreach (object item in enumerable)
				{
					WriteValue(writer, item);
				}
				writer.WriteEndArray();
				return;
			}

			// Enums go out as their number; MiniJSON writes enums, like other unknown values, as
			// the string of their name.
			if (value is Enum)
			{
				WriteValue(writer, Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture));
				return;
			}

			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return;
			}

			if (value is uint || value is ulong)
			{
				writer.WriteNumberValue(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
				return;
			}

			if (value is float || value is double || value is decimal)
			{
				WriteFraction(writer, value);
				return;
			}

			writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Non-whole types keep a decimal point ("5.0"), so they read back as float, not int.
		/// </summary>
		private static void WriteFraction(Utf8JsonWriter writer, object value)
		{
			string text;
			if (value is decimal)
			{
				text = ((decimal)value).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				double number = value is float ? (float)value : (double)value;
				if (double.IsNaN(number) || double.IsInfinity(number))
				{
					writer.WriteNullValue();
					return;
				}
				text = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture);
			}

			// MiniJSON writes a whole float such as 5f as plain 5; the added ".0" makes it differ
			// here.
			if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
			{
				text += ".0";
			}
			writer.WriteRawValue(text);
		}
	}
}
