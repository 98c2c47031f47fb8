// Stand-in for UnityEngine.JsonUtility: public fields to and from JSON through System.Text.Json.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	/// <summary>
	/// Serializes through one shared options object that keeps fields only, reads numbers given as
	/// strings and reports parse errors as ArgumentException; private fields marked SerializeField,
	/// which Unity includes, are left out here.
	/// </summary>
	public static class JsonUtility
	{
		static JsonSerializerOptions s_options = MakeOptions();

		static JsonSerializerOptions MakeOptions()
		{
			JsonSerializerOptions o = new JsonSerializerOptions();
			o.IncludeFields = true;
			o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
			DefaultJsonTypeInfoResolver r = new DefaultJsonTypeInfoResolver();
			// fields only, as the engine's serializer
			r.Modifiers.Add(info =>
			{
				for (int i = info.Properties.Count - 1; i >= 0; i--)
				{
					if (!(info.Properties[i].AttributeProvider is FieldInfo))
						info.Properties.RemoveAt(i);
				}
			});
			o.TypeInfoResolver = r;
			return o;
		}

		public static string ToJson(object obj)
		{
			if (obj == null)
				return "";
			return JsonSerializer.Serialize(obj, obj.GetType(), s_options);
		}

		public static T FromJson<T>(string json)
		{
			try
			{
				return JsonSerializer.Deserialize<T>(json, s_options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}

		// Sets the public fields named in the JSON object; the others keep their values.
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object)
						throw new ArgumentException("JSON must represent an object type.");
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
						if (f != null && !f.IsInitOnly)
							f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, s_options));
					}
				}
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}
	}
}
