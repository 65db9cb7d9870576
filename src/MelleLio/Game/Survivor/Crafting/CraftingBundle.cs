/*
 * Editor-created asset that keeps a list of crafting recipes and hands that same list out through
 * Crafts.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Crafting
{
    [CreateAssetMenu(fileName = "CraftingBundle.asset", menuName = "Inventory/CraftingBundle", order = -100)]
    public class CraftingBundle : SerializedScriptableObject
    {
        [SerializeField]
        [ValidateInput(nameof(ValidateBundle), infoMessageType: InfoMessageType.Error)]
        private List<CraftingRecipe> crafts = new List<CraftingRecipe>();

        public List<CraftingRecipe> Crafts => crafts;

        /// <summary>
        /// Returns false for an empty list and for any null recipe, so a bundle passes only with
        /// one or more non-null entries.
        /// </summary>
        private bool ValidateBundle(List<CraftingRecipe> value)
        {
            if (value.Count > 0)
            {
                return !value.Any(x => x == null);
            }

            return false;
        }
    }
}
