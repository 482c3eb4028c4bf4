// Stand-in for the Unity engine: Resources, reading the folder "Resources" beside the running assembly
// (the build copies src/Resources there). A path is given without extension, '/'-separated, case-insensitive.
//
//   *.prefab  a GameObject template (JSON). Instantiate copies it; the template itself gets no messages.
//             { "name": "Root", "active": true, "tag": "Untagged", "layer": 0, "id": "root",
//               "position": [0,0,0], "rotation": [0,0,0] (local euler degrees), "scale": [1,1,1],
//               "components": [ { "$type": "Namespace.TypeName", "$id": "label", "$enabled": true,
//                                 "someField": 3, "otherField": { "$ref": "label" }, ... } ],
//               "children": [ { ...same as the root... } ] }
//             Every key but "name" is optional. "$type" is a full or plain type name; a component that a
//             [RequireComponent] already added is reused.
//   *.asset   a ScriptableObject (JSON): { "$type": "Namespace.TypeName", "someField": 3, ... }
//   *.mat     a Material (JSON): { "shader": "Shader/Name", "textures": { "_Name": [width, height] } } (textures are
//             blank placeholders of that size; "textures" is optional)
//   *.tex     a Texture2D (JSON): [width, height] (a blank placeholder of that size)
//   other     a TextAsset (text and bytes of the file, any extension, e.g. .txt, .json, .xml, .bytes)
//
// Field values (public or [SerializeField] fields, set by name; for engine types also settable properties):
//   numbers, booleans, strings; enums as a name ("A, B" for flags) or a number;
//   Vector2/3/4, Quaternion, Color, Color32, Rect...: an array of their components in order, or an object by name;
//   arrays and List<T>: JSON arrays; serializable classes and structs: objects of their fields;
//   Object references: null, { "$ref": "id" } (a GameObject or component of the same prefab by its id, or a
//   '/'-separated path of child names from the root; "" is the root), or { "$asset": "Resources/Path" }.
//   A reference to a GameObject given to a component-typed field (or the reverse) is converted with
//   GetComponent / .gameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, List<string>> index;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static string root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void ClearCache()
		{
			cache.Clear();
			index = null;
		}

		static Dictionary<string, List<string>> Index()
		{
			if (index != null)
				return index;
			index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			if (Directory.Exists(root))
				foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					var rel = Path.GetRelativePath(root, file).Replace('\\', '/');
					if (rel.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
						continue;
					var dir = Path.GetDirectoryName(rel)?.Replace('\\', '/');
					var key = string.IsNullOrEmpty(dir) ? Path.GetFileNameWithoutExtension(rel) : dir + "/" + Path.GetFileNameWithoutExtension(rel);
					if (!index.TryGetValue(key, out var list))
						index[key] = list = new List<string>();
					list.Add(file);
				}
			return index;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || !Index().TryGetValue(path.Trim('/'), out var files))
				return null;
			foreach (var file in files)
			{
				var asset = LoadFile(file);
				var result = Fit(asset, systemTypeInstance);
				if (result != null)
					return result;
			}
			return null;
		}

		static Object Fit(Object asset, Type type)
		{
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var templates = cache.Values.OfType<GameObject>().Where(go => go != null)
				.SelectMany(go => go.transform.SelfAndDescendants()).Select(t => t.gameObject)
				.SelectMany(go => new Object[] { go }.Concat(go.components));
			return Engine.TypedArray(type, Engine.FindObjects(type, true).Concat(templates.Where(type.IsInstanceOfType))
				.Concat(cache.Values.OfType<TextAsset>().Where(type.IsInstanceOfType)).Distinct());
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		}

		static Object LoadFile(string file)
		{
			if (cache.TryGetValue(file, out var cached) && cached != null)
				return cached;
			var name = Path.GetFileNameWithoutExtension(file);
			var ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			try
			{
				if (ext == ".prefab")
					asset = new PrefabReader(file).Read();
				else if (ext == ".asset")
					asset = ReadScriptableObject(file);
				else if (ext == ".mat")
					asset = ReadMaterial(file);
				else if (ext == ".tex")
					using (var doc = ParseFile(file))
						asset = new Texture2D(doc.RootElement[0].GetInt32(), doc.RootElement[1].GetInt32());
				else
					asset = new TextAsset(name, File.ReadAllBytes(file));
			}
			catch (Exception e) when (!Engine.rethrowExceptions)
			{
				Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
				return null;
			}
			if (asset != null)
				asset.name = name;
			cache[file] = asset;
			return asset;
		}

		static JsonDocument ParseFile(string file)
		{
			return JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		}

		static Object ReadMaterial(string file)
		{
			using (var doc = ParseFile(file))
			{
				var material = new Material(doc.RootElement.TryGetProperty("shader", out var shader) ? Shader.Find(shader.GetString()) : null);
				if (doc.RootElement.TryGetProperty("textures", out var textures))
					foreach (var texture in textures.EnumerateObject())
						material.SetTexture(texture.Name, new Texture2D(texture.Value[0].GetInt32(), texture.Value[1].GetInt32()));
				return material;
			}
		}

		static Object ReadScriptableObject(string file)
		{
			using (var doc = ParseFile(file))
			{
				var json = doc.RootElement;
				var type = Engine.FindType(json.GetProperty("$type").GetString());
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
					throw new FormatException("unknown ScriptableObject type " + json.GetProperty("$type").GetString());
				var so = ScriptableObject.Create(type);
				new PrefabReader(file).SetFields(so, json);
				ScriptableObject.SendCreated(so);
				return so;
			}
		}

		// Reads a prefab's JSON into an inactive-in-scene template, and field values onto objects.
		sealed class PrefabReader
		{
			readonly string file;
			readonly Dictionary<string, Object> ids = new Dictionary<string, Object>();
			readonly List<KeyValuePair<Object, JsonElement>> pending = new List<KeyValuePair<Object, JsonElement>>();
			GameObject rootObject;

			public PrefabReader(string file)
			{
				this.file = file;
			}

			public GameObject Read()
			{
				using (var doc = ParseFile(file))
				{
					bool was = Engine.loadingTemplate;
					Engine.loadingTemplate = true;
					try
					{
						rootObject = ReadObject(doc.RootElement, null);
						foreach (var p in pending)
							SetFields(p.Key, p.Value);
					}
					finally
					{
						Engine.loadingTemplate = was;
					}
					return rootObject;
				}
			}

			GameObject ReadObject(JsonElement json, Transform parent)
			{
				var go = new GameObject(json.TryGetProperty("name", out var n) ? n.GetString() : "GameObject");
				if (parent != null)
					go.transform.SetParent(parent, false);
				if (json.TryGetProperty("id", out var id))
					ids[id.GetString()] = go;
				if (json.TryGetProperty("active", out var active))
					go.activeSelfValue = active.GetBoolean();
				if (json.TryGetProperty("tag", out var tag))
					go.tag = tag.GetString();
				if (json.TryGetProperty("layer", out var layer))
					go.layer = layer.GetInt32();
				if (json.TryGetProperty("position", out var pos))
					go.transform.localPosition = (Vector3)ReadValue(typeof(Vector3), pos);
				if (json.TryGetProperty("rotation", out var rot))
					go.transform.localEulerAngles = (Vector3)ReadValue(typeof(Vector3), rot);
				if (json.TryGetProperty("scale", out var scale))
					go.transform.localScale = (Vector3)ReadValue(typeof(Vector3), scale);
				if (json.TryGetProperty("components", out var comps))
				{
					var claimed = new HashSet<Component>(go.components);
					foreach (var cj in comps.EnumerateArray())
					{
						var typeName = cj.GetProperty("$type").GetString();
						var type = Engine.FindType(typeName);
						if (type == null || !typeof(Component).IsAssignableFrom(type))
							throw new FormatException("unknown component type " + typeName);
						var c = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
						claimed.Add(c);
						if (cj.TryGetProperty("$id", out var cid))
							ids[cid.GetString()] = c;
						if (cj.TryGetProperty("$enabled", out var en) && c is Behaviour b)
							b.enabledValue = en.GetBoolean();
						pending.Add(new KeyValuePair<Object, JsonElement>(c, cj.Clone()));
					}
				}
				if (json.TryGetProperty("children", out var children))
					foreach (var child in children.EnumerateArray())
						ReadObject(child, go.transform);
				return go;
			}

			public void SetFields(object target, JsonElement json)
			{
				var type = target.GetType();
				var fields = Cloner.SerializedFields(type);
				foreach (var prop in json.EnumerateObject())
				{
					if (prop.Name.StartsWith("$"))
						continue;
					var field = fields.FirstOrDefault(f => f.Name == prop.Name);
					if (field != null)
					{
						field.SetValue(target, ReadValue(field.FieldType, prop.Value));
						continue;
					}
					var property = type.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
					if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
						property.SetValue(target, ReadValue(property.PropertyType, prop.Value));
					else
						throw new FormatException(type.Name + " has no serialized field " + prop.Name);
				}
			}

			object ReadValue(Type type, JsonElement json)
			{
				if (json.ValueKind == JsonValueKind.Null)
					return type.IsValueType ? Activator.CreateInstance(type) : null;
				var nullable = Nullable.GetUnderlyingType(type);
				if (nullable != null)
					type = nullable;
				if (type == typeof(string))
					return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
				if (type == typeof(bool))
					return json.ValueKind == JsonValueKind.Number ? json.GetInt32() != 0 : json.GetBoolean();
				if (type.IsEnum)
					return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
				if (type.IsPrimitive || type == typeof(decimal))
					return Convert.ChangeType(json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText(), type, CultureInfo.InvariantCulture);
				if (typeof(Object).IsAssignableFrom(type) || type == typeof(object) || type.IsInterface)
					return ReadReference(type, json);
				if (type.IsArray)
				{
					var items = json.EnumerateArray().Select(e => ReadValue(type.GetElementType(), e)).ToList();
					var array = Array.CreateInstance(type.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(items[i], i);
					return array;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(type);
					foreach (var e in json.EnumerateArray())
						list.Add(ReadValue(type.GetGenericArguments()[0], e));
					return list;
				}
				// As the engine's serializer does, a class without a parameterless constructor is created uninitialized.
				object value = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				if (json.ValueKind == JsonValueKind.Array)
				{
					var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral).ToArray();
					int i = 0;
					foreach (var e in json.EnumerateArray())
					{
						fields[i].SetValue(value, ReadValue(fields[i].FieldType, e));
						i++;
					}
				}
				else
					SetFields(value, json);
				return value;
			}

			object ReadReference(Type type, JsonElement json)
			{
				Object found = null;
				if (json.TryGetProperty("$asset", out var asset))
				{
					found = Load(asset.GetString());
					if (found == null)
						Debug.LogWarning("Resources: " + file + " refers to a missing asset " + asset.GetString());
				}
				else if (json.TryGetProperty("$ref", out var r))
				{
					var key = r.GetString();
					if (!ids.TryGetValue(key, out found))
						found = key.Length == 0 ? rootObject : rootObject.transform.Find(key)?.gameObject;
					if (found == null)
						throw new FormatException("no object " + key + " in the prefab");
				}
				else
					throw new FormatException("an object reference needs $ref or $asset");
				if (found == null || type.IsInstanceOfType(found))
					return found;
				var go = found as GameObject ?? (found as Component)?.gameObject;
				if (type == typeof(GameObject))
					return go;
				var component = go?.GetComponent(type);
				if (component == null)
					throw new FormatException("the object " + found.name + " has no " + type.Name);
				return component;
			}
		}
	}
}
