/*
 * Asset holding the list of building recipes that SurvivorBuilding walks when announcing new
 * blueprints.
 */
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelleLio.Game.Survivor.Building
{
    [CreateAssetMenu(fileName = "BuildingDatabase.asset", menuName = "Inventory/BuildingBundle", order = 1)]
    public class BuildingBundle : ScriptableObject
    {
        [SerializeField, InlineEditor(InlineEditorModes.GUIOnly), ValidateInput("ValidateBundle", InfoMessageType.Error)]
        private List<BuildingRecipe> builds = new List<BuildingRecipe>();
        public List<BuildingRecipe> Builds { get => builds; }

        /// <summary>
        /// Odin validation for the builds list: it fails, showing an error, when the list is empty
        /// or holds any null entry.
        /// </summary>
        private bool ValidateBundle(List<BuildingRecipe> value)
        {
            if (value.Count <= 0)
            {
                return false;
            }
            else
            {
                return !value.Any(x => x == null);
            }
        }
    }
}
