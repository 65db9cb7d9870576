/*
 * Asset holding the ordered subtitle lines of one dialogue, created from the Audio menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/DialogueClip", fileName = "DialogueClip.asset", order = 120)]
public class DialogueClip : ScriptableObject
{
    public List<DialogueLine> subtitleLines = new List<DialogueLine>();
}
