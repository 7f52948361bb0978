using Newtonsoft.Json;

namespace JsonMapper_1_0 {
	/// <summary>
	/// JSON text to objects and back; public fields and properties map by name.
	/// </summary>
	public static class JsonMapper {
		public static T ToObject<T>(string json) {
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string ToJson(object obj) {
			return JsonConvert.SerializeObject(obj);
		}
	}
}
