// Stand-in for the Unity engine: renderers, meshes, materials, shaders, textures and render settings.
// They keep what the code reads back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		int m_InstancedBy;

		public bool enabled { get; set; } = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				else
					m_Materials = (Material[])m_Materials.Clone();
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material material
		{
			get
			{
				InstanceMaterials();
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				InstanceMaterials();
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		void InstanceMaterials()
		{
			if (m_InstancedBy == GetInstanceID())
				return;
			m_InstancedBy = GetInstanceID();
			m_Materials = (Material[])m_Materials.Clone();
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
					m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
					return base.bounds;
				return TransformBounds(mesh.bounds, transform);
			}
		}

		internal static Bounds TransformBounds(Bounds local, Transform t)
		{
			Vector3 c = local.center, e = local.extents;
			Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}

	public class LineRenderer : Renderer
	{
		/// <summary>
		/// These LineRenderer calls ignore their arguments, so no vertex count, positions or colors
		/// are kept, unlike Unity.
		/// </summary>
		public void SetVertexCount(int count)
		{
		}

		public void SetPosition(int index, Vector3 position)
		{
		}

		public void SetColors(Color start, Color end)
		{
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		int m_InstancedBy;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_InstancedBy = 0;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (m_InstancedBy != GetInstanceID() && m_Mesh != null)
				{
					m_Mesh = Object.Instantiate(m_Mesh);
					m_InstancedBy = GetInstanceID();
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_InstancedBy = GetInstanceID();
			}
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];

		static T[] Copy<T>(T[] array)
		{
			return array != null ? (T[])array.Clone() : new T[0];
		}

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		/// <summary>
		/// Here bounds change only when set; Unity recalculates them when triangles are assigned.
		/// </summary>
		public Bounds bounds { get; set; }
		public int vertexCount { get { return m_Vertices.Length; } }
	}

	public class Material : Object
	{
		// Property tables are copied on each write, so a copy made by Instantiate never shares changes.
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public string[] shaderKeywords { get; set; } = new string[0];
		int m_RenderQueue = -1;

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; }
			set { m_RenderQueue = value; }
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			shaderKeywords = (string[])mat.shaderKeywords.Clone();
			m_RenderQueue = mat.m_RenderQueue;
			m_Colors = mat.m_Colors;
			m_Textures = mat.m_Textures;
		}

		static void Set<T>(ref Dictionary<string, T> dict, string name, T value)
		{
			dict = new Dictionary<string, T>(dict);
			dict[name] = value;
		}

		static T Get<T>(Dictionary<string, T> dict, string name, T fallback)
		{
			T value;
			return dict.TryGetValue(name, out value) ? value : fallback;
		}

		/// <summary>
		/// Only the "Queue" tag gets an answer, taken from renderQueue thresholds, and any other
		/// tag gives defaultValue; Unity reads tags from the shader.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks, string defaultValue = "")
		{
			if (tag == "Queue")
				return renderQueue >= 4000 ? "Overlay" : renderQueue >= 3000 ? "Transparent" : renderQueue >= 2450 ? "AlphaTest" : renderQueue >= 2000 ? "Geometry" : "Background";
			return defaultValue;
		}

		/// <summary>
		/// Always true here; Unity returns false when the pass should not be rendered.
		/// </summary>
		public bool SetPass(int pass)
		{
			return true;
		}

		/// <summary>
		/// SetFloat, SetVector and SetMatrix ignore their values in this stub, unlike Unity, where
		/// the material keeps them.
		/// </summary>
		public void SetFloat(string propertyName, float value) { }
		public void SetColor(string propertyName, Color value) { Set(ref m_Colors, propertyName, value); }
		public Color GetColor(string propertyName) { return Get(m_Colors, propertyName, Color.white); }
		public void SetVector(string propertyName, Vector4 value) { }
		public void SetTexture(string propertyName, Texture value) { Set(ref m_Textures, propertyName, value); }
		public Texture GetTexture(string propertyName) { return Get(m_Textures, propertyName, null); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		public int maximumLOD { get; set; } = -1;
		public int renderQueue { get; set; } = 2000;

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// <summary>
		/// Any non-empty name gives a cached shader, created on first request; Unity returns null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader))
				s_Shaders[name] = shader = new Shader(name);
			return shader;
		}

		/// <summary>
		/// Global shader keywords and values are discarded in this stub; Unity applies them to all
		/// shaders.
		/// </summary>
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalColor(string propertyName, Color value) { }
		public static void SetGlobalVector(string propertyName, Vector4 value) { }
		public static void SetGlobalTexture(string propertyName, Texture value) { }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 value) { }
	}

	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
		{
		}
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7,
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
	}

	public enum TextureWrapMode
	{
		Clamp = 1
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// format and mipmap are ignored, and SetPixel and Apply below keep no pixels, unlike
		/// Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}
	}

	public struct RenderBuffer
	{
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }

		public bool useMipMap { get; set; }

		/// <summary>
		/// Always true without allocating anything; Unity creates the render texture on the GPU
		/// here.
		/// </summary>
		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}
	}

	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
	}

	public enum LightType
	{
		Directional = 1,
		Point = 2,
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
	}

	public enum FogMode
	{
		ExponentialSquared = 3
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = Color.black;
		public static Material skybox { get; set; }
	}

	public enum BlendWeights
	{
		TwoBones = 2,
	}

	public sealed class QualitySettings : Object
	{
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
	}

	public sealed class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}

	public sealed class GL
	{
		public const int TRIANGLE_STRIP = 5;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord2(float x, float y) { }
		public static void Viewport(Rect pixelRect) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }

		/// <summary>
		/// Returns proj unchanged; Unity adjusts the matrix for the graphics API in use.
		/// </summary>
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
		{
			return proj;
		}
	}
}
