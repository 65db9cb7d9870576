/*
 * Data asset describing one buildable structure: the items it needs, prefabs for the final
 * building and its placement preview, and an optional blueprint. It also holds UI and localization
 * ids, placement rules and quest trigger names. SurvivorBuilding reads it while placing. Only the
 * quest trigger names can be changed at runtime, through their setters.
 */
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Survivor.Building
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "BuildingRecipe.asset", menuName = "Inventory/BuildingRecipe", order = 0)]
    public class BuildingRecipe : ScriptableObject
    {
        [Title("Building Recipe", titleAlignment: TitleAlignments.Left, bold: true, horizontalLine: true)]
        [SerializeField]
        private List<EquipmentItemStack> requiredItems = new List<EquipmentItemStack>();
        [SerializeField, Required]
        private GameObject resultBuilding = null;
        [SerializeField, Required]
        private GameObject resultBuildingPreview = null;
        [SerializeField]
        private bool requiresBlueprint = false;
        /// <summary>
        /// Shown in the inspector only when requiresBlueprint is ticked, and checked against the
        /// inventory only in that case.
        /// </summary>
        [SerializeField, ShowIf("requiresBlueprint", true), Indent(2)]
        private EquipmentItem requiredBlueprint = null;

        [Header("UI Settings")]
        [SerializeField, Required]
        private Sprite uiDisplayPreview = null;

        [Header("Localization Settings")]
        [SerializeField, Required]
        private string buildNameStringId;
        [SerializeField, Required]
        private string buildDescriptionStringId;

        [Header("Placement Settings")]
        [SerializeField, MinValue(0.2f)]
        private float placementCheckingRadius = 1f;
        /// <summary>
        /// Switches SurvivorBuilding to its water placement and water obstacle masks for this
        /// recipe.
        /// </summary>
        [SerializeField]
        private bool placementOnWater = false;

        /// <summary>
        /// Passed to QuestManager when the building is placed.
        /// </summary>
        [SerializeField]
        private string onPlaceQuestTrigger;
        [SerializeField]
        private string onBuiltQuestTrigger;

        public List<EquipmentItemStack> RequiredItems { get => requiredItems; }
        public GameObject ResultBuilding { get => resultBuilding; }
        public GameObject ResultBuildingPreview { get => resultBuildingPreview; }
        public bool RequiresBlueprint { get => requiresBlueprint; }
        public EquipmentItem RequiredBlueprint { get => requiredBlueprint; }
        public Sprite UiDisplayPreview { get => uiDisplayPreview; }
        public string BuildNameStringId { get => buildNameStringId; }
        public string BuildDescriptionStringId { get => buildDescriptionStringId; }
        public float PlacementCheckingRadius { get => placementCheckingRadius; }
        public bool PlacementOnWater { get => placementOnWater; }
        public string OnPlaceQuestTrigger { get => onPlaceQuestTrigger; set => onPlaceQuestTrigger = value; }
        public string OnBuiltQuestTrigger { get => onBuiltQuestTrigger; set => onBuiltQuestTrigger = value; }
    }
}
