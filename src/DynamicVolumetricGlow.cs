/*
 * Builds one hidden world-space mesh that draws a glow around a rectangle taken from this object's
 * transform. OnEnable creates a hidden GameObject, material and mesh, and PrepareGlowMesh fills
 * the mesh once. After that, LateUpdate sends color changes to material properties and rebuilds
 * vertex data only when Transform.hasChanged is set. The size and plane setters only raise that
 * flag, so all geometry work happens in one place per frame. OnDisable destroys what OnEnable
 * created.
 */
using UnityEngine;

[AddComponentMenu("TALLALOR/Volumetric Glow/Dynamic Volumetric Glow")]
[ExecuteInEditMode]
public class DynamicVolumetricGlow : MonoBehaviour
{
  private const int GLOW_MESH_VERTICES = 16;

  private static readonly string VOLUMETRIC_GLOW_SHADER = "TALLALOR/Volumetric Glow/Volumetric Glow";

  /// <summary>
  /// Eighteen triangles over the sixteen vertices. Triangles 5-9-6 and 6-9-10 form the inner quad,
  /// and the rest join it to the duplicated corner vertices around it.
  /// </summary>
  private static readonly int[] GLOW_MESH_TRIANGLES = new int[]{
			4,
			5,
			0,
			0,
			5,
			1,
			1,
			5,
			2,
			2,
			5,
			6,
			2,
			6,
			3,
			3,
			6,
			7,
			4,
			8,
			5,
			5,
			8,
			9,
			5,
			9,
			6,
			6,
			9,
			10,
			6,
			10,
			7,
			7,
			10,
			11,
			8,
			12,
			9,
			9,
			12,
			13,
			9,
			13,
			10,
			10,
			13,
			14,
			14,
			15,
			10,
			10,
			15,
			11
		};

  /// <summary>
  /// Marks vertices 5, 6, 9 and 10 green and the rest red. These are the same four vertices that
  /// StaticVolumetricGlow paints with the inner color. Here the actual colors come from material
  /// properties instead.
  /// </summary>
  private static readonly Color[] GLOW_MESH_COLORS = new Color[]{
			Color.red,
			Color.red,
			Color.red,
			Color.red,
			Color.red,
			Color.green,
			Color.green,
			Color.red,
			Color.red,
			Color.green,
			Color.green,
			Color.red,
			Color.red,
			Color.red,
			Color.red,
			Color.red
		};

  /// <summary>
  /// The names do not match the vectors: Y is Vector3.forward and Z is Vector3.up. The quad
  /// therefore lies in the local X/forward plane, and Z gives the direction it faces.
  /// </summary>
  private static readonly Vector3 X = Vector3.right;
  private static readonly Vector3 Y = Vector3.forward;
  private static readonly Vector3 Z = Vector3.up;

  //##################################################################################################################

  [SerializeField]
  private Color m_InnerColor = Color.white;

  public Color innerColor
  {
    get
    {
      return m_InnerColor;
    }
    set
    {
      m_InnerColor = value;
    }
  }

  [SerializeField]
  private Color m_OuterColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

  public Color outerColor
  {
    get
    {
      return m_OuterColor;
    }
    set
    {
      m_OuterColor = value;
    }
  }

  [SerializeField]
  private float m_GlowSize = 1.0f;

  public float glowSize
  {
    get
    {
      return m_GlowSize;
    }
    set
    {
      // Negative sizes clamp to zero. Raising hasChanged defers the rebuild to the next
      // LateUpdate. The m_GlowMesh check skips this while the component is disabled and no mesh
      // exists.
      m_GlowSize = Mathf.Max(0.0f, value);
      if (null != m_GlowMesh)
      {
        m_Transform.hasChanged = true;
      }
    }
  }

  [SerializeField]
  private bool m_RestrictToGlowPlane = true;

  public bool restrictToGlowPlane
  {
    get
    {
      return m_RestrictToGlowPlane;
    }
    set
    {
      m_RestrictToGlowPlane = value;
      if (null != m_Transform)
      {
        m_Transform.hasChanged = true;
      }
    }
  }

