/*
 * One subtitle line: a locale string id plus one audio clip per language.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DialogueLine
{
    public string stringLocaleId;
    public List<DialogueLineClip> languageClips = new List<DialogueLineClip>();

    public DialogueLineClip GetClipForLang(string language)
    {
        // First clip whose language matches exactly; null when none does.
        return languageClips.Find(x => x.language == language);
    }
}
