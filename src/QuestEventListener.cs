/*
 * Invokes its Inspector-set UnityEvent when told of an event id equal to its own. When its own id
 * is null or empty it never fires, even for an empty query.
 */
using UnityEngine;
using UnityEngine.Events;

public class QuestEventListener : MonoBehaviour
{
    [SerializeField]
    private string eventId;
    [SerializeField]
    private UnityEvent onEventQuerried = new UnityEvent();

    public void OnEventQuerried(string querriedEventId)
    {
        if (!string.IsNullOrEmpty(eventId) && querriedEventId == eventId)
        {
            onEventQuerried.Invoke();
        }
    }
}
