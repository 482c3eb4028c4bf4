/*
 * Merges every enabled glow into one hidden shared mesh drawn with one material. Static lists hold
 * per-vertex data, and each component owns a block of sixteen entries starting at m_Index times
 * sixteen. OnEnable takes a freed slot or appends a new block, and OnDisable frees the slot and
 * rebuilds the triangle list. The last instance to disable destroys the shared objects. Transform
 * changes rewrite only this instance's geometry, and color setters rewrite only its colors, but
 * each write re-uploads the full lists.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TALLALOR/Volumetric Glow/Static Volumetric Glow")]
[ExecuteInEditMode]
public class StaticVolumetricGlow : MonoBehaviour
{
  private const int GLOW_MESH_VERTICES = 16;

  private static readonly string VOLUMETRIC_GLOW_SHADER = "TALLALOR/Volumetric Glow/Volumetric Glow";

  /// <summary>
  /// The same eighteen triangles as DynamicVolumetricGlow, with indices local to one block.
  /// UpdateGlowMeshIndices offsets them for each slot.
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
      // m_Index is -1 while the component is disabled and owns no block. In that case, colors are
      // written on the next OnEnable instead.
      if (-1 != m_Index)
      {
        UpdateGlowMeshColors();
      }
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
      if (-1 != m_Index)
      {
        UpdateGlowMeshColors();
      }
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
      // Clamped at zero. The tangents carry the size, so the geometry is rewritten on the next
      // LateUpdate.
      m_GlowSize = Mathf.Max(0.0f, value);
      if (null != m_Transform)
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

  private Transform m_Transform;
  /// <summary>
  /// Slot in the shared lists, or -1 while disabled. The slot's vertices start at m_Index * 16.
  /// </summary>
  private int m_Index = -1;
  private Matrix4x4 m_GlowMeshModelMatrix = Matrix4x4.identity;

  //##################################################################################################################

  private void Awake()
  {
    m_Transform = transform;
  }

  //##################################################################################################################

  private void OnValidate()
  {
    // Reassigning through the setters re-runs their side effects after an inspector edit,
    // including the immediate color upload while enabled.
    glowSize = m_GlowSize;
    innerColor = m_InnerColor;
    outerColor = m_OuterColor;
    restrictToGlowPlane = m_RestrictToGlowPlane;
  }

  //##################################################################################################################

  private static int g_GlowMeshCount = 0;
  /// <summary>
  /// g_GlowMeshCount counts enabled instances, not slots. The lists below grow by one block per new
  /// slot and only go away when this count reaches zero.
  /// </summary>
  private static List<Vector3> g_V;
  private static List<Vector3> g_N;
  private static List<Vector4> g_T;
  private static List<Vector2> g_UV1;
  private static List<Vector2> g_UV2;
  private static List<Color> g_C;
  private static Material g_BatchedGlowMeshMaterial;
  private static Mesh g_BatchedGlowMesh;
  private static Bounds g_BatchedGlowMeshBounds;
  private static GameObject g_BatchedGlowMeshGameObject;
  /// <summary>
  /// Indexed by slot. A disabled slot holds null, and its number waits in g_GlowMeshDisabled for
  /// reuse. Its sixteen vertices stay in the lists.
  /// </summary>
  private static List<StaticVolumetricGlow> g_GlowMeshEnabled = new List<StaticVolumetricGlow>();
  private static List<int> g_GlowMeshDisabled = new List<int>();

  //##################################################################################################################

  private void OnEnable()
  {
    // Post-increment: only the instance that raises the count from zero creates the shared object,
    // material and mesh.
    if (0 == g_GlowMeshCount++)
    {
      string name = "Batched [" + GetType() + "]";

      g_BatchedGlowMeshGameObject = new GameObject(name, typeof(MeshRenderer), typeof(MeshFilter));
      g_BatchedGlowMeshGameObject.hideFlags = HideFlags.HideAndDontSave;

      Transform t = g_BatchedGlowMeshGameObject.transform;
      t.localPosition = Vector3.zero;
      t.localRotation = Quaternion.identity;
      t.localScale = Vector3.one;

      g_BatchedGlowMeshMaterial = new Material(Shader.Find(VOLUMETRIC_GLOW_SHADER));
      g_BatchedGlowMeshMaterial.name = name;
      g_BatchedGlowMeshMaterial.hideFlags = HideFlags.HideAndDontSave;

      g_BatchedGlowMesh = new Mesh();
      g_BatchedGlowMesh.name = name;
      g_BatchedGlowMesh.hideFlags = HideFlags.HideAndDontSave;

      g_BatchedGlowMeshGameObject.renderer.sharedMaterial = g_BatchedGlowMeshMaterial;
      g_BatchedGlowMeshGameObject.GetComponent<MeshFilter>().sharedMesh = g_BatchedGlowMesh;
      g_BatchedGlowMeshGameObject.AddComponent<VolumetricGlowHelper>().glowMeshMaterial = g_BatchedGlowMeshMaterial;
    }

    // Reuses the most recently freed slot first. Example: slots 0, 1 and 2 are enabled, then 1 and
    // 2 are disabled. The next enable takes slot 2, and the one after that takes slot 1.
    int count = g_GlowMeshDisabled.Count - 1;
    if (0 <= count)
    {
      m_Index = g_GlowMeshDisabled[count];
      g_GlowMeshDisabled.RemoveAt(count);
      g_GlowMeshEnabled[m_Index] = this;
    }
    else
    {
      m_Index = g_GlowMeshEnabled.Count;
      g_GlowMeshEnabled.Add(this);

      // The lists are null before the first block and after the last instance disables.
      if (null == g_V)
      {
        g_V = new List<Vector3>(GLOW_MESH_VERTICES);
        g_N = new List<Vector3>(GLOW_MESH_VERTICES);
        g_T = new List<Vector4>(GLOW_MESH_VERTICES);
        g_UV1 = new List<Vector2>(GLOW_MESH_VERTICES);
        g_UV2 = new List<Vector2>(GLOW_MESH_VERTICES);
        g_C = new List<Color>(GLOW_MESH_VERTICES);
      }
      else
      {
        // Capacity grows by exactly one block, so each new slot reallocates every list.
        g_V.Capacity += GLOW_MESH_VERTICES;
        g_N.Capacity += GLOW_MESH_VERTICES;
        g_T.Capacity += GLOW_MESH_VERTICES;
        g_UV1.Capacity += GLOW_MESH_VERTICES;
        g_UV2.Capacity += GLOW_MESH_VERTICES;
        g_C.Capacity += GLOW_MESH_VERTICES;
      }

      for (int i = 0; i < GLOW_MESH_VERTICES; ++i)
      {
        g_V.Add(new Vector3());
        g_N.Add(new Vector3());
        g_T.Add(new Vector4());
        g_UV1.Add(new Vector2());
        g_UV2.Add(new Vector3());
        g_C.Add(new Color());
      }
    }

    // Cleared because the block is built immediately below; otherwise the next LateUpdate would
    // build it again.
    m_Transform.hasChanged = false;

    // Geometry and colors fill the slot before the triangles are rebuilt to include it. This order
    // ensures no index points past the uploaded vertices.
    UpdateGlowMeshTransformAndQuad();
    UpdateGlowMeshColors();
    UpdateGlowMeshIndices();
  }

  //------------------------------------------------------------------------------

  private void OnDisable()
  {
    // Pre-decrement: the instance that brings the count to zero tears everything down, including
    // slot bookkeeping. The next OnEnable therefore starts again from slot 0.
    if (0 == --g_GlowMeshCount)
    {
      g_GlowMeshEnabled.Clear();
      g_GlowMeshDisabled.Clear();

      g_V = null;
      g_N = null;
      g_T = null;
      g_UV1 = null;
      g_UV2 = null;
      g_C = null;

      if (null != g_BatchedGlowMeshGameObject)
      {
        DestroyImmediate(g_BatchedGlowMeshGameObject);
        g_BatchedGlowMeshGameObject = null;
      }

      if (null != g_BatchedGlowMeshMaterial)
      {
        DestroyImmediate(g_BatchedGlowMeshMaterial);
        g_BatchedGlowMeshMaterial = null;
      }

      if (null != g_BatchedGlowMesh)
      {
        DestroyImmediate(g_BatchedGlowMesh);
        g_BatchedGlowMesh = null;
      }
    }
    else
    {
      // Otherwise the slot is only marked free. Its vertex data stays, and the rebuilt triangles
      // leave it out of the drawn mesh.
      g_GlowMeshEnabled[m_Index] = null;
      g_GlowMeshDisabled.Add(m_Index);

      if (0 < g_BatchedGlowMesh.vertexCount)
      {
        UpdateGlowMeshIndices();
      }
    }

    // The color setters check this value to skip instances that own no block.
    m_Index = -1;
  }

  //##################################################################################################################

  private void LateUpdate()
  {
    if (m_Transform.hasChanged)
    {
      m_Transform.hasChanged = false;
      UpdateGlowMeshTransformAndQuad();
    }
  }

  //##################################################################################################################

  private void UpdateGlowMeshTransformAndQuad()
  {
    // Start of this slot's block. Returns early when the lists do not exist yet or do not reach
    // this block.
    int index = m_Index * GLOW_MESH_VERTICES;
    if (null == g_V || index >= g_V.Count)
    {
      return;
    }

    // The geometry matches DynamicVolumetricGlow: local scale is removed from the matrix and
    // applied to the half extents. Each corner fills four slots, and tangents carry edge
    // directions scaled by 200 with m_GlowSize in w.
    Vector3 scale = m_Transform.localScale;

    Matrix4x4 localScaleToObjectSpaceMatrix = new Matrix4x4();
    localScaleToObjectSpaceMatrix.m00 = 1.0f / scale.x;
    localScaleToObjectSpaceMatrix.m11 = 1.0f / scale.y;
    localScaleToObjectSpaceMatrix.m22 = 1.0f / scale.z;
    localScaleToObjectSpaceMatrix.m33 = 1.0f;
    m_GlowMeshModelMatrix = m_Transform.localToWorldMatrix * localScaleToObjectSpaceMatrix;

    Vector3 center = m_GlowMeshModelMatrix.MultiplyPoint3x4(Vector3.zero);

    Vector3 worldSpaceDirection = m_GlowMeshModelMatrix.MultiplyVector(Z).normalized;

    Vector3 halfWorldSpaceX = (0.5f * scale.x) * m_GlowMeshModelMatrix.MultiplyVector(X);
    Vector3 halfWorldSpaceZ = (0.5f * scale.z) * m_GlowMeshModelMatrix.MultiplyVector(Y);

    Vector3 lseg = -halfWorldSpaceX;
    Vector3 rseg = -halfWorldSpaceZ;

    Vector3 lfb = center + lseg + rseg;
    Vector3 rfb = center + halfWorldSpaceX + rseg;
    Vector3 rfu = center + halfWorldSpaceX + halfWorldSpaceZ;
    Vector3 lfu = center + lseg + halfWorldSpaceZ;

    // Written in place through offsets. For slot 2, the corners go to entries 32 through 47.
    g_V[index] = lfb;
    g_V[index + 1] = lfb;
    g_V[index + 2] = rfb;
    g_V[index + 3] = rfb;
    g_V[index + 4] = lfb;
    g_V[index + 5] = lfb;
    g_V[index + 6] = rfb;
    g_V[index + 7] = rfb;
    g_V[index + 8] = lfu;
    g_V[index + 9] = lfu;
    g_V[index + 10] = rfu;
    g_V[index + 11] = rfu;
    g_V[index + 12] = lfu;
    g_V[index + 13] = lfu;
    g_V[index + 14] = rfu;
    g_V[index + 15] = rfu;

    halfWorldSpaceX *= 200.0f;
    halfWorldSpaceZ *= 200.0f;
    lseg *= 200.0f;
    rseg *= 200.0f;

    g_T[index + 1] = new Vector4(lseg.x, lseg.y, lseg.z, m_GlowSize);
    g_T[index + 2] = new Vector4(lseg.x, lseg.y, lseg.z, m_GlowSize);
    g_T[index + 7] = new Vector4(rseg.x, rseg.y, rseg.z, m_GlowSize);
    g_T[index + 11] = new Vector4(rseg.x, rseg.y, rseg.z, m_GlowSize);
    g_T[index + 14] = new Vector4(halfWorldSpaceX.x, halfWorldSpaceX.y, halfWorldSpaceX.z, m_GlowSize);
    g_T[index + 13] = new Vector4(halfWorldSpaceX.x, halfWorldSpaceX.y, halfWorldSpaceX.z, m_GlowSize);
    g_T[index + 8] = new Vector4(halfWorldSpaceZ.x, halfWorldSpaceZ.y, halfWorldSpaceZ.z, m_GlowSize);
    g_T[index + 4] = new Vector4(halfWorldSpaceZ.x, halfWorldSpaceZ.y, halfWorldSpaceZ.z, m_GlowSize);
    g_T[index] = g_T[index + 1];
    g_N[index] = halfWorldSpaceZ;
    g_T[index + 3] = g_T[index + 7];
    g_N[index + 3] = lseg;
    g_T[index + 15] = g_T[index + 14];
    g_N[index + 15] = rseg;
    g_T[index + 12] = g_T[index + 8];
    g_N[index + 12] = halfWorldSpaceX;

    Vector2 uv1 = new Vector2(worldSpaceDirection.x, worldSpaceDirection.y);
    Vector2 uv2 = new Vector2(worldSpaceDirection.z, m_RestrictToGlowPlane ? 1.0f : 0.0f);

    // index advances through the block here, so it no longer marks the block start after the loop.
    for (int i = 0; i < GLOW_MESH_VERTICES; ++i)
    {
      g_UV1[index] = uv1;
      g_UV2[index] = uv2;
      ++index;
    }

    // Every list is copied to a new array and the whole mesh re-uploaded. Moving one glow
    // therefore costs work for every slot, including freed ones.
    g_BatchedGlowMesh.vertices = g_V.ToArray();
    g_BatchedGlowMesh.tangents = g_T.ToArray();
    g_BatchedGlowMesh.normals = g_N.ToArray();
    g_BatchedGlowMesh.uv = g_UV1.ToArray();
    g_BatchedGlowMesh.uv2 = g_UV2.ToArray();
    g_BatchedGlowMesh.normals = g_N.ToArray();
  }

  //##################################################################################################################

  private void UpdateGlowMeshColors()
  {
    int index = m_Index * GLOW_MESH_VERTICES;
    if (null == g_V || index >= g_V.Count)
    {
      return;
    }

    // Slots 5, 6, 9 and 10 form the inner quad of the triangle table and get the inner color; the
    // rest get the outer color. Because one material is shared by every glow, colors travel per
    // vertex.
    g_C[index] = m_OuterColor;
    g_C[index + 1] = m_OuterColor;
    g_C[index + 2] = m_OuterColor;
    g_C[index + 3] = m_OuterColor;
    g_C[index + 4] = m_OuterColor;
    g_C[index + 5] = m_InnerColor;
    g_C[index + 6] = m_InnerColor;
    g_C[index + 7] = m_OuterColor;
    g_C[index + 8] = m_OuterColor;
    g_C[index + 9] = m_InnerColor;
    g_C[index + 10] = m_InnerColor;
    g_C[index + 11] = m_OuterColor;
    g_C[index + 12] = m_OuterColor;
    g_C[index + 13] = m_OuterColor;
    g_C[index + 14] = m_OuterColor;
    g_C[index + 15] = m_OuterColor;

    g_BatchedGlowMesh.colors = g_C.ToArray();
  }

  //##################################################################################################################

  private static void UpdateGlowMeshIndices()
  {
    // Sized for g_GlowMeshCount blocks, which matches the non-null entries in g_GlowMeshEnabled on
    // every call. Example: slots 0 and 2 enabled with slot 1 free gives 108 indices, and slot 2's
    // indices are offset by 32.
    int[] triangles = new int[GLOW_MESH_TRIANGLES.Length * g_GlowMeshCount];
    int trianglesSize = 0;

    int enabledCount = g_GlowMeshEnabled.Count;
    for (int i = 0; i < enabledCount; ++i)
    {
      StaticVolumetricGlow glow = g_GlowMeshEnabled[i];
      // Freed slots are skipped, so their vertices stay in the mesh but are never drawn.
      if (null != glow)
      {
        int glowIndex = glow.m_Index * GLOW_MESH_VERTICES;
        int triangleCount = GLOW_MESH_TRIANGLES.Length;
        for (int j = 0; j < triangleCount; ++j)
        {
          triangles[trianglesSize++] = glowIndex + GLOW_MESH_TRIANGLES[j];
        }
      }
    }

    g_BatchedGlowMesh.triangles = triangles;
  }
}
