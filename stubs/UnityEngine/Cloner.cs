// Stand-in for the Unity engine: what Instantiate copies. A GameObject is copied with its children and its
// components' serialized fields (public or [SerializeField], of serializable types; every field for the engine's
// own components); references to objects inside the copied hierarchy point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies objects for Instantiate. A GameObject's hierarchy is rebuilt in two passes: the first
	/// creates every object and component and records each in a reference map, and the second
	/// copies transforms, enabled flags and serialized fields through that map, so references
	/// inside the hierarchy land on the copies. An object that is neither a GameObject nor a
	/// Component is copied alone. Copies made while Engine.loadingTemplate is set are not entered
	/// in the scene and get no Awake or OnEnable here.
	/// </summary>
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] stopTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object), typeof(ValueType), typeof(ScriptableObject) };

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		// Fields that Unity would serialize for this type (all instance fields for the engine's own types).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var cached))
					return cached;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && !stopTypes.Contains(t); t = t.BaseType)
				{
					bool engine = IsEngineType(t);
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializableType(f.FieldType)))
							list.Add(f);
					}
				}
				return fieldCache[type] = list.ToArray();
			}
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			if (IsEngineType(t))
				return true;
			if (t.Assembly == typeof(object).Assembly || t.IsGenericType || t.IsAbstract)
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
				return CloneAsset(original);

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var sources = srcGo.transform.SelfAndDescendants().ToList();
			foreach (var t in sources)
			{
				var src = t.gameObject;
				var go = new GameObject(false) { name = src.name, tag = src.tag, isStatic = src.isStatic, hideFlags = src.hideFlags };
				go.layer = src.layer;
				go.activeSelfValue = src.activeSelfValue;
				map[src] = go;
				foreach (var c in src.components)
				{
					var copy = c is Transform ? new Transform() : (Component)Activator.CreateInstance(c.GetType(), true);
					go.AddComponentInternal(copy);
					map[c] = copy;
				}
			}
			foreach (var t in sources)
			{
				var nt = (Transform)map[t];
				nt.localPosition = t.localPosition;
				nt.localRotation = t.localRotation;
				nt.localScale = t.localScale;
				if (t != srcGo.transform)
				{
					nt.parentValue = (Transform)map[t.parentValue];
					nt.parentValue.children.Add(nt);
				}
				foreach (var c in t.gameObject.components)
				{
					var copy = (Component)map[c];
					if (c is Behaviour b)
						((Behaviour)copy).enabledValue = b.enabledValue;
					if (!(c is Transform))
						CopyFields(c, copy, map);
				}
			}

			var root = (GameObject)map[srcGo];
			root.name = srcGo.name + "(Clone)";
			root.transform.position = position ?? srcGo.transform.position;
			root.transform.rotation = rotation ?? srcGo.transform.rotation;

			bool inScene = !Engine.loadingTemplate;
			foreach (var t in sources)
			{
				var go = (GameObject)map[t.gameObject];
				go.inScene = inScene;
				if (!inScene)
					continue;
				Engine.Register(go);
				foreach (var mb in go.components.OfType<MonoBehaviour>())
					Engine.behaviours.Add(mb);
			}
			Engine.RefreshActive(root);
			return (Object)map[original];
		}

		static Object CloneAsset(Object original)
		{
			Object copy;
			if (original is ScriptableObject)
			{
				copy = ScriptableObject.CreateInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy });
			}
			else
			{
				copy = original.CloneBase();
				if (!(copy is TextAsset))
					Engine.assets.Add(copy);
			}
			copy.name = original.name + "(Clone)";
			copy.hideFlags = original.hideFlags;
			return copy;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out var mapped) ? mapped : o;
			var t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
				return value;
			// A plain serializable object reached twice is copied once, so both fields share that
			// copy, and cycles end through the map. Unity's serializer, without
			// SerializeReference, writes such objects inline, so each field would get its own
			// copy.
			if (!t.IsValueType && map.TryGetValue(value, out var done))
				return done;
			if (value is Array array)
			{
				if (array.Rank != 1)
					return value;
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (var item in (IList)value)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (!IsSerializableType(t) || t.Assembly == typeof(object).Assembly)
				return value;
			if (t.IsValueType && (IsEngineType(t) || SerializedFields(t).All(f => f.FieldType.IsValueType)))
				return value;
			object clone;
			try
			{
				clone = t.IsValueType ? value : Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
			if (!t.IsValueType)
				map[value] = clone;
			CopyFields(value, clone, map);
			return clone;
		}
	}
}
