/*
 * Describes a room by prefab, door, ambient sound and sniper flag. On caching, it splits nav_mesh
 * on commas into the list GetNavMeshes returns.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class RoomRef : EntityRef
    {
        public string path;
        public string door_prefab_path;
        public string ambient_sound_id;
        public string nav_mesh;
        public bool sniper;
        private string[] _navMeshes;

        public IEnumerable<string> GetNavMeshes()
        {
            return _navMeshes;
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            CacheNavMeshes();
        }

        private void CacheNavMeshes()
        {
            try
            {
                // A null nav_mesh makes Split throw, and the catch reports it through
                // Assertion.Fail with the id and the raw value.
                _navMeshes = nav_mesh.Split(',');
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting nav mesh (or list) from RoomRef[\"{0}\"].nav_mesh=\"{1}\"", id, nav_mesh);
            }
        }
    }
}
