/*
 * Turns JSON text into objects and back with Newtonsoft.Json. A request for JsonData parses the
 * text into a JToken tree, which ToJsonData copies node by node; any other type, and ToJson, go
 * straight through JsonConvert.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonMapper_1_0 {
	/// <summary>
	/// JSON text to objects and back; public fields and properties map by name.
	/// </summary>
	public static class JsonMapper {
		public static T ToObject<T>(string json) {
			if (typeof(T) == typeof(JsonData)) {
				return (T)(object)ToJsonData(JToken.Parse(json));
			}
			return JsonConvert.DeserializeObject<T>(json);
		}

		static JsonData ToJsonData(JToken token) {
			var data = new JsonData();
			// Token kinds with no case here, such as null, fall through and give a JsonData whose
			// type and value stay as its constructor left them.
			switch (token.Type) {
				case JTokenType.Boolean:
					data.type = JsonData.Type.Bool;
					data.BoolValue = (bool)token;
					break;
				case JTokenType.Integer:
					data.type = JsonData.Type.Integer;
					data.IntegerValue = (long)token;
					break;
				case JTokenType.Float:
					data.type = JsonData.Type.Floating;
					data.FloatingValue = (double)token;
					break;
				case JTokenType.String:
					data.type = JsonData.Type.String;
					data.StringValue = (string)token;
					break;
				case JTokenType.Array:
					data.type = JsonData.Type.Array;
					// Each element recurses, so nested arrays and objects are copied to any depth.
					data.ArrayValue = token.Select(ToJsonData).ToList();
					break;
				case JTokenType.Object:
					data.type = JsonData.Type.Object;
					data.ObjectValue = ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToJsonData(p.Value));
					break;
			}
			return data;
		}

		public static string ToJson(object obj) {
			return JsonConvert.SerializeObject(obj);
		}
	}
}
