/*
 * Audio for one line in one language, English by default, with a volume scale.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogueLineClip
{
    public string language = "en";
    public AudioClip audioClipData;
    public float volumeMultiplier = 1f;
}