  //##################################################################################################################

  private Color m_ActualInnerColor;
  /// <summary>
  /// m_ActualInnerColor and m_ActualOuterColor hold the colors last sent to the material.
  /// LateUpdate compares against them, so assigning a color costs one SetColor call on the next
  /// frame rather than one every frame.
  /// </summary>
  private Color m_ActualOuterColor;
  private Transform m_Transform;
  private Matrix4x4 m_GlowMeshModelMatrix = Matrix4x4.identity;

  //##################################################################################################################

  private void Awake()
  {
    m_Transform = transform;
  }

  //##################################################################################################################

  private void OnValidate()
  {
    // Reassigning through the setters reapplies their side effects after an inspector edit:
    // glowSize is clamped and a rebuild is flagged.
    glowSize = m_GlowSize;
    innerColor = m_InnerColor;
    outerColor = m_OuterColor;
    restrictToGlowPlane = m_RestrictToGlowPlane;
  }

  //##################################################################################################################

  private Vector3[] m_V;
  private Vector3[] m_N;
  private Vector4[] m_T;
  private Vector2[] m_UV1;
  private Vector2[] m_UV2;
  private Material m_GlowMeshMaterial;
  private Mesh m_GlowMesh;
  private Bounds m_GlowMeshBounds;
  private GameObject m_GlowMeshGameObject;

  //##################################################################################################################

  private void OnEnable()
  {
    m_V = new Vector3[GLOW_MESH_VERTICES];
    m_N = new Vector3[GLOW_MESH_VERTICES];
    m_T = new Vector4[GLOW_MESH_VERTICES];
    m_UV1 = new Vector2[GLOW_MESH_VERTICES];
    m_UV2 = new Vector2[GLOW_MESH_VERTICES];

    string name = base.name + " [" + GetType() + "]";

    // The glow object is not parented to this one. It stays at the origin with identity rotation
    // and scale because every vertex is computed directly in world space.
    m_GlowMeshGameObject = new GameObject(name, typeof(MeshRenderer), typeof(MeshFilter));
    // HideAndDontSave keeps the helper objects out of the hierarchy and out of saved scenes.
    // OnDisable destroys them with DestroyImmediate, which also works in edit mode.
    m_GlowMeshGameObject.hideFlags = HideFlags.HideAndDontSave;

    Transform t = m_GlowMeshGameObject.transform;
    t.localPosition = Vector3.zero;
    t.localRotation = Quaternion.identity;
    t.localScale = Vector3.one;

    m_GlowMeshMaterial = new Material(Shader.Find(VOLUMETRIC_GLOW_SHADER));
    m_GlowMeshMaterial.name = name;
    m_GlowMeshMaterial.hideFlags = HideFlags.HideAndDontSave;
    m_GlowMeshMaterial.EnableKeyword("DYNAMIC_COLORS_ON");

    m_GlowMesh = new Mesh();
    m_GlowMesh.name = name;
    m_GlowMesh.hideFlags = HideFlags.HideAndDontSave;
    
    m_GlowMeshGameObject.renderer.sharedMaterial = m_GlowMeshMaterial;
    m_GlowMeshGameObject.GetComponent<MeshFilter>().sharedMesh = m_GlowMesh;
    m_GlowMeshGameObject.AddComponent<VolumetricGlowHelper>().glowMeshMaterial = m_GlowMeshMaterial;

    // Cleared because PrepareGlowMesh builds the geometry right away; without this, the next
    // LateUpdate would build it a second time.
    m_Transform.hasChanged = false;

    PrepareGlowMesh();
  }

  //------------------------------------------------------------------------------

  private void OnDisable()
  {
    m_V = null;
    m_N = null;
    m_T = null;
    m_UV1 = null;
    m_UV2 = null;

    if (null != m_GlowMeshGameObject)
    {
      DestroyImmediate(m_GlowMeshGameObject);
      m_GlowMeshGameObject = null;
    }

    if (null != m_GlowMeshMaterial)
    {
      DestroyImmediate(m_GlowMeshMaterial);
      m_GlowMeshMaterial = null;
    }

    if (null != m_GlowMesh)
    {
      DestroyImmediate(m_GlowMesh);
      m_GlowMesh = null;
    }
  }

