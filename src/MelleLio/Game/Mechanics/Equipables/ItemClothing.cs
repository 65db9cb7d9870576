/*
 * Drives a wetness shader property on the materials of a clothing item's renderer. Initialize
 * collects the renderer's materials into WetnessTargetMaterials, and Update then writes the
 * equipment instance's ActualWetness into each of them every frame. Until Initialize has run with
 * a renderer assigned, the list stays null and Update does nothing.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Equipables
{
    public class ItemClothing : ItemLogicBase
    {
        [Title("Item Logic - Clothing", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private Renderer materialsRenderer;
        [SerializeField] private string materialsWetnessProp;

        public Renderer MaterialsRenderer { get => materialsRenderer; }
        public string MaterialsWetnessProp { get => materialsWetnessProp; }

        public List<Material> WetnessTargetMaterials { get; set; } = null;

        protected override void Update()
        {
            // An empty property name also skips the update, so items with no wetness property set
            // write nothing.
            if (WetnessTargetMaterials == null || MaterialsWetnessProp == string.Empty)
                return;

            WetnessTargetMaterials.ForEach(x => x.SetFloat(MaterialsWetnessProp, EquipmentItemInstance.ActualWetness));
        }

        public override void Initialize()
        {
            base.Initialize();

            if (MaterialsRenderer == null)
                return;

            if (WetnessTargetMaterials == null)
                WetnessTargetMaterials = new List<Material>();
            else
                WetnessTargetMaterials.Clear();


            // Renderer.materials gives this renderer its own material instances, so wetness set on
            // them affects only this item and not the shared material assets.
            foreach (var item in MaterialsRenderer.materials)
            {
                WetnessTargetMaterials.Add(item);
            }
        }
    }
}
