/*
 * Copies every field of the chosen ShadowQualityProfile onto the NGSS_Directional component on
 * this object: resolution, test, filter and denoiser sample counts, PCSS, cascade blending and
 * global shadow distance.
 */
using DraleNo.Engine.Utils;
using UnityEngine;
using static DraleNo.Engine.Utils.GameObjectUtils;

namespace MelleLio.Engine.Settings.Graphics
{
    [RequireComponent(typeof(NGSS_Directional))]
    public class ShadowHandler : SettingsHandler
    {
        /// <summary>
        /// Cached on the first notify and reused afterwards.
        /// </summary>
        private NGSS_Directional Ngss { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as ShadowQualityProfile;
            
            if (Ngss == null)
            {
                Ngss = GetComponent<NGSS_Directional>();
            }

            // Fields are assigned one by one without checks, so each profile value reaches the
            // component exactly as stored.
            Ngss.NGSS_SHADOWS_RESOLUTION = profile.ShadowResolution;
            Ngss.NGSS_SAMPLING_TEST = profile.TestSamples;
            Ngss.NGSS_SAMPLING_FILTER = profile.FilterSamples;
            Ngss.NGSS_DENOISER_ITERATIONS = profile.DenoiseSamples;
            Ngss.NGSS_PCSS_ENABLED = profile.PcssEnabled;
            Ngss.NGSS_CASCADES_BLENDING = profile.CascadeBlending;
            Ngss.GLOBAL_SHADOWS_DISTANCE = profile.ShadowDistance;
        }
    }
}
