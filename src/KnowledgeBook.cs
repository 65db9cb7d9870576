/*
 * Defines an asset holding a book id, a title locale id and an ordered list of entries. Each entry
 * stores title and content locale ids, an image, and an optional equipment item that the inspector
 * shows only when isItemReference is set.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class KnowledgeBookEntry
{
    [SerializeField]
    private string entryTitleLocaleId;

    [SerializeField]
    private string entryContentLocaleId;

    [SerializeField]
    private Sprite entryImage;

    // Item

    [Space]
    [SerializeField]
    private bool isItemReference;

    [SerializeField]
    [ShowIf("isItemReference", true)]
    private EquipmentItem itemReference;

    /// <summary>
    /// These return the stored locale ids, not translated text.
    /// </summary>
    public string EntryTitle => entryTitleLocaleId;
    public string EntryContent => entryContentLocaleId;

    public Sprite EntryImage => entryImage;

    public bool IsItemReference => isItemReference;
    public EquipmentItem ItemReference => itemReference;
}

[CreateAssetMenu(fileName = "KnowledgeBook.asset", menuName = "Inventory/KnowledgeBook", order = 300)]
public class KnowledgeBook : ScriptableObject
{
    [Required]
    public string bookId;

    public string bookTitleLocaleId;

    public List<KnowledgeBookEntry> entryDictionary;
}
