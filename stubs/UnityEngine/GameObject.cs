// Stand-in for the Unity engine: GameObject (active state, components, find, messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool inScene;
		internal bool dontDestroyOnLoad;
		int layerValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			inScene = !Engine.loadingTemplate;
			AddComponentInternal(new Transform());
			if (inScene)
				Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var type in components)
				AddComponent(type);
		}

		internal GameObject(bool inScene)
		{
			this.inScene = inScene;
		}

		public Transform transform { get; internal set; }

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return layerValue; }
			set
			{
				if (value < 0 || value > 31)
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				else
					layerValue = value;
			}
		}

		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity reports an error when the tag
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get { return inScene && !destroyed && activeInChain; }
		}

		internal bool activeInChain
		{
			get
			{
				for (var t = transform; (object)t != null; t = t.parentValue)
					if (!t.gameObject.activeSelfValue)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			activeSelfValue = value;
			Engine.RefreshActive(this);
		}

		internal void AddComponentInternal(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is Transform t)
				transform = t;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null)
						AddComponent(req);
			var c = (Component)Activator.CreateInstance(componentType, true);
			AddComponentInternal(c);
			if (inScene && !destroyed)
				Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			foreach (var t in transform.SelfAndDescendants())
				if (includeInactive || t.gameObject.activeInChain)
					yield return t.gameObject;
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Descendants(includeInactive).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Descendants(includeInactive).SelectMany(go => go.components).OfType<T>().ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal bool Deliver(string methodName, object value)
		{
			if (!activeInChain || destroyed)
				return false;
			bool received = false;
			foreach (var mb in components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed)
					continue;
				var method = Messages.FindMethod(mb.GetType(), methodName);
				if (method == null)
					continue;
				received = true;
				Engine.Call(mb, method, value);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				var t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parentValue;
					match = (object)t != null && t.name == parts[i];
				}
				if (match && (!rooted || (object)t.parentValue == null))
					return go;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Only Cube and Sphere get a collider here; Unity also gives a Cylinder primitive a
			// CapsuleCollider.
			if (type == PrimitiveType.Cube)
				go.AddComponent<BoxCollider>();
			else if (type == PrimitiveType.Sphere)
				go.AddComponent<SphereCollider>();
			return go;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Cylinder = 2,
		Cube = 3,
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
