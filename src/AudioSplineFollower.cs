/*
 * Moves this object along a cached list of points so it stays near the camera's AudioListener. The
 * points are baked in the editor from the parent RamSpline or from the parent mesh's vertices. A
 * coroutine, spread over frames, finds the point closest to the listener, and Update eases the
 * object toward it.
 */
using System.Collections.Generic;
using UnityEngine;
using MelleLio.Game.Survivor;
using MelleLio.Audio;
using Sirenix.OdinInspector;
using System.Collections;

public class AudioSplineFollower : MonoBehaviour
{
    public AudioListener PlayerListener { get; private set; }

    public List<Vector3> actualPoints;
    public int CurrentClosestPoint { get; private set; } = 0;

    [Space]
    public float speed = 20f;
    public float smoothTime = 1f;

    [Space]
    public int checksPerFrame = 20;

    private Coroutine followRoutine;

    [Button]
    public void CachePoints(int steps, int overrideY = -1)
    {
        // Get spline
        RamSpline splina = GetComponentInParent<RamSpline>();

        if (splina == null)
            return;

        // Init
        actualPoints = new List<Vector3>();

        // Loop via spline points, skip the first
        for (int i = 1; i < splina.points.Count; i++)
        {
            // Generate n steps and add offsets
            for (int j = 0; j < steps; j++)
            {
                Vector3 offset = splina.transform.localPosition;

                Vector3 point = Vector3.Lerp((splina.points[i - 1] + offset), (splina.points[i] + offset), j * 1f / steps);
                actualPoints.Add(new Vector3(point.x, overrideY == -1 ? point.y : overrideY, point.z));
            }
        }
    }

    [Button]
    public void CachePointsVertices(LayerMask terrainMask)
    {
        // Init
        actualPoints = new List<Vector3>();

        MeshFilter mesh = GetComponentInParent<MeshFilter>();

        // Keeps a vertex only when no terrain lies within 5 units above it, tested by a ray cast
        // down from 5 units over the vertex.
        for (int i = 0; i < mesh.mesh.vertices.Length; i++)
        {
            if (!Physics.Raycast((mesh.mesh.vertices[i] + mesh.transform.position) + Vector3.up * 5f, Vector3.down, 5f, terrainMask, QueryTriggerInteraction.Ignore))
                actualPoints.Add((mesh.mesh.vertices[i] + mesh.transform.position));
        }
    }

    private void OnEnable()
    {
        PlayerListener = SurvivorCore.Instance.CameraInstance.GetComponent<AudioListener>();
        followRoutine = StartCoroutine(FollowRoutine());
    }

    private void OnDisable()
    {
        if (followRoutine != null)
            StopCoroutine(followRoutine);
    }

    private IEnumerator FollowRoutine()
    {
        while (enabled)
        {
            float closestDistance = Mathf.Infinity;
            int previousIndex = CurrentClosestPoint;
            int nextIndex = CurrentClosestPoint;

            for (int i = 0; i < actualPoints.Count; i++)
            {
                // Yields at every multiple of checksPerFrame, including 0, so 100 points at 20 per
                // frame span 5 frames.
                if (i % checksPerFrame == 0)
                    yield return new WaitForEndOfFrame();

                float distanceSqr = (actualPoints[i] - PlayerListener.transform.position).sqrMagnitude;
                if (distanceSqr < closestDistance)
                {
                    closestDistance = distanceSqr;
                    nextIndex = i;
                }
            }

            CurrentClosestPoint = nextIndex;

            // Cutting

            if (Vector3.Distance(actualPoints[CurrentClosestPoint], actualPoints[previousIndex]) > 25)
                transform.position = actualPoints[CurrentClosestPoint];
        }
    }

    private Vector3 velocity;
    private void Update()
    {
        transform.position = Vector3.SmoothDamp(transform.position, actualPoints[CurrentClosestPoint], ref velocity, smoothTime, speed, Time.deltaTime);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        for (int i = 0; i < actualPoints.Count; i++)
        {
            if (i == CurrentClosestPoint)
                Gizmos.color = Color.green;

            Gizmos.DrawSphere(actualPoints[i], 1f);
            Gizmos.color = Color.red;
        }
    }
}
