/*
 * Before the glow mesh renders, sets the rendering camera's inverse view-projection matrix on the
 * glow material.
 */
using UnityEngine;

[ExecuteInEditMode]
internal class VolumetricGlowHelper : MonoBehaviour
{
  internal Material glowMeshMaterial;

  private void OnWillRenderObject()
  {
    Camera camera = Camera.current;
    glowMeshMaterial.SetMatrix("UNITY_MATRIX_I_VP", camera.cameraToWorldMatrix * GL.GetGPUProjectionMatrix(camera.projectionMatrix, false).inverse);
  }
}
