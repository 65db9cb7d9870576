/*
 * Stores a list of top-level cooking recipes as an asset created from the Inventory/CookingBundle
 * menu, with inspector hooks that keep every entry a root node and label it by its result item.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

#nullable enable

[CreateAssetMenu(menuName = "Inventory/CookingBundle", fileName = "CookingBundle.asset", order = 101)]
public class CookingRecipeBundle : ScriptableObject
{
    [OnValueChanged(nameof(OdinSetRoots))]
    [ListDrawerSettings(AlwaysAddDefaultValue = true, CustomAddFunction = nameof(OdinAdd), OnBeginListElementGUI = nameof(OnBeginListElementGUI))]
    public List<CookingRecipe> recipes = new();

    /// <summary>
    /// Runs on any change to the list and forces every entry back to a root Multiple node, so the
    /// result fields stay visible.
    /// </summary>
    private void OdinSetRoots() => recipes.ForEach(x =>
    {
        x.isRoot = true;
        x.foodRecipeType = CookingRecipe.RecipeType.Multiple;
    });
    /// <summary>
    /// Uses the parameterless constructor, which already makes a root Multiple node.
    /// </summary>
    private void OdinAdd() => recipes.Add(new());
    private void OnBeginListElementGUI(int idx)
    {
        var oldCol = GUI.color;

        // Entries without a result item are labeled in red as missing, and the others show the
        // result's name in cyan.
        if (recipes[idx].resultingItem == null)
        {
            GUI.color = Color.red;
            GUILayout.Label("Recipe for (NULL) Missing Result Item");
        }
        else
        {
            GUI.color = Color.cyan;
            GUILayout.Label("Recipe for " + recipes[idx].resultingItem!.Name);
        }

        GUI.color = oldCol;
    }
}
