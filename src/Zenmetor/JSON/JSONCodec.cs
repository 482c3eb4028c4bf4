/*
 * Serializes and deserializes objects with Newtonsoft.Json, using one shared settings object.
 * Resolver chooses the members that are written, keeps readonly fields from being read back,
 * attaches TypesafeIdListConverter to members that carry TypesafeJSONAttribute, and sends classes
 * with JSONObjectTypeAttribute through ObjectTypeConverter. Both converters call FindType to turn
 * a stored class name back into a type, which must derive from the declared one. GameTypesBinder
 * separately limits the $type names from TypeNameHandling.Auto to this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Zenmetor.JSON
{
	// Public fields, private fields marked [SerializeField], properties with public get and set.
	// Enums are written by name; a class marked [JSONObjectType(key, value)] is written as
	// {key: class name, value: {fields}} so that a field declared as its base reads back the derived class.
	public static class JSONCodec
	{
		/// <summary>
		/// Every Encode and Decode call shares these settings. Replace makes reading build fresh
		/// objects and collections instead of appending to ones a constructor already filled, and
		/// RoundtripKind keeps each DateTime's Kind as written.
		/// </summary>
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
			// A derived object in a field declared as its base (CompletedRepeatableMissionData in
			// PlayerData.CompletedMissions_02) keeps its class; only the game's own classes are read back.
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new GameTypesBinder(),
		};

		/// <summary>
		/// pretty changes only the indentation, never the content.
		/// </summary>
		public static string Encode(object obj, bool pretty = false)
		{
			return JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None, settings);
		}

		public static T Decode<T>(string json)
		{
			// A failure in FindType or in the binder reaches the caller as a
			// JsonSerializationException from this call.
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		static Type FindType(string name, Type baseType)
		{
			// An exact match on the short or full name returns the declared type without scanning
			// the assembly.
			if (baseType.Name == name || baseType.FullName == name)
				return baseType;
			// Only the declared type's assembly is searched, and a match must be assignable to the
			// declared type; if two types share a short name, whichever GetTypes lists first is
			// taken.
			Type found = baseType.Assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t));
			// An unknown name, or one that is not a subtype, throws rather than falling back to
			// the declared type.
			if (found == null)
				throw new JsonSerializationException("JSONCodec: type " + name + " is not a " + baseType.Name);
			return found;
		}

		class Resolver : DefaultContractResolver
		{
			/// <summary>
			/// Walks from the type up through its bases, one level at a time with DeclaredOnly so
			/// each level's private fields are seen. Derived levels come first, so a derived member
			/// hides a base member with the same name.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(flags))
					{
						// Public fields and [SerializeField] fields are taken, minus those marked
						// [NonSerialized].
						if ((f.IsPublic || f.IsDefined(typeof(UnityEngine.SerializeField), true)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !members.Any(m => m.Name == f.Name))
							members.Add(f);
					}
					foreach (PropertyInfo p in t.GetProperties(flags))
					{
						// GetGetMethod and GetSetMethod without arguments return only public
						// accessors, so a property with a private setter is skipped, as are
						// indexers.
						if (p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null && !members.Any(m => m.Name == p.Name))
							members.Add(p);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				// Forced readable so that private [SerializeField] fields are written. Readonly
				// fields are still written but are never assigned on reading.
				property.Readable = true;
				property.Writable = !(member is FieldInfo) || !((FieldInfo)member).IsInitOnly;
				// The converter is set per member, so only lists marked with the attribute use the
				// wrapped id format.
				var typesafe = member.GetCustomAttribute<TypesafeJSONAttribute>();
				if (typesafe != null)
					property.Converter = new TypesafeIdListConverter(typesafe);
				return property;
			}

			protected override JsonConverter ResolveContractConverter(Type objectType)
			{
				// Looked up with inherit true, so a marked base class sends every subclass through
				// ObjectTypeConverter as well.
				var objectTypeAttr = objectType.GetCustomAttribute<JSONObjectTypeAttribute>(true);
				return objectTypeAttr != null ? new ObjectTypeConverter(objectTypeAttr) : base.ResolveContractConverter(objectType);
			}
		}

		class GameTypesBinder : DefaultSerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = base.BindToType(assemblyName, typeName);
				// Any type from outside this assembly is rejected, even if it exists elsewhere.
				if (type.Assembly != typeof(JSONCodec).Assembly)
					throw new JsonSerializationException("JSONCodec: type " + typeName + " is not a game type");
				return type;
			}
		}

		class ObjectTypeConverter : JsonConverter
		{
			readonly JSONObjectTypeAttribute attr;

			public ObjectTypeConverter(JSONObjectTypeAttribute attr)
			{
				this.attr = attr;
			}

			public override bool CanConvert(Type objectType)
			{
				// Always true, because the converter is attached only by ResolveContractConverter
				// for marked types.
				return true;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				// Members are written from the contract by hand; serializing the value itself
				// would come back to this converter and recurse without end.
				var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
				writer.WriteStartObject();
				writer.WritePropertyName(attr.typeTableKey);
				// Only the short name is written, and FindType accepts either the short or the
				// full name.
				writer.WriteValue(value.GetType().Name);
				writer.WritePropertyName(attr.typeTableValue);
				writer.WriteStartObject();
				foreach (JsonProperty p in contract.Properties)
				{
					object v = p.ValueProvider.GetValue(value);
					writer.WritePropertyName(p.PropertyName);
					// The member converter is called directly because members are written by hand
					// here; a null value goes through Serialize, which writes null.
					if (p.Converter != null && v != null)
						p.Converter.WriteJson(writer, v, serializer);
					else
						serializer.Serialize(writer, v);
				}
				writer.WriteEndObject();
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				JObject jo = JObject.Load(reader);
				Type type = objectType;
				JToken body = jo;
				// Without both wrapper keys, the whole object is read as plain fields of the
				// declared type.
				if (jo[attr.typeTableKey] != null && jo[attr.typeTableValue] is JObject)
				{
					type = FindType((string)jo[attr.typeTableKey], objectType);
					body = jo[attr.typeTableValue];
				}
				// DefaultCreator needs a parameterless constructor; Populate fills the new object
				// without coming back into this converter.
				object obj = ((JsonObjectContract)serializer.ContractResolver.ResolveContract(type)).DefaultCreator();
				using (JsonReader bodyReader = body.CreateReader())
				{
					serializer.Populate(bodyReader, obj);
				}
				return obj;
			}
		}

		// A list of ids whose elements are written as {key: element type, value: id} and checked on reading.
		class TypesafeIdListConverter : JsonConverter
		{
			readonly TypesafeJSONAttribute attr;

			public TypesafeIdListConverter(TypesafeJSONAttribute attr)
			{
				this.attr = attr;
			}

			public override bool CanConvert(Type objectType)
			{
				return true;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartArray();
				// Each id becomes one object, so with key "t", value "id" and element type Foo,
				// the list ["a"] becomes [{"t":"Foo","id":"a"}].
				foreach (string id in (IEnumerable<string>)value)
				{
					writer.WriteStartObject();
					writer.WritePropertyName(attr.key);
					writer.WriteValue(attr.elementType.Name);
					writer.WritePropertyName(attr.value);
					writer.WriteValue(id);
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				var ids = new List<string>();
				foreach (JToken item in JArray.Load(reader))
				{
					// Wrapped elements have their type name checked by FindType, which throws on a
					// mismatch; plain string elements are accepted unchecked.
					if (item is JObject)
					{
						FindType((string)item[attr.key], attr.elementType);
						ids.Add((string)item[attr.value]);
					}
					else
					{
						ids.Add((string)item);
					}
				}
				// The result matches the member: a string[] for array members and a List<string>
				// otherwise.
				return objectType.IsArray ? (object)ids.ToArray() : ids;
			}
		}
	}
}
