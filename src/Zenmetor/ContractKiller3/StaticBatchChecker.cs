/*
 * Logs each null material slot on the renderers under a root, then fails an assertion once if any
 * were found, so every problem is reported before the failure.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class StaticBatchChecker
    {
        public static void Check(GameObject root)
        {
            bool anyWarning = false;
            // Without the includeInactive flag, inactive children are skipped.
            Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                foreach (Material m in renderer.sharedMaterials)
                {
                    if (m == null)
                    {
                        LoggerSingleton<AppLogger>.Error(renderer.gameObject, "Material in object {0} is null", renderer.name);
                        anyWarning = true;
                    }
                }
            }

            if (anyWarning)
                Assertion.Fail("Must fix materials before continue");
        }
    }
}
