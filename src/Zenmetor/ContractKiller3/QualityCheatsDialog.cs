/*
 * Builds a cheat dialog whose buttons cycle graphics quality settings. Create makes the generic
 * cheat dialog and fills it from GetCheats. GetCheats is a lazy sequence in which each cheat pairs
 * a text getter with an action that steps one setting to its next value. Most actions edit the
 * current quality parameters, read once when enumeration starts; others write Unity's shader LOD
 * and QualitySettings directly. GetNextLODLevel defines the cycle used for LOD values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class QualityCheatsDialog : UniversalCheatsDialog
    {
        /// <summary>
        /// Hides the base Create and returns the base dialog type, so the populated object is a
        /// UniversalCheatsDialog, not a QualityCheatsDialog.
        /// </summary>
        public new static UniversalCheatsDialog Create()
        {
            UniversalCheatsDialog dlg = UniversalCheatsDialog.Create();
            dlg.Populate(QualityCheatsDialog.GetCheats());
            return dlg;
        }

        public static IEnumerable<Cheat> GetCheats()
        {
            // These locals are read when Populate first enumerates, and every lambda below
            // captures the same variables.
            GraphicsQuality quality = Env.qualitySettings.Quality;
            GraphicsQuality.QualityParameters qualityParams = quality.currentQuality;
            // Captured by the first cheat, so the restart alert appears at most once per populated
            // dialog.
            bool qualityAlertDisplayed = false;
            //Quality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "Quality: " + AndroidQualitySettings.Quality,
                    () =>
                    {
                        if (!qualityAlertDisplayed)
                        {
                            qualityAlertDisplayed = true;
                            AJavaTools.UI.ShowAlert("Restart",
                                                    "The game must be restarted in order for quality changes to take effect",
                                                    "OK");
                        }
                        // A result of Next() below zero falls back to index 0.
                        var index = AndroidQualitySettings.Quality.Next() < 0 ? 0 : AndroidQualitySettings.Quality.Next();
                        AndroidQualitySettings.OverrideQualitySetting(index);
                    });
            //PostprocessingQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "postFX: " + qualityParams.postFX,
                    () =>
                    {
                        qualityParams.postFX = qualityParams.postFX.Next();
                        // Post-processing is refreshed only if a controller exists in the scene.
                        PostProcessController postCont = Utils.FindObjectOfType<PostProcessController>();
                        if (postCont != null)
                        {
                            postCont.Refresh();
                        }
                    });
            //BloodQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "bloodEffect: " + qualityParams.bloodEffect,
                    () => { qualityParams.bloodEffect = !qualityParams.bloodEffect; });
            //CampaignMapLod
            yield return new UniversalCheatsDialog.Cheat(
                    () => "campaignMapLod: " + qualityParams.campaignMapLod,
                    () => { qualityParams.campaignMapLod = GetNextLODLevel(qualityParams.campaignMapLod); });
            //UIAnimationsQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "uiAnimationsLod: " + qualityParams.uiAnimationsLod,
                    () =>
                    {
                        // Cycles 0, 1, 2, 3, then back to 0, and copies the value to the global UI
                        // animation maximum.
                        qualityParams.uiAnimationsLod = (qualityParams.uiAnimationsLod < 3)
                                                                ? (qualityParams.uiAnimationsLod + 1)
                                                                : 0;
                        Zenmetor.UIAnimation.UIAnimation.maximumLod = qualityParams.uiAnimationsLod;
                    });
            //WaterQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "complexWater: " + qualityParams.complexWater,
                    () => { qualityParams.complexWater = !qualityParams.complexWater; });
            //LensFlareQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "lensFlareFX: " + qualityParams.lensFlareFX,
                    () => { qualityParams.lensFlareFX = qualityParams.lensFlareFX.Next(); });
            //ShadowQuality
            yield return new UniversalCheatsDialog.Cheat(
                    () => "shadowType: " + qualityParams.shadowType,
                    () => { qualityParams.shadowType = qualityParams.shadowType.Next(); });
            //UIMenuCache
            yield return new UniversalCheatsDialog.Cheat(
                    () => "UI Cache: " + qualityParams.uiMenuCache,
                    () => { qualityParams.uiMenuCache = !qualityParams.uiMenuCache; });
            //ShadersLod
            yield return new UniversalCheatsDialog.Cheat(
                    () => "Shader LOD: " + Shader.globalMaximumLOD,
                    () =>
                    {
                        // Shader LOD steps through GetNextLODLevel and is copied into the
                        // parameters so both values agree.
                        Shader.globalMaximumLOD = GetNextLODLevel(Shader.globalMaximumLOD);
                        qualityParams.shadersLod = Shader.globalMaximumLOD;
                    });

            // Editable Quality Settings
            //AntiAliasing
            yield return new UniversalCheatsDialog.Cheat(
                    () => "AntiAliasing: " + QualitySettings.antiAliasing,
                    delegate
                    {
                        // Cycles 0, 2, 4, 8, 0. From 0: 2^(0/2+1) = 2. From 2: 2^(1+1) = 4. From
                        // 4: 2^(2+1) = 8. Then 8 wraps to 0. Other start values use the same
                        // formula, e.g. 1 gives 2^(0+1) = 2.
                        QualitySettings.antiAliasing = (QualitySettings.antiAliasing == 8)
                                                               ? 0
                                                               : Mathf.RoundToInt(
                                                                                  Mathf.Pow(2, QualitySettings.antiAliasing / 2 + 1));
                    });
            //MasterTextureLimit
            yield return new UniversalCheatsDialog.Cheat(
                    () => "MasterTextureLimit: " + QualitySettings.masterTextureLimit,
                    delegate
                    {
                        // Steps from 0 up to 10, then wraps to 0.
                        QualitySettings.masterTextureLimit = (QualitySettings.masterTextureLimit < 10)
                                                                     ? (QualitySettings.masterTextureLimit + 1)
                                                                     : 0;
                    });
            //BlendWeights
            yield return new UniversalCheatsDialog.Cheat(
                    () => "BlendWeights: " + QualitySettings.blendWeights,
                    delegate { QualitySettings.blendWeights = QualitySettings.blendWeights.Next(); });
        }

        /// <summary>
        /// From 200 the cycle is 300, 400, 500, 600, 650, then 200. Values under 600 grow by 100,
        /// so 150 becomes 250. Values above 600 jump to 200.
        /// </summary>
        private static int GetNextLODLevel(int lod)
        {
            if (lod < 600)
            {
                lod += 100;
            }
            else if (lod == 600)
            {
                lod = 650;
            }
            else
            {
                lod = 200;
            }
            return lod;
        }
    }
}
