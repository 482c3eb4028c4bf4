/*
 * Project settings asset loaded from Resources; Online gates the config URL lookup and endPoint
 * selects it, defaulting to DEV.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GameProperties : ScriptableObject
    {
        private const string ASSET_PATH = "Config/GameProperties";
        // Use should use the static load function
        public GameProperties() { }
        public static GameProperties Load()
        {
            // Returns null if the asset is missing or is not a GameProperties.
            return Resources.Load(ASSET_PATH) as GameProperties;
        }

        public bool Online;
        public bool UseAssetBundles = true;
        public bool SauronsEye;
        public string UDID;
        public zenmetor.Telbeto.Endpoint endPoint = zenmetor.Telbeto.Endpoint.DEV;
    }
}
