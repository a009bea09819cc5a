/*
 * Turns object graphs into JSON text and back with Json.NET, using settings that copy a binary
 * formatter's behaviour. For any type outside the core library, the serialized members are all of
 * its instance fields, public and private, across its whole base chain. Such objects are created
 * on load without running a constructor. Reference handling writes shared objects once and
 * restores them as shared. Values typed as object are wrapped with their runtime type by
 * BoxConverter. AntiCheatTools protected values are written as their plain values by
 * ProtectedConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

// As a BinaryFormatter saves (the fields, no constructor run on load), in JSON text.
public static class ObjectSerializer
{
	/// <summary>
	/// TypeNameHandling.Auto writes a $type only where the runtime type differs from the declared
	/// one. PreserveReferencesHandling.Objects adds $id/$ref, so cycles and shared instances
	/// survive a round trip.
	/// </summary>
	private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
	{
		ContractResolver = new FieldResolver(),
		TypeNameHandling = TypeNameHandling.Auto,
		PreserveReferencesHandling = PreserveReferencesHandling.Objects,
		Converters = { new ProtectedConverter() },
	};

	public static string SerializeObject(object obj)
	{
		return JsonConvert.SerializeObject(obj, _settings);
	}

	public static T DeserializeObject<T>(string data)
	{
		// A null or empty string gives default(T), e.g. null for a class, instead of a parse
		// error.
		if (string.IsNullOrEmpty(data))
			return default(T);
		return JsonConvert.DeserializeObject<T>(data, _settings);
	}

	/// <summary>
	/// True for any type not defined in the assembly that holds System.Object and not an array,
	/// primitive, enum or delegate. Collections such as List&lt;T&gt; and Dictionary&lt;K,V&gt;
	/// live in that assembly, so they keep Json.NET's normal contracts.
	/// </summary>
	private static bool IsGameType(Type t)
	{
		return t.Assembly != typeof(object).Assembly && !t.IsArray && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t);
	}

	private class FieldResolver : DefaultContractResolver
	{
		private readonly BoxConverter _box = new BoxConverter();

		protected override JsonContract CreateContract(Type objectType)
		{
			// A game type always gets an object contract, even if it implements IEnumerable, so
			// its fields are saved instead of its items. Lists and dictionaries whose items are
			// typed object get BoxConverter on each item.
			JsonContract contract = IsGameType(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
			JsonArrayContract array = contract as JsonArrayContract;
			JsonDictionaryContract dic = contract as JsonDictionaryContract;
			if (array != null && array.CollectionItemType == typeof(object))
				array.ItemConverter = _box;
			if (dic != null && dic.DictionaryValueType == typeof(object))
				dic.ItemConverter = _box;
			return contract;
		}

		protected override JsonObjectContract CreateObjectContract(Type objectType)
		{
			JsonObjectContract contract = base.CreateObjectContract(objectType);
			if (IsGameType(objectType) && !objectType.IsAbstract)
			{
				// GetUninitializedObject skips constructors and field initializers, so a field
				// missing from the JSON stays zero or null. Abstract types are left out because
				// they cannot be instantiated.
				contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
				contract.DefaultCreatorNonPublic = false;
			}
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			if (!IsGameType(type))
				return base.CreateProperties(type, memberSerialization);
			List<JsonProperty> list = new List<JsonProperty>();
			HashSet<string> names = new HashSet<string>();
			// Walks from the type up through its base types, taking DeclaredOnly fields at each
			// level, because a plain GetFields call would not return private fields declared in a
			// base class.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					JsonProperty p = CreateProperty(f, memberSerialization);
					p.ValueProvider = new ReflectionValueProvider(f);
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false;
					// Derived fields are added first, so a base field that reuses a name gets its
					// declaring type as a prefix, e.g. "hp" in a base class Unit becomes
					// "Unit.hp".
					if (!names.Add(p.PropertyName))
						p.PropertyName = t.Name + "." + p.PropertyName;
					if (f.FieldType == typeof(object))
						p.Converter = _box;
					list.Add(p);
				}
			}
			return list;
		}
	}

	// keeps a boxed value's type: an int comes back as an int, not a long
	private class BoxConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(object);
		}

		/// <summary>
		/// Writes {"t": type name with assembly, "v": value}. The value is serialized with its
		/// runtime type as the declared type, so no extra $type is added inside "v".
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			Type t = value.GetType();
			writer.WriteStartObject();
			writer.WritePropertyName("t");
			writer.WriteValue(t.FullName + ", " + t.Assembly.GetName().Name);
			writer.WritePropertyName("v");
			serializer.Serialize(writer, value, t);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			JObject o = JObject.Load(reader);
			// Type.GetType is called with throwOnError true, so a type name that cannot be
			// resolved throws instead of returning null.
			return o["v"].ToObject(Type.GetType((string)o["t"], true), serializer);
		}
	}

	// a protected value (AntiCheatTools) is kept as its plain value: its keys are drawn anew in each run of the game
	private class ProtectedConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			// Applies only to types in the intProtected namespace that have an implicit cast to a
			// type outside that namespace.
			return objectType.Namespace == typeof(AntiCheatTools.ProtectedTypes.intProtected).Namespace && _Cast(objectType, true) != null;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			MethodInfo cast = _Cast(value.GetType(), true);
			serializer.Serialize(writer, cast.Invoke(null, new[] { value }), cast.ReturnType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			MethodInfo cast = _Cast(objectType, false);
			// Reads the plain value as the cast's parameter type, then converts it back to the
			// protected type through the implicit cast.
			return cast.Invoke(null, new[] { serializer.Deserialize(reader, cast.GetParameters()[0].ParameterType) });
		}

		// the implicit cast from the protected type to its plain one, or back
		private static MethodInfo _Cast(Type type, bool toPlain)
		{
			// With toPlain true it finds a cast whose parameter is the type and whose return type
			// is outside its namespace; with false it finds the reverse. It returns null when no
			// such cast exists.
			return type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit"
				&& (toPlain ? m.GetParameters()[0].ParameterType : m.ReturnType) == type
				&& (toPlain ? m.ReturnType : m.GetParameters()[0].ParameterType).Namespace != type.Namespace);
		}
	}
}
