/*
 * Describes a cooking recipe as a tree of nodes edited in the inspector. A root node holds the
 * result fields, and every other node is either a leaf naming one required item with a count, or a
 * group whose children the inspector labels AND (Multiple) or OR (MultipleOption). The
 * parameterless constructor makes a root Multiple node, while child nodes come from the type
 * constructor with isRoot false, which hides the result fields through the ShowIf attributes.
 * Children can be added only through the three buttons, since the list's own add button is hidden,
 * and OnBeginListElementGUI draws a colored label for each child.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;

#nullable enable

[Serializable]
[LabelText("Contents")]
public class CookingRecipe
{
    [HideInInspector][SerializeField] public RecipeType foodRecipeType;
    [ShowIf(nameof(isRoot))][MinValue(1)] public int resultingItemCount = 1;
    [ShowIf(nameof(isRoot))] public EquipmentItem? resultingItem;
    [ShowIf(nameof(isRoot))] public string? recipeSuffix;
    [ShowIf(nameof(isRoot))] public bool resultRequiresContainer;
    [ShowIf(nameof(isRoot))] public bool resultAllowSpice;
    [ShowIf(nameof(isRoot))] public CookingType foodCookingType;
    [ShowIf(nameof(isRoot))] public EquipmentItem? requiredCookingBook;
    [GUIColor(0.5f, 1, 0.5f)]
    [ShowIf(nameof(foodRecipeType), RecipeType.Single)]
    public EquipmentItem? recipeRequirements;
    /// <summary>
    /// Set only by the constructors; it decides which result fields the inspector shows.
    /// </summary>
    [HideInInspector][SerializeField] public bool isRoot = true;
    /// <summary>
    /// Child nodes of a group; this list is hidden for Single leaves, which use recipeRequirements
    /// and recipeRequirementCount instead.
    /// </summary>
    [GUIColor(1f, 1f, 0.5f)]
    [HideIf(nameof(foodRecipeType), RecipeType.Single)]
    [ListDrawerSettings(HideAddButton = true, Expanded = true, OnBeginListElementGUI = nameof(OnBeginListElementGUI))]
    public List<CookingRecipe> recipeContents = new();
    [ShowIf(nameof(foodRecipeType), RecipeType.Single)]
    [GUIColor(0.5f, 1, 0.5f)]
    public int recipeRequirementCount = 1;

    public enum CookingType
    {
        Fire,
        Fry,
        Boil
    }

    public enum RecipeType
    {
        Multiple,
        MultipleOption,
        Single
    }

    public CookingRecipe(RecipeType type)
    {
        foodRecipeType = type;
        isRoot = false;
    }

    public CookingRecipe()
    {
        isRoot = true;
        foodRecipeType = RecipeType.Multiple;
    }

    [HorizontalGroup("Buttons")]
    [Button("Add AND")]
    [DisableIf(nameof(foodRecipeType), RecipeType.Multiple)]
    [HideIf(nameof(foodRecipeType), RecipeType.Single)]
    private void OdinAddMultiple()
    {
        // An AND node can't directly hold another AND child, and the button is also disabled for
        // it.
        if (foodRecipeType == RecipeType.Multiple) return;

        var recipe = new CookingRecipe(RecipeType.Multiple);
        // A list deserialized as null gets a fresh list before the child is added.
        recipeContents ??= new List<CookingRecipe>();
        recipeContents.Add(recipe);
    }

    [HorizontalGroup("Buttons")]
    [Button("Add OR")]
    [HideIf(nameof(foodRecipeType), RecipeType.Single)]
    private void OdinAddOption()
    {
        var recipe = new CookingRecipe(RecipeType.MultipleOption);
        recipeContents ??= new List<CookingRecipe>();
        recipeContents.Add(recipe);
    }

    [HorizontalGroup("Buttons")]
    [Button("Add LEAF")]
    [HideIf(nameof(foodRecipeType), RecipeType.Single)]
    private void OdinAddSingle()
    {
        var recipe = new CookingRecipe(RecipeType.Single);
        recipeContents ??= new List<CookingRecipe>();
        recipeContents.Add(recipe);
    }

    private void OnBeginListElementGUI(int idx)
    {
        var oldCol = GUI.color;
        GUI.color = Color.green;
        // The prefix comes from this node's own type and is added to every child after the first,
        // so children of an AND node read as "Single - X", then "AND Single - Y".
        var add = "";
        if (foodRecipeType == RecipeType.Multiple)
        {
            add = "AND ";
        }

        if (foodRecipeType == RecipeType.MultipleOption)
        {
            add = "OR ";
        }

        if (recipeContents[idx].foodRecipeType == RecipeType.Single)
        {
            // A leaf with no required item is drawn in red and shows MISSING in place of a name.
            if (recipeContents[idx].recipeRequirements == null)
            {
                GUI.color = Color.red;
            }

            GUILayout.Label((idx > 0 ? add : "") + recipeContents[idx].foodRecipeType + " - " +
                            (recipeContents[idx].recipeRequirements != null ? recipeContents[idx].recipeRequirements!.Name : "MISSING"));
        }
        else if (recipeContents[idx].foodRecipeType == RecipeType.Multiple)
        {
            GUILayout.Label((idx > 0 ? add : "") + recipeContents[idx].foodRecipeType);
        }
        else if (recipeContents[idx].foodRecipeType == RecipeType.MultipleOption)
        {
            GUILayout.Label((idx > 0 ? add : "") + recipeContents[idx].foodRecipeType);
        }

        // Restores the previous color so that later inspector drawing isn't tinted.
        GUI.color = oldCol;
    }
}
