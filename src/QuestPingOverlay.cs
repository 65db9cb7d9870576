/*
 * Every physics step, moves a fixed pool of on-screen markers to the screen positions of the
 * tracked quest's current objective pings and labels each marker with its distance from the main
 * camera. Markers beyond the number of pings are parked off-screen at a far negative position
 * rather than disabled, and so is every marker when no quest is tracked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using MelleLio.UI.Globals;

public class QuestPingOverlay : MonoBehaviour
{
    public List<RectTransform> pingsPool;

    private List<Vector3> CachedPings;
    private Canvas CanvasInstance;
    private CanvasScaler CanvasScalerInstance;
    private List<TextMeshProUGUI> PingsTextPool;

    // constants
    private static Vector2 CONST_HIDDEN = new Vector2(-9999, -9999);

    private void OnEnable()
    {
        // Text labels are cached in the same order as pingsPool, so index i in both lists refers
        // to the same marker.
        CanvasInstance = GetComponent<Canvas>();
        CanvasScalerInstance = CanvasInstance.GetComponent<CanvasScaler>();
        PingsTextPool = new List<TextMeshProUGUI>();
        for (int i = 0; i < pingsPool.Count; i++)
        {
            PingsTextPool.Add(pingsPool[i].GetComponentInChildren<TextMeshProUGUI>());
        }
    }

    private void FixedUpdate()
    {
        if (QuestManager.Instance.TrackedRuntimeQuest == null)
        {
            pingsPool.ForEach(x => x.anchoredPosition = CONST_HIDDEN);
            return;
        }

        CachedPings = QuestManager.Instance.TrackedRuntimeQuest.CurrentObjectiveRuntime.GetWorldPings();
        for (int i = 0; i < pingsPool.Count; i++)
        {
            if (i < CachedPings.Count)
            {
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(CachedPings[i]);

                // A negative z means the ping is behind the camera, where the projected x and y
                // would be mirrored, so that marker is hidden instead.
                pingsPool[i].anchoredPosition = (screenPoint.z < 0 ? CONST_HIDDEN : new Vector2(screenPoint.x, screenPoint.y));

                // The distance is measured in world units and then formatted for display by
                // UnitsUtils.
                float distance = Vector3.Distance(Camera.main.transform.position, CachedPings[i]);
                PingsTextPool[i].text = UnitsUtils.Instance.GetLenghtFor(distance);
            }
            else
            {
                pingsPool[i].anchoredPosition = CONST_HIDDEN;
            }
        }
    }
}