  //##################################################################################################################

  private void LateUpdate()
  {
    if (m_ActualInnerColor != m_InnerColor)
    {
      m_ActualInnerColor = m_InnerColor;
      m_GlowMeshMaterial.SetColor("_InnerColor", m_InnerColor);
    }

    if (m_ActualOuterColor != m_OuterColor)
    {
      m_ActualOuterColor = m_OuterColor;
      m_GlowMeshMaterial.SetColor("_OuterColor", m_OuterColor);
    }

    if (m_Transform.hasChanged)
    {
      m_Transform.hasChanged = false;
      UpdateGlowMeshTransformAndQuad();
    }
  }

  //##################################################################################################################

  private void UpdateGlowMeshTransformAndQuad()
  {
    // Local scale is divided out of the model matrix and applied only to the quad's half extents.
    // As a result, m_GlowSize, stored in tangents and bounds, is never multiplied by local scale.
    // A zero scale component makes the inverse entry infinite.
    Vector3 scale = m_Transform.localScale;

    Matrix4x4 localScaleToObjectSpaceMatrix = new Matrix4x4();
    localScaleToObjectSpaceMatrix.m00 = 1.0f / scale.x;
    localScaleToObjectSpaceMatrix.m11 = 1.0f / scale.y;
    localScaleToObjectSpaceMatrix.m22 = 1.0f / scale.z;
    localScaleToObjectSpaceMatrix.m33 = 1.0f;
    m_GlowMeshModelMatrix = m_Transform.localToWorldMatrix * localScaleToObjectSpaceMatrix;

    Vector3 center = m_GlowMeshModelMatrix.MultiplyPoint3x4(Vector3.zero);

    Vector3 worldSpaceDirection = m_GlowMeshModelMatrix.MultiplyVector(Z).normalized;
    
    // Example: position at the origin, no rotation or parent, and local scale (4, 1, 2). This
    // gives halfWorldSpaceX (2, 0, 0) and halfWorldSpaceZ (0, 0, 1).
    Vector3 halfWorldSpaceX = (0.5f * scale.x) * m_GlowMeshModelMatrix.MultiplyVector(X);
    Vector3 halfWorldSpaceZ = (0.5f * scale.z) * m_GlowMeshModelMatrix.MultiplyVector(Y);
    
    Vector3 lseg = -halfWorldSpaceX;
    Vector3 rseg = -halfWorldSpaceZ;
    
    m_GlowMeshBounds.center = center;
    // The extents add both half vectors on each axis plus m_GlowSize. For the example with
    // glowSize 1, that gives (3, 1, 2).
    m_GlowMeshBounds.extents = new Vector3(Mathf.Abs(halfWorldSpaceX.x) + Mathf.Abs(halfWorldSpaceZ.x) + m_GlowSize, Mathf.Abs(halfWorldSpaceX.y) + Mathf.Abs(halfWorldSpaceZ.y) + m_GlowSize, Mathf.Abs(halfWorldSpaceX.z) + Mathf.Abs(halfWorldSpaceZ.z) + m_GlowSize);
    
    // For the example, the corners are lfb (-2, 0, -1), rfb (2, 0, -1), rfu (2, 0, 1) and lfu (-2,
    // 0, 1).
    Vector3 lfb = center + lseg + rseg;
    Vector3 rfb = center + halfWorldSpaceX + rseg;
    Vector3 rfu = center + halfWorldSpaceX + halfWorldSpaceZ;
    Vector3 lfu = center + lseg + halfWorldSpaceZ;
    
    // Each corner fills four slots: lfb at 0, 1, 4, 5; rfb at 2, 3, 6, 7; lfu at 8, 9, 12, 13; rfu
    // at 10, 11, 14, 15. The copies differ only in the tangents, normals and colors attached to
    // them.
    m_V[0] = lfb;
    m_V[1] = lfb;
    m_V[2] = rfb;
    m_V[3] = rfb;
    m_V[4] = lfb;
    m_V[5] = lfb;
    m_V[6] = rfb;
    m_V[7] = rfb;
    m_V[8] = lfu;
    m_V[9] = lfu;
    m_V[10] = rfu;
    m_V[11] = rfu;
    m_V[12] = lfu;
    m_V[13] = lfu;
    m_V[14] = rfu;
    m_V[15] = rfu;
    
    halfWorldSpaceX *= 200.0f;
    halfWorldSpaceZ *= 200.0f;
    lseg *= 200.0f;
    rseg *= 200.0f;

    // Tangent xyz holds an edge direction scaled by 200, and w holds m_GlowSize. Slots 5, 6, 9 and
    // 10, the inner quad, are never written and keep their zero tangent.
    m_T[1] = new Vector4(lseg.x, lseg.y, lseg.z, m_GlowSize);
    m_T[2] = new Vector4(lseg.x, lseg.y, lseg.z, m_GlowSize);
    m_T[7] = new Vector4(rseg.x, rseg.y, rseg.z, m_GlowSize);
    m_T[11] = new Vector4(rseg.x, rseg.y, rseg.z, m_GlowSize);
    m_T[14] = new Vector4(halfWorldSpaceX.x, halfWorldSpaceX.y, halfWorldSpaceX.z, m_GlowSize);
    m_T[13] = new Vector4(halfWorldSpaceX.x, halfWorldSpaceX.y, halfWorldSpaceX.z, m_GlowSize);
    m_T[8] = new Vector4(halfWorldSpaceZ.x, halfWorldSpaceZ.y, halfWorldSpaceZ.z, m_GlowSize);
    m_T[4] = new Vector4(halfWorldSpaceZ.x, halfWorldSpaceZ.y, halfWorldSpaceZ.z, m_GlowSize);
    // The outer corner vertices 0, 3, 12 and 15 copy a neighbour's tangent and get a second
    // direction in the normal. All other normals stay zero.
    m_T[0] = m_T[1];
    m_N[0] = halfWorldSpaceZ;
    m_T[3] = m_T[7];
    m_N[3] = lseg;
    m_T[15] = m_T[14];
    m_N[15] = rseg;
    m_T[12] = m_T[8];
    m_N[12] = halfWorldSpaceX;
    
    // The normalized facing direction is split across both UV channels. The second channel's y is
    // 1 when the glow is restricted to its plane and 0 otherwise. Every vertex gets the same pair.
    Vector2 uv1 = new Vector2(worldSpaceDirection.x, worldSpaceDirection.y);
    Vector2 uv2 = new Vector2(worldSpaceDirection.z, m_RestrictToGlowPlane ? 1.0f : 0.0f);

    for (int i = 0; i < GLOW_MESH_VERTICES; ++i)
    {
      m_UV1[i] = uv1;
      m_UV2[i] = uv2;
    }

    m_GlowMesh.vertices = m_V;
    m_GlowMesh.tangents = m_T;
    m_GlowMesh.normals = m_N;
    m_GlowMesh.uv = m_UV1;
    m_GlowMesh.uv2 = m_UV2;
    m_GlowMesh.normals = m_N;
    m_GlowMesh.colors = GLOW_MESH_COLORS;
    // Assigned after the vertices, so these padded bounds replace the ones Unity computes from the
    // vertex positions.
    m_GlowMesh.bounds = m_GlowMeshBounds;
  }

  //##################################################################################################################

  private void PrepareGlowMesh()
  {
    // Vertices must exist before triangles, because Unity rejects triangle indices beyond the
    // current vertex count. The colors are pushed and recorded so that LateUpdate starts with
    // nothing pending.
    UpdateGlowMeshTransformAndQuad();

    m_ActualInnerColor = m_InnerColor;
    m_GlowMeshMaterial.SetColor("_InnerColor", m_InnerColor);

    m_ActualOuterColor = m_OuterColor;
    m_GlowMeshMaterial.SetColor("_OuterColor", m_OuterColor);

    m_GlowMesh.triangles = GLOW_MESH_TRIANGLES;
  }
}
