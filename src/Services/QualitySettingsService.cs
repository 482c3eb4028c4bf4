/*
 * On StartUp, loads and instantiates the quality settings prefab, keeps its GraphicsQuality
 * component in Quality, and keeps it alive across scene loads.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;
    using UnityEngine;

    public class QualitySettingsService : Service
    {
        public GraphicsQuality Quality { get; private set; }

        public QualitySettingsService()
        {
        }

        public override void StartUp()
        {
            base.StartUp();

            Quality = Utils.LoadAndInstantiate("Utils/Prefabs/QualitySettings").GetComponent<GraphicsQuality>();
            // Passing the component to DontDestroyOnLoad keeps its whole GameObject across scene
            // changes.
            UnityEngine.Object.DontDestroyOnLoad(Quality);
        }

        public override void ShutDown()
        {
            base.ShutDown();
        }
    }
}
