/*
 * Draws the trajectory as a flat ribbon mesh: each sampled point becomes a vertex pair offset by
 * WIDTH above and below it, and neighbouring pairs are joined by two triangles. Init builds the
 * mesh once with zeroed vertices and UVs running along its length. SetPosition writes pairs into
 * the shared _vertices array, and PostUpdate pushes that array to the mesh.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class BallisticTrajectoryLine : BallisticTrajectory
    {
        const float WIDTH = 0.1f;

        Mesh _mesh;
        Vector3[] _vertices;

        #region Overrides

        protected override void Init(int stepsCount)
        {
            // N points make N - 1 segments; with 64 points that is 63 segments and 128 vertices.
            CreateMesh(stepsCount - 1);
        }

        protected override void SetPosition(int id, Vector3 pos)
        {
            // Vertex 2·id is the upper edge and 2·id + 1 the lower edge, matching the layout
            // CreateMesh indexes.
            _vertices[id * 2] = pos + new Vector3(0f, WIDTH, 0f);
            _vertices[id * 2 + 1] = pos - new Vector3(0f, WIDTH, 0f);
        }

        protected override void PostUpdate()
        {
            _mesh.vertices = _vertices;
        }

        #endregion

        #region Private methods

        void CreateMesh(int segmentsCount)
        {
            _vertices = new Vector3[2 * (segmentsCount + 1)];
            var uv = new Vector2[2 * (segmentsCount + 1)];

            // U advances by 1/segmentsCount per pair, so it runs from 0 at the first pair to 1 at
            // the last; V is 1 on the upper edge and 0 on the lower.
            var span = 1f / segmentsCount;
            var xV = 0f;

            for (int i = 0; i <= segmentsCount; ++i)
            {
                _vertices[i * 2] = Vector3.zero;
                _vertices[i * 2 + 1] = Vector3.zero;

                uv[i * 2] = new Vector2(xV, 1f);
                uv[i * 2 + 1] = new Vector2(xV, 0f);

                xV += span;
            }

            var triangles = new int[6 * segmentsCount];
            var id = 0;

            for (int i = 0; i < segmentsCount; ++i)
            {
                var j = i * 2;

                // Quad between pair i (j, j+1) and pair i+1 (j+2, j+3), split into triangles (j,
                // j+2, j+1) and (j+1, j+2, j+3).
                triangles[id++] = j;
                triangles[id++] = j + 2;
                triangles[id++] = j + 1;

                triangles[id++] = j + 1;
                triangles[id++] = j + 2;
                triangles[id++] = j + 3;
            }

            _mesh = new Mesh();
            _mesh.vertices = _vertices;
            _mesh.uv = uv;
            _mesh.triangles = triangles;

            GetComponent<MeshFilter>().mesh = _mesh;
        }

        #endregion
    }
}
