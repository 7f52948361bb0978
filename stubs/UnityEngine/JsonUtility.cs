// Stand-in for UnityEngine.JsonUtility: writes an object's public fields as JSON (properties are
// not serialized by Unity, so only fields are written here).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { ti => { foreach (var p in ti.Properties) if (!(p.AttributeProvider is System.Reflection.FieldInfo)) p.ShouldSerialize = (_, _) => false; } } },
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_options);
    }
}
