// Stand-in for the TinyJSON serialiser (headless): JSON.Dump, JSON.Load(...).Make<T>(), [Exclude], [Include], [AfterDecode], handed on to System.Text.Json.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace TinyJSON
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class Exclude : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class Include : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class AfterDecode : Attribute { }

	// Saved: public fields and [Include] members, less [Exclude]; enums by name; floats, dates and longs round-trip exactly (invariant).
	public static class JSON
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		internal static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			Converters = { new JsonStringEnumConverter(), new ExactString() },
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Shape } },
		};

		static void Shape(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			var type = info.Type;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
			{
				var m = info.Properties[i].AttributeProvider as MemberInfo;
				if (m == null || m.IsDefined(typeof(Exclude), true) || (m is PropertyInfo && !m.IsDefined(typeof(Include), true))) info.Properties.RemoveAt(i);
			}
			foreach (var m in type.GetMembers(All).Where(m => m.IsDefined(typeof(Include), true) && !m.IsDefined(typeof(Exclude), true)))
			{
				if (m is FieldInfo f && !f.IsPublic) Add(info, m.Name, f.FieldType, f.GetValue, f.SetValue);
				else if (m is PropertyInfo p && p.GetMethod?.IsPublic != true) Add(info, m.Name, p.PropertyType, p.GetValue, p.SetValue);
			}
			if (info.CreateObject == null && !type.IsAbstract && type.GetConstructor(All, Type.EmptyTypes) != null) info.CreateObject = () => Activator.CreateInstance(type, true);
			var after = type.GetMethods(All).Where(m => m.IsDefined(typeof(AfterDecode), true) && m.GetParameters().Length == 0).ToArray();
			if (after.Length > 0) info.OnDeserialized = o => { foreach (var m in after) m.Invoke(o, null); };
		}

		static void Add(JsonTypeInfo info, string name, Type type, Func<object, object> get, Action<object, object> set)
		{
			var p = info.CreateJsonPropertyInfo(type, name);
			p.Get = get;
			p.Set = set;
			info.Properties.Add(p);
		}

		public static string Dump(object data) => data == null ? "null" : JsonSerializer.Serialize(data, data.GetType(), options);

		public static Variant Load(string json) => new Variant(JsonNode.Parse(json));
	}

	// Text that JSON can't hold exactly (broken UTF-16) is refused rather than saved altered.
	sealed class ExactString : JsonConverter<string>
	{
		static readonly System.Text.UTF8Encoding strict = new System.Text.UTF8Encoding(false, true);
		public override string Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.GetString();
		public override void Write(Utf8JsonWriter w, string v, JsonSerializerOptions o) { strict.GetByteCount(v); w.WriteStringValue(v); }
		public override string ReadAsPropertyName(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.GetString();
		public override void WriteAsPropertyName(Utf8JsonWriter w, string v, JsonSerializerOptions o) { strict.GetByteCount(v); w.WritePropertyName(v); }
	}

	/// <summary>
	/// Unlike TinyJSON's Variant, this one has no indexer and no implicit conversions to numbers or
	/// strings; the only ways to read it are Make&lt;T&gt; and ToString.
	/// </summary>
	public class Variant
	{
		readonly JsonNode node;
		internal Variant(JsonNode node) { this.node = node; }
		public T Make<T>() => node == null ? default : node.Deserialize<T>(JSON.options);
		public override string ToString() => node?.ToJsonString(JSON.options) ?? "null";
	}
}
