// Stand-ins for the Boo runtime helpers that the scripts call,
// and for MiniJSONDecode (over System.Text.Json: objects, lists, long or double, strings, bools, null).
using System;
using System.Linq;
using System.Text.Json;

namespace Boo.Lang {
	public interface ICallable {
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime {
	public static class RuntimeServices {
		// numbers of different types compare by value
		public static bool EqualityOperator(object lhs, object rhs) =>
			IsNumber(lhs) && IsNumber(rhs) ? Convert.ToDouble(lhs) == Convert.ToDouble(rhs) : Equals(lhs, rhs);

		static bool IsNumber(object o) => o is int || o is long || o is float || o is double || o is short || o is byte || o is decimal;
	}
}

namespace MiniJSONDecode {
	public static class Json {
		public static object Deserialize(string json) {
			try {
				using JsonDocument document = JsonDocument.Parse(json);
				return Read(document.RootElement);
			} catch (Exception) {
				return null;
			}
		}

		static object Read(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
