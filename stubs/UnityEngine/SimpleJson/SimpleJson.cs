// Stand-in for SimpleJson (a small JSON library): JsonObject, JsonArray and the static class
// SimpleJson.SimpleJson, with the reading and writing handed on to Newtonsoft.Json. Parsed values
// come back as JsonObject, JsonArray, string, bool, null, long (integers) or double (any other
// number); strings that look like dates stay strings. ToString of an object or array is its JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
	/// <summary>A JSON array: a list of parsed values.</summary>
	public class JsonArray : List<object>
	{
		/// <summary>The array as JSON text.</summary>
		public override string ToString() { return SimpleJson.SerializeObject(this); }
	}

	/// <summary>A JSON object: names to parsed values; a missing name throws KeyNotFoundException.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		/// <summary>The object as JSON text.</summary>
		public override string ToString() { return SimpleJson.SerializeObject(this); }
	}

	public static class SimpleJson
	{
		// Fixed settings, so that JsonConvert.DefaultSettings set elsewhere change nothing here.
		static readonly JsonSerializer s_Writer = JsonSerializer.Create(new JsonSerializerSettings
		{
			Formatting = Formatting.None,
			Culture = CultureInfo.InvariantCulture,
		});

		/// <summary>
		/// JSON text of a value: JsonObject and other dictionaries as objects, JsonArray and other
		/// sequences as arrays, any other object by its public fields and properties.
		/// </summary>
		public static string SerializeObject(object json)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(text))
			{
				s_Writer.Serialize(writer, json);
			}
			return text.ToString();
		}

		/// <summary>The value the JSON text holds; text that is not JSON throws SerializationException.</summary>
		public static object DeserializeObject(string json)
		{
			object value;
			if (TryDeserializeObject(json, out value)) return value;
			throw new SerializationException("Invalid JSON string");
		}

		/// <summary>False, with obj null, when json is null, is not JSON or has text after the value.</summary>
		public static bool TryDeserializeObject(string json, out object obj)
		{
			obj = null;
			if (json == null) return false;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					var token = JToken.ReadFrom(reader);
					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment) return false;
					}
					obj = FromToken(token);
					return true;
				}
			}
			catch (JsonException)
			{
				return false;
			}
		}

		static object FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new JsonObject();
					foreach (var property in ((JObject)token).Properties())
						obj[property.Name] = FromToken(property.Value);
					return obj;
				case JTokenType.Array:
					var array = new JsonArray();
					foreach (var item in (JArray)token)
						array.Add(FromToken(item));
					return array;
				case JTokenType.Integer:
					var integer = ((JValue)token).Value;
					if (integer is BigInteger big) return (double)big;
					return Convert.ToInt64(integer, CultureInfo.InvariantCulture);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
