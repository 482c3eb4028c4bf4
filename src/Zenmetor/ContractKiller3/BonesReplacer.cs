/*
 * Matches bones by name. GetBonesMap builds a name-to-transform dictionary from the source
 * hierarchy. The public ReplaceBones walks every SkinnedMeshRenderer under the target, inactive
 * ones included. For each one, it reparents the renderer under the source object and swaps its
 * bones array and root bone for the source transforms with the same names.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>Replaces bones in one skeleton with bones from another skeleton.</summary>
    /// <remarks>I.e. you can use it for reattaching character skin from one skeleton to another.</remarks>
    public static class BonesReplacer
    {
        /// <summary>
        /// bonesHash has to contain every bone name and root bone name used by the target skins;
        /// GetBonesMap(sourceObject) builds such a map.
        /// </summary>
        public static void ReplaceBones(
            GameObject targetObject,
            GameObject sourceObject,
            System.Collections.Generic.Dictionary<string, Transform> bonesHash)
        {
            SkinnedMeshRenderer[] targetSkins = targetObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (SkinnedMeshRenderer targetSkin in targetSkins)
            {
                ReplaceBones(
                    targetSkin,
                    sourceObject,
                    bonesHash,
                    targetSkin.rootBone != null ? targetSkin.rootBone.name : string.Empty);
            }
        }

        public static System.Collections.Generic.Dictionary<string, Transform> GetBonesMap(GameObject sourceObject)
        {
            System.Collections.Generic.List<Transform> sourceBones = System.Linq.Enumerable.ToList(sourceObject.transform.GetComponentsInChildren<Transform>(true));
            System.Collections.Generic.Dictionary<string, Transform> parentBonesHash = new System.Collections.Generic.Dictionary<string, Transform>();
            sourceBones.ForEach(delegate (Transform bone)
            {
                // On duplicate names, the first transform in GetComponentsInChildren order is kept
                // and later ones are ignored.
                if (!parentBonesHash.ContainsKey(bone.name))
                {
                    parentBonesHash.Add(bone.name, bone);
                }
            });
            return parentBonesHash;
        }

        private static Transform FindTransform(Transform parent, string name)
        {
            if (parent.name == name)
            {
                return parent;
            }

            // Searches the whole subtree, inactive objects included, and returns the first name
            // match or null.
            Transform[] all = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform item in all)
            {
                if (item.name == name)
                {
                    return item;
                }
            }

            return null;
        }

        private static void ReplaceBones(
            SkinnedMeshRenderer targetSkin,
            GameObject sourceObject,
            System.Collections.Generic.Dictionary<string, Transform> bonesHash,
            string rootBoneName)
        {
            targetSkin.transform.parent = sourceObject.transform;
            int boneCount = targetSkin.bones.Length;
            Transform[] newBones = new Transform[boneCount];
            int i = 0;
            for (; i < boneCount; i++)
            {
                Transform bone = targetSkin.bones[i];
                if (bone == null)
                {
                    // Null entries stay null in newBones, which keeps every index aligned with the
                    // mesh's bone weights.
                    continue;
                }
                Assertion.Check(bonesHash.ContainsKey(bone.name), "Cannot find bone {0} from target skin {1} in source bounes hash", new object[]
                {
                    bone.name,
                    targetSkin.name
                });
                // The dictionary indexer throws KeyNotFoundException if the name is missing.
                Transform sourceBone = bonesHash[bone.name];
                newBones[i] = sourceBone;
            }
            targetSkin.bones = newBones;
            if (!string.IsNullOrEmpty(rootBoneName))
            {
                Transform sourceRootBone = bonesHash[rootBoneName];
                targetSkin.rootBone = sourceRootBone;
            }
        }
    }
}
