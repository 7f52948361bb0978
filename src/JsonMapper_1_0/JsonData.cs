/*
 * Holds one JSON value as a tagged union: `type` says which value field is meaningful, and the Is*
 * helpers test that tag. GetNumber reads either numeric kind as a double.
 */
using System.Collections.Generic;

namespace JsonMapper_1_0 {
	public class JsonData {
		public Type type;

		public bool BoolValue;
		public long IntegerValue;
		public double FloatingValue;
		public string StringValue;

		public List<JsonData> ArrayValue;
		public Dictionary<string, JsonData> ObjectValue;

		public bool IsNull() {
			return this.type == Type.Null;
		}
		public bool IsBool() {
			return this.type == Type.Bool;
		}
		public bool IsInteger() {
			return this.type == Type.Integer;
		}
		public bool IsFloating() {
			return this.type == Type.Floating;
		}
		public bool IsString() {
			return this.type == Type.String;
		}
		public bool IsArray() {
			return this.type == Type.Array;
		}
		public bool IsObject() {
			return this.type == Type.Object;
		}
		public bool IsNumber() {
			return this.IsInteger() || this.IsFloating();
		}
		/// <summary>
		/// Any tag other than Integer falls through to FloatingValue, so a non-number returns
		/// whatever that field holds.
		/// </summary>
		public double GetNumber() {
			if (this.IsInteger()) {
				return this.IntegerValue;
			}
			return this.FloatingValue;
		}

		public enum Type {
			Null,
			Bool,
			Integer,
			Floating,
			String,
			Array,
			Object
		}
	}
}
