/*
 * Serializable pairing of a timeline asset with its dialogue clip, exposed through read-only
 * accessors.
 */
using UnityEngine;
using UnityEngine.Timeline;

[System.Serializable]
public class Cutscene
{
    public TimelineAsset CutsceneDirector => cutsceneDirector;
    public DialogueClip CutsceneDialogue => cutsceneSubtitles;
    
    [Header("Cutscene Data")]
    [SerializeField] private TimelineAsset cutsceneDirector;
    [SerializeField] private DialogueClip cutsceneSubtitles;
}
