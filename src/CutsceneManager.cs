/*
 * Queues cutscene requests and drains them in one coroutine. For each request it plays the
 * cutscene's timeline on the serialized director when both exist, and starts its dialogue through
 * the survivor audio singleton. It then waits for the timeline's duration, stops the director and
 * calls the listener back. A request only starts the coroutine when none is running, and the
 * coroutine clears its handle once the queue is empty, so requests added meanwhile are played by
 * the same loop.
 */
using System.Collections;
using System.Collections.Generic;
using MelleLio.Game.Survivor.Audio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

// Plays cutscenes one after another on its director, with their subtitles, and tells each issuer when its cutscene is over
[HideMonoScript]
public class CutsceneManager : MonoBehaviour
{
    private static CutsceneManager instance;
    /// <summary>
    /// Cached after the first scene search; a destroyed instance compares equal to null in Unity,
    /// so the search then runs again.
    /// </summary>
    public static CutsceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CutsceneManager>();
            }
            return instance;
        }
    }

    [SerializeField, Title("Cutscene Manager")]
    private PlayableDirector director;

    private Queue<CutsceneQueueMember> Queue { get; } = new Queue<CutsceneQueueMember>();
    private Coroutine QueueRoutine { get; set; }

    public void PlayCutscene(Cutscene cutscene, ICutsceneListener listener)
    {
        Queue.Enqueue(new CutsceneQueueMember(cutscene, listener));

        // QueueRoutine stays set until the loop ends, so there is one drain coroutine at a time
        // and cutscenes play strictly in request order.
        if (QueueRoutine == null)
        {
            QueueRoutine = StartCoroutine(QueueRoutineTask());
        }
    }

    private IEnumerator QueueRoutineTask()
    {
        while (Queue.Count > 0)
        {
            CutsceneQueueMember member = Queue.Dequeue();
            Cutscene cutscene = member.Cutscene;
            TimelineAsset timeline = cutscene != null ? cutscene.CutsceneDirector : null;
            // The timeline is played and stopped only when the director is set as well, but the
            // wait below uses the timeline alone.
            bool hasTimeline = timeline != null && director != null;

            if (hasTimeline)
            {
                director.Play(timeline);
            }

            if (cutscene != null && cutscene.CutsceneDialogue != null && SurvivorAudio.Instance != null)
            {
                SurvivorAudio.Instance.DialoguePlay(cutscene.CutsceneDialogue, true);
            }

            // With no timeline the wait is zero, so a dialogue-only cutscene does not wait for its
            // audio before its listener is called.
            yield return new WaitForSeconds(timeline != null ? (float)timeline.duration : 0);

            if (hasTimeline)
            {
                director.Stop();
            }

            if (member.Issuer != null)
            {
                try
                {
                    // A listener that throws is logged, so the rest of the queue still plays and
                    // the handle is still cleared.
                    member.Issuer.OnCutsceneOver(director);
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        QueueRoutine = null;
    }
}
