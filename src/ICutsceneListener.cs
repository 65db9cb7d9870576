/*
 * Callback for an object that queued a cutscene, given the manager's director when its cutscene
 * ends.
 */
using UnityEngine.Playables;

public interface ICutsceneListener
{
    void OnCutsceneOver(PlayableDirector instance);
}
