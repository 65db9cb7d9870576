/*
 * Coordinates spawn volumes across the scene, and the volumes register and unregister themselves
 * here. A coroutine started on enable refreshes the tagged player list once a second, then drives
 * each registered volume's update and spreads the volumes over several frames. The manager also
 * exposes the spawn-distance, sight and proximity settings and the difficulty-derived values that
 * volumes read.
 */
using System.Collections;
using System.Collections.Generic;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    /// <summary>
    /// Finds the first manager in the scene on first use and caches it. It returns null when none
    /// exists, and volumes check for that.
    /// </summary>
    public static AIManager ManagerInstance
    {
        get
        {
            if (managerInstance == null)
            {
                managerInstance = FindObjectOfType<AIManager>();
            }

            return managerInstance;
        }
    }
    public List<AIVolume> RegisteredVolumes => registeredVolumes;
    public Transform PoolPosition => poolPosition;
    public string PlayerTag => playerTag;
    public float PlayerSpawnDistance => playerSpawnDistance;
    public float PlayerSpawnDistanceInSight => playerSpawnDistanceInSight;
    public float PlayerSightField => playerSightField;
    public float VolumeSpawnProximityRadius => volumeSpawnProximityRadius;
    public float VolumeDespawnProximityRadius => volumeDespawnProximityRadius;
    /// <summary>
    /// Predators count as allowed only when the difficulty property is above 0.1.
    /// </summary>
    public bool DifficultyPredatorsSpawn => DifficultySystem.Instance.GetDifficultyProperty(difficultyPropPredatorsSpawn) > 0.1f;
    public float DifficultyDepletionRatio => DifficultySystem.Instance.GetDifficultyProperty(difficultyPropDepletionRatio);
    public List<GameObject> Players { get; set; }

    private static AIManager managerInstance;
    
    [Title("AI Manager"), SerializeField] private List<AIVolume> registeredVolumes = new List<AIVolume>();

    [SerializeField] private Transform poolPosition;
    [HeaderAttribute("Player Settings")]
    [SerializeField] private string playerTag;
    [SerializeField] private float playerSpawnDistance;
    [SerializeField] private float playerSpawnDistanceInSight;
    [SerializeField, Range(0, 180)] private float playerSightField;
    
    [HeaderAttribute("Volume Settings")]
    [SerializeField] private float volumeSpawnProximityRadius;
    [SerializeField] private float volumeDespawnProximityRadius;
    
    [HeaderAttribute("Difficulty Settings")]
    [SerializeField] private string difficultyPropDepletionRatio;
    [SerializeField] private string difficultyPropPredatorsSpawn;

    private void OnEnable()
    {
        GetSurvivors();
        StartCoroutine(UpdateRoutine());
    }

    public void OnRegisterVolume(AIVolume volume)
    {
        RegisteredVolumes.Add(volume);
    }
    
    public void OnUnregisterVolume(AIVolume volume)
    {
        RegisteredVolumes.Remove(volume);
    }

    /// <summary>
    /// Returns the volumes whose own radius strictly contains the position, so a point exactly on
    /// the boundary is left out.
    /// </summary>
    public List<AIVolume> EvaluateVolumes(Vector3 position)
    {
        return RegisteredVolumes.FindAll(x => Vector3.Distance(position, x.transform.position) < x.VolumeRadius);
    }
    
    private void GetSurvivors()
    {
        // The list is rebuilt from the tag on each call, so added or removed players are picked up
        // on the next cycle.
        GameObject[] playerCache = GameObject.FindGameObjectsWithTag(playerTag);
        Players = new List<GameObject>(playerCache);
    }

    private IEnumerator UpdateRoutine()
    {
        while (enabled)
        {
            yield return new WaitForSeconds(1);

            GetSurvivors();
            // Iterates a snapshot, so volumes that register or unregister during the yields below
            // do not disturb the loop.
            List<AIVolume> volumes = new List<AIVolume>(RegisteredVolumes);
            for (int i = 0; i < volumes.Count; i++)
            {
                // Yields before every even index, so two volumes update per frame. With 5 volumes,
                // one cycle takes 3 frames after the one-second wait.
                if (i % 2 == 0)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Skips volumes that unregistered while the coroutine was suspended.
                if (!RegisteredVolumes.Contains(volumes[i]))
                {
                    continue;
                }

                volumes[i].OnUpdate();
            }
        }
    }
}
