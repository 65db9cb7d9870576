/*
 * Defines a quest asset: localized name and description keys, the conditions QuestManager checks
 * before the quest may start (items held, earlier quests complete, current location, days
 * survived) and the ordered objectives that a QuestRuntime steps through.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor.Equipment;

[CreateAssetMenu(fileName = "Questline.asset", menuName = "MelleLio/Quests/Questline", order = 1000)]
public class Quest : ScriptableObject
{
    [OnInspectorGUI("OnInspectorGUI", true)]
    [ReadOnly]
    public string questId;

    public string uiQuestNameStringLocaleId;
    public string uiQuestDescriptionStringLocaleId;

    [Header("Starting Dependencies")]
    [LabelText("Start Automatically When Dependencies Met")]
    public bool startAutomatically;
    /// <summary>
    /// When set, starting this quest never makes it the tracked quest, and a tracked quest with
    /// this flag can be replaced by an important one that starts later.
    /// </summary>
    public bool notImportant;
    public List<EquipmentItemStack> itemsDependency;
    public List<Quest> questsDependency;
    public List<string> locationsDependency;
    [MinValue(0)]
    public int survivedDaysDependency;

    [Header("Objectives")]
    [ListDrawerSettings(CustomAddFunction = "CreateObjective", CustomRemoveElementFunction = "RemoveObjective", Expanded = true)]
    [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
    public List<QuestObjective> objectives;
}
