/*
 * Applies the chosen TerrainQualityProfile to every Terrain under this object, setting the
 * heightmap pixel error and the maximum heightmap LOD.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    public class TerrainHandler : SettingsHandler
    {
        private List<Terrain> TerrainInstance { get; set; }

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as TerrainQualityProfile;

            // The child list is rebuilt on every notify, so it includes terrains added under this
            // object since the last change.
            TerrainInstance = new List<Terrain>(GetComponentsInChildren<Terrain>());

            foreach (var terrain in TerrainInstance)
            {
                terrain.heightmapPixelError = profile.PixelError;
                terrain.heightmapMaximumLOD = profile.HeightMapLodLimit;
            }
        }
    }
}
