/*
 * On Start, gives the PostProcessManager on this object the enabled configuration only when
 * post-processing quality is exactly Simple; every other quality level gets the disabled
 * configuration.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PostProcessQualityController : MonoBehaviour
    {
        public PostProcessConfiguration EnabledConfiguration;
        public PostProcessConfiguration DisabledConfiguration;

        public void	Start()
        {
            var quality = Env.qualitySettings.Quality.currentQuality.postFX;
            if(quality == GraphicsQuality.PostProcessQuality.Simple){
                GetComponent<PostProcessManager>().CurrentConfiguration = EnabledConfiguration;
            }else{
                GetComponent<PostProcessManager>().CurrentConfiguration = DisabledConfiguration; 
            }
        }
    }
}
