/*
 * Spawns and despawns pooled agents inside a circular area around this object. On start it
 * pre-creates each descriptor's maximum instances and parks them inactive at the manager's pool
 * position. The manager calls OnUpdate periodically, which tracks player proximity, ticks every
 * pooled agent and now and then tries one spawn. A spawn picks a descriptor by chance roll and
 * cooldown, samples a navmesh point on the enabled areas and places the agent there if no player
 * is too close or looking. When all players move far enough away, every spawned instance is turned
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

[HideMonoScript]
[RequireComponent(typeof(NavMeshSurface))]
public class AIVolume : SerializedMonoBehaviour
{
    public float VolumeRadius => volumeRadius;
    public List<AIAgentDescriptor> VolumeAiAgents => volumeAiAgents;
    public Dictionary<string, bool> NavmeshSpawnLayers => navmeshSpawnLayers;
    public int SpawnInterval => spawnInterval;
    public bool SpawnOnPlayerEnter => spawnOnPlayerEnter;
    public int SpawnOnEnterNumber => spawnOnEnterNumber;
    public LayerMask NavmeshSurfaceLayermask => navmeshSurfaceLayermask;
    public int NavmeshSurfaceAgentType => navmeshSurfaceAgentType;
    public NavMeshCollectGeometry NavmeshSurfaceGeometryType => navmeshSurfaceGeometryType;
    public float NavmeshSurfaceVolumeSizeMultiplier => navmeshSurfaceVolumeSizeMultiplier;
    public AIManager ParentManager { get; private set; }
    public bool PlayerInSpawnRange { get; private set; }
    public int IntervalsSinceSpawn { get; private set; }

    [Title("AI Volume"), PropertyOrder(0)]
    [SerializeField] private float volumeRadius = 10f;
    [PropertyOrder(0)]
    [SerializeField] private List<AIAgentDescriptor> volumeAiAgents;
    
    [HeaderAttribute("Spawning Settings")]
    [PropertyOrder(0)]
    [OnInspectorGUI("OnInspector")]
    [SerializeField] private Dictionary<string, bool> navmeshSpawnLayers;
    
    [Space]
    [PropertyOrder(2)]
    [SerializeField] private int spawnInterval = 2;
    [PropertyOrder(2)]
    [SerializeField] private bool spawnOnPlayerEnter;
    [PropertyOrder(2)]
    [SerializeField, ShowIf("spawnOnPlayerEnter")] private int spawnOnEnterNumber = 4;

    [HeaderAttribute("Navmesh Surface Settings")]
    [PropertyOrder(2)]
    [OnInspectorGUI("OnInspectorAgent")]
    [SerializeField] private LayerMask navmeshSurfaceLayermask = new LayerMask() { value = int.MaxValue };
    [HideInInspector]
    [SerializeField] private int navmeshSurfaceAgentType = 0;
    [PropertyOrder(2)]
    [SerializeField] private NavMeshCollectGeometry navmeshSurfaceGeometryType = NavMeshCollectGeometry.PhysicsColliders;
    [PropertyOrder(2)]
    [OnInspectorGUI("OnInspectorBake")]
    [SerializeField] private float navmeshSurfaceVolumeSizeMultiplier = 1;
    
    /// <summary>
    /// Without a manager the volume disables itself before registering, so Start, which needs the
    /// manager's pool position, does not run.
    /// </summary>
    public void OnEnable()
    {
        ParentManager = AIManager.ManagerInstance;
        
        if (ParentManager == null)
        {
            Debug.LogError("Trying to initialize AI Volume with no AI Manager present");
            enabled = false;
            return;
        }
        
        ParentManager.OnRegisterVolume(this);
    }

    /// <summary>
    /// Builds the pool once by creating PrefabRuntimeMaxInstances copies per descriptor, each
    /// linked back to this volume.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < VolumeAiAgents.Count; i++)
        {
            if (VolumeAiAgents[i].RuntimeInstanceAgent == null)
            {
                VolumeAiAgents[i].RuntimeInstanceAgent = new List<AIAgent>();
            }

            for (int j = 0; j < VolumeAiAgents[i].PrefabRuntimeMaxInstances; j++)
            {
                GameObject instance = Instantiate(VolumeAiAgents[i].PrefabInstance, ParentManager.PoolPosition.position, Quaternion.identity);
                AIAgent agent = instance.GetComponent<AIAgent>();

                agent.ParentVolume = this;

                if (VolumeAiAgents[i].RuntimeInstanceAgent == null)
                {
                    VolumeAiAgents[i].RuntimeInstanceAgent = new List<AIAgent>();
                }

                VolumeAiAgents[i].RuntimeInstanceAgent.Add(agent);
                agent.OnToggleAi(false);
                // A high TimeSinceDespawn lets fresh instances pass the cooldown check right away,
                // provided the cooldown times the depletion ratio stays at or below 9999.
                agent.TimeSinceDespawn = 9999;
                
                // Deactivated after its AI is toggled off, so a pooled instance sits inactive
                // until it is spawned.
                instance.SetActive(false);
            }
        }
    }

    public void OnDisable()
    {
        if (ParentManager == null)
        {
            return;
        }
        
        ParentManager.OnUnregisterVolume(this);
    }

    public void OnUpdate()
    {
        ComputePlayerProximity();
        
        // Every pooled agent is ticked, whether it is spawned or not.
        VolumeAiAgents.ForEach(x =>
        {
            x.RuntimeInstanceAgent.ForEach(o =>
            {
                o.OnUpdateAi();
            });
        });
        
        // A spawn is tried once IntervalsSinceSpawn exceeds SpawnInterval. With the default of 2,
        // that is every third call, and the counter then resets.
        IntervalsSinceSpawn++;
        if (IntervalsSinceSpawn > SpawnInterval)
        {
            Spawn();
            IntervalsSinceSpawn = 0;
        }
    }

    public void Spawn()
    {
        if (!PlayerInSpawnRange)
        {
            return;    
        }
        
        // The roll selects the first descriptor, in list order, that has a ready instance and
        // whose chance range contains the roll. With ranges 0–0.5 and 0.4–1, a roll of 0.45 picks
        // the first one, and a roll outside every range spawns nothing.
        float resultChance = Random.Range(0f, 1f);
        AIAgentDescriptor foundAgentDescriptor = VolumeAiAgents.Find(x =>
                x.RuntimeInstanceAgent.Find(o =>
                        !o.IsSpawned &&
                        o.TimeSinceDespawn >= (x.PrefabRuntimeSpawnCooldown * ParentManager.DifficultyDepletionRatio)
                    ) &&
                x.PrefabChanceRange.x <= resultChance && resultChance <= x.PrefabChanceRange.y
            );

        if (foundAgentDescriptor == null)
        {
            return;
        }
        
        // The same readiness test finds the index of the first ready instance, the one the
        // descriptor search relied on.
        int foundAgentDescriptorIndex = VolumeAiAgents.IndexOf(foundAgentDescriptor);
        int foundAgentInstanceIndex = foundAgentDescriptor.RuntimeInstanceAgent.FindIndex(o =>
            !o.IsSpawned &&
            o.TimeSinceDespawn >= (foundAgentDescriptor.PrefabRuntimeSpawnCooldown * ParentManager.DifficultyDepletionRatio));
        bool forceCarcass = foundAgentDescriptor.IsPredator && !ParentManager.DifficultyPredatorsSpawn;

        Spawn(foundAgentDescriptorIndex, foundAgentInstanceIndex, false, forceCarcass);
    }

    /// <summary>
    /// Turns off every spawned instance of every descriptor, and is used when players leave despawn
    /// range.
    /// </summary>
    public void Despawn()
    {
        for (int i = 0; i < VolumeAiAgents.Count; i++)
        {
            for (int j = 0; j < VolumeAiAgents[i].RuntimeInstanceAgent.Count; j++)
            {
                if (VolumeAiAgents[i].RuntimeInstanceAgent[j].IsSpawned)
                {
                    Despawn(i, j);
                }
            }
        }
    }

    /// <summary>
    /// With forceSpawn set, the already-spawned and cooldown checks are skipped and the AI is
    /// toggled off before being toggled on.
    /// </summary>
    private void Spawn(int agentIdx, int agentInstanceIdx, bool forceSpawn, bool forceCarcass)
    {
        AIAgent instance = VolumeAiAgents[agentIdx].RuntimeInstanceAgent[agentInstanceIdx];

        if (instance.IsSpawned && !forceSpawn)
        {
            Debug.LogError("Trying to spawn AI Agent which is already spawned");
            return;
        }

        if (instance.TimeSinceDespawn < (VolumeAiAgents[agentIdx].PrefabRuntimeSpawnCooldown * ParentManager.DifficultyDepletionRatio)
            && !forceSpawn)
        {
            Debug.LogError("Trying to spawn AI agent which is not cooled down from last spawn");
            return;
        }

        // Builds a navmesh area mask from the area names flagged true. For example, areas 0 and 3
        // enabled give 1 | 8 = 9.
        int layermask = 0;
        foreach (KeyValuePair<string,bool> targetLayer in NavmeshSpawnLayers)
        {
            if (targetLayer.Value)
            {
                int areaIndex = UnityEngine.AI.NavMesh.GetAreaFromName(targetLayer.Key);
                layermask |= (1 << areaIndex);
            }
        }

        // The random offset is flattened to the volume's height, then snapped to the nearest
        // navmesh point within VolumeRadius on the allowed areas. If no point is found, or a
        // player could see it, this attempt ends without a spawn.
        Vector3 randomPoint = transform.position + Random.insideUnitSphere * VolumeRadius;
        randomPoint.y = transform.position.y;
        
        if (UnityEngine.AI.NavMesh.SamplePosition(randomPoint, out var hit, VolumeRadius, layermask))
        {
            if (!CheckSpawnVisibility(hit.position))
            {
                return;
            }
            
            instance.gameObject.SetActive(true);

            // The instance is placed 0.069 units above the sampled navmesh point.
            instance.transform.position = hit.position + new Vector3(0f, 0.069f, 0f);

            if (forceSpawn)
            {
                instance.OnToggleAi(false);
            }
            
            instance.OnToggleAi(true);
        }
    }
    
    /// <summary>
    /// The index-based counterpart of the public Despawn, which calls it only for spawned
    /// instances.
    /// </summary>
    private void Despawn(int agentIndex, int agentInstanceIndex)
    {
        if (!VolumeAiAgents[agentIndex].RuntimeInstanceAgent[agentInstanceIndex].IsSpawned)
        {
            Debug.LogError("Trying to de-spawn AI Agent which is already de-spawned");
            return;
        }

        Debug.LogWarning("Despawning an AI instance from its spawner volume. Might cause undefined behaviour");
        
        VolumeAiAgents[agentIndex].RuntimeInstanceAgent[agentInstanceIndex].OnToggleAi(false);
        VolumeAiAgents[agentIndex].RuntimeInstanceAgent[agentInstanceIndex].gameObject.SetActive(false);
    }

    /// <summary>
    /// True when any player is within the manager's spawn proximity radius plus this volume's
    /// radius of the centre.
    /// </summary>
    private bool CheckPlayerSpawnProximity()
    {
        foreach (GameObject player in ParentManager.Players)
        {
            float distance = Vector3.Distance(transform.position, player.transform.position);
            if (ParentManager.VolumeSpawnProximityRadius + VolumeRadius >= distance)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only when every player is beyond 25 units plus the despawn radius plus the volume
    /// radius, and true when there are no players. With a radius of 10 and both proximity radii at
    /// 20, range is entered at 30 units but left only beyond 55.
    /// </summary>
    private bool CheckPlayerDespawnProximity()
    {
        foreach (GameObject player in ParentManager.Players)
        {
            float distance = Vector3.Distance(transform.position, player.transform.position);
            if (25f + ParentManager.VolumeDespawnProximityRadius + VolumeRadius >= distance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rejects a point if any player is closer than PlayerSpawnDistance. It also rejects one that
    /// lies within half the sight field of a player's forward direction and closer than
    /// PlayerSpawnDistanceInSight; a 90-degree field gives a 45-degree half-angle.
    /// </summary>
    private bool CheckSpawnVisibility(Vector3 position)
    {
        float rangeField = ParentManager.PlayerSightField / 2f;
        foreach (GameObject player in ParentManager.Players)
        {
            float distance = Vector3.Distance(position, player.transform.position);
            if (distance < ParentManager.PlayerSpawnDistance)
            {
                return false;
            }

            Vector3 forward = player.transform.forward;
            Vector3 targetDirection = (position - player.transform.position).normalized;
            float angle = Vector3.Angle(forward, targetDirection);
            if (angle < rangeField && distance < ParentManager.PlayerSpawnDistanceInSight)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Acts only on transitions. Entering range sets the flag and may start the burst spawn, while
    /// leaving range clears the flag and despawns everything.
    /// </summary>
    private void ComputePlayerProximity()
    {
        if (CheckPlayerSpawnProximity() && !PlayerInSpawnRange)
        {
            PlayerInSpawnRange = true;
            
            if (SpawnOnPlayerEnter)
            {
                StartCoroutine(EnterSpawn());
            }
        }

        if (CheckPlayerDespawnProximity() && PlayerInSpawnRange)
        {
            PlayerInSpawnRange = false;
            Despawn();
        }
    }

    /// <summary>
    /// Waits 0.16 s before calls 0, 3, 6 and so on, so spawns come in groups of three: a count of 4
    /// gives a wait, three spawns, a wait and one spawn. The loop stops early once the player
    /// leaves range, and any single Spawn call may still spawn nothing.
    /// </summary>
    private IEnumerator EnterSpawn()
    {
        for (int i = 0; i < SpawnOnEnterNumber && PlayerInSpawnRange; i++)
        {
            if (i % 3 == 0)
            {
                yield return new WaitForSeconds(0.16f);
            }
            
            Spawn();
        }
    }
}
