/*
 * Wraps an EmeraldAISystem on the same GameObject as a pooled creature. It copies its serialized
 * settings into Emerald on spawn and reacts to hits, tagged triggers and herd mates by switching
 * Emerald's behaviour and confidence. OnToggleAi(true/false) is the spawn/despawn entry point, and
 * OnUpdateAi is called from outside once per tick. Hits go through DealDamage, which applies
 * damage, records session stats, may start bleeding, and aggroes or alerts by distance. Timed
 * coroutines (flee, alert, bleed, dying) hold their handles in properties, so a non-null handle
 * means that timer was started. Emerald's death event starts a delayed cleanup that spawns a
 * carcass, despawns the agent and deactivates the object.
 */
using EmeraldAI;
using MelleLio.Engine;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Interaction;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using System.Collections.Generic;

[HideMonoScript]
public class AIAgent : MonoBehaviour
{
    public enum AlertBehaviour
    {
        Aggressive = 0,
        Curious = 1,
        Cautious = 2,
        Flee = 3,
    }

    public enum HerdAlphaType
    {
        SpecificReference = 0,
        Random = 1,
    }

    public enum HerdBehaviour
    {
        FollowAlpha = 0,
        FollowClosest = 1,
    }

    /// <summary>
    /// Trigger colliders with this tag make the agent run DealAlertion toward them; an empty tag
    /// turns the check off in OnTriggerEnter.
    /// </summary>
    [SerializeField]
    private string aiAlertColliderTag = "AI Agent Alert";
    /// <summary>
    /// Trigger colliders with this tag make the agent run DealScare; like the alert tag, an empty
    /// value turns the check off.
    /// </summary>
    [SerializeField]
    private string aiScareColliderTag = "AI Agent Scare";

    [OnInspectorGUI("DrawTitle", false)]
    [SerializeField] private string aiIdentifier;
    public string AiIdentifier { get => aiIdentifier; }
    [SerializeField] private string aiName;
    public string AiName { get => aiName; }
    /// <summary>
    /// Layer filter for every OverlapSphere herd query; agents on other layers are never seen as
    /// herd mates.
    /// </summary>
    [SerializeField] private LayerMask aiLayermask;
    public LayerMask AiLayermask { get => aiLayermask; }

    #region SESSION TRACKING

    /// <summary>
    /// Stat keys passed to SessionManager. HitDistance holds the largest hit distance so far. The
    /// 250 key is counted for bow hits beyond 75 units, and the 500 key for kills beyond 150 units.
    /// </summary>
    [Title("Tracking settings", horizontalLine: true, bold: true)]
    [SerializeField] private string sessionTrackingHitDistance;
    [SerializeField] private string sessionTrackingHitDistance250;
    [SerializeField] private string sessionTrackingHitDistance500;
    [Space]
    [SerializeField] private string sessionTrackingOnAIDeath;
    [SerializeField] private string sessionTrackingOnAIDeathSpecific;

    // kill conditions
    [SerializeField] private string sessionTrackingOnAIDeathMelee;
    [SerializeField] private string sessionTrackingOnAiDeathSpear;
    [SerializeField] private string sessionTrackingOnAiDeathThrowable;
    [SerializeField] private string sessionTrackingOnAiDeathBow;

    #endregion

    #region SETTINGS

    #region AI BEHAVIOUR OVERRIDE

    [Title("Behaviour settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private EmeraldAISystem.CurrentBehavior aiBehaviourType;
    public EmeraldAISystem.CurrentBehavior AiBehaviourType { get => aiBehaviourType; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private EmeraldAISystem.ConfidenceType aiConfidenceType;
    public EmeraldAISystem.ConfidenceType AiConfidenceType { get => aiConfidenceType; }
    [FoldoutGroup("AI Settings")]
    [ShowIf("aiConfidenceType", EmeraldAISystem.ConfidenceType.Brave)]
    [SerializeField][Indent]
    private int braveHealthLevelToFlee;
    public int BraveHealthLevelToFlee { get => braveHealthLevelToFlee; }

    #endregion

    #region AI TRIGGER OVERRIDE

    [FoldoutGroup("AI Settings")]
    [SerializeField] private AlertBehaviour aiAlertType;
    public AlertBehaviour AiAlertType { get => aiAlertType; }
    [Title("Timer settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [MinMaxSlider(5f, 50f, true)]
    [SerializeField] private Vector2 alertTimeout = new Vector2(10f, 30f);
    public Vector2 AlertTimeout { get => alertTimeout; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float cautiousTimeout = 10f;
    public float CautiousTimeout { get => cautiousTimeout; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float fleeingTimeout = 10f;
    public float FleeingTimeout { get => fleeingTimeout; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float dyingTimeout = 3f;
    public float DyingTimeout { get => dyingTimeout; }

    #endregion

    #region AI HEALTH OVERRIDE

    [Title("Health settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private int healthPoints;
    public int HealthPoints { get => healthPoints; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private bool healthRegen;
    public bool HealthRegen { get => healthRegen; }
    [FoldoutGroup("AI Settings")]
    [ShowIf("healthRegen", true)]
    [SerializeField][Indent]
    private int healthRegenRate;
    public int HealthRegenRate { get => healthRegenRate; }
    [FoldoutGroup("AI Settings")]
    [ShowIf("healthRegen", true)]
    [SerializeField][Indent]
    private int healthRegenValue;
    public int HealthRegenValue { get => healthRegenValue; }

    #endregion

    #region AI DETECTION OVERRIDE

    [Title("Detection settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField][Range(90f, 360f)] private float fieldOfView = 180f;
    public float FieldOfView { get => fieldOfView; }
    [SerializeField]
    [FoldoutGroup("AI Settings")]
    private float fieldOfViewRange = 180f;
    public float FieldOfViewRange { get => fieldOfViewRange; }
    [Space]
    [FoldoutGroup("AI Settings")]
    [SerializeField][Range(90f, 360f)] private float fieldOfViewExtended = 200f;
    public float FieldOfViewExtended { get => fieldOfViewExtended; }
    [SerializeField]
    [FoldoutGroup("AI Settings")]
    private float fieldOfViewExtendedRange = 200f;
    public float FieldOfViewExtendedRange { get => fieldOfViewExtendedRange; }
    [Space]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float onDamageAttackRange = 10f;
    public float OnDamageAttackRange { get => onDamageAttackRange; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float onDamageAlertRange = 20f;
    public float OnDamageAlertRange { get => onDamageAlertRange; }

    #endregion

    #region AI AGGRO HIT OVERRIDE

    [Title("Aggro settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private bool aggroEnabled = true;
    public bool AggroEnabled { get => aggroEnabled; }
    [FoldoutGroup("AI Settings")]
    [ShowIf("aggroEnabled", true)]
    [SerializeField][Indent]
    private int aggroHits = 2;
    public int AggroHits { get => aggroHits; }

    #endregion

    #region AI TARGET DISTANCE OVERRIDE

    [Title("Target distance settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float distanceToAttack = 2.2f;
    public float DistanceToAttack { get => distanceToAttack; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float distanceToBackup = 1.5f;
    public float DistanceToBackup { get => distanceToBackup; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float distanceToGiveUp = 30f;
    public float DistanceToGiveUp { get => distanceToGiveUp; }

    #endregion

    #region AI BLEEDING OVERRIDE

    [Title("Bleeding settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private int bleedingValuePerSecond = 1;
    public int BleedingValuePerSecond { get => bleedingValuePerSecond; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private float bleedingDuration = 50f;
    public float BleedingDuration { get => bleedingDuration; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private bool bleedingFlee;
    public bool BleedingFlee { get => bleedingFlee; }
    [Space]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private ParticleSystem bleedingParticle;
    public ParticleSystem BleedingParticle { get => bleedingParticle; }
    [FoldoutGroup("AI Settings")]
    [SerializeField] private List<GameObject> bleedingDecals;
    public List<GameObject> BleedingDecals { get => bleedingDecals; }
    [Space]
    [FoldoutGroup("AI Settings")]
    [SerializeField] private LayerMask bleedingDecalSpawnMask;
    public LayerMask BleedingDecalSpawnMask { get => bleedingDecalSpawnMask; }

    #endregion

    #region AI MOVEMENT SETTINGS

    [FoldoutGroup("Movement Settings")]
    [SerializeField] private float walkSpeed = 1f;
    public float WalkSpeed { get => walkSpeed; }
    [FoldoutGroup("Movement Settings")]
    [SerializeField] private float runSpeed = 3f;
    public float RunSpeed { get => runSpeed; }
    [FoldoutGroup("Movement Settings")]
    [SerializeField] private float turnSpeed = 2000f;
    public float TurnSpeed { get => turnSpeed; }
    [FoldoutGroup("Movement Settings")]
    [SerializeField] private float turnSpeedCombat = 150f;
    public float TurnSpeedCombat { get => turnSpeedCombat; }

    #endregion

    #region AI DIFFICULTY OVERRIDE

    [Title("Difficulty settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("Difficulty Settings")]
    [SerializeField] private string difficultyPropBehaviourOverride;
    [FoldoutGroup("Difficulty Settings")]
    [SerializeField] private string difficultyPropTemperamentOverride;

    #endregion

    #region AI HERD SETTINGS

    [FoldoutGroup("Herding Settings")]
    [SerializeField] private bool herdingAllowed;
    public bool HerdingAllowed { get => herdingAllowed; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private string herdingGroup;
    public string HerdingGroup { get => herdingGroup; }

    [Title("Formation settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField][Space] private int herdingFormationMinimumAI;
    public int HerdingFormationMinimumAI { get => herdingFormationMinimumAI; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private float herdingFormationRadius = 10f;
    public float HerdingFormationRadius { get => herdingFormationRadius; }

    [Title("Hivemind settings", horizontalLine: true, bold: true)]
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private HerdBehaviour herdingFollowType;
    public HerdBehaviour HerdingFollowType { get => herdingFollowType; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private float herdingFollowRadius = 10f;
    public float HerdingFollowRadius { get => herdingFollowRadius; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private bool herdingAlertAll;
    public bool HerdingAlertAll { get => herdingAlertAll; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private bool herdingScareAll;
    public bool HerdingScareAll { get => herdingScareAll; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [SerializeField] private bool herdingScentAll;
    public bool HerdingScentAll { get => herdingScentAll; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [HideIf("herdingFollowType", HerdBehaviour.FollowClosest)]
    [SerializeField][Indent] private HerdAlphaType herdingAlphaType;
    public HerdAlphaType HerdingAlphaType { get => herdingAlphaType; }
    [FoldoutGroup("Herding Settings")]
    [ShowIf("herdingAllowed", true)]
    [HideIf("herdingFollowType", HerdBehaviour.FollowClosest)]
    [HideIf("herdingAlphaType", HerdAlphaType.Random)]
    [SerializeField][Indent] private GameObject herdingAlphaReference;
    public GameObject HerdingAlphaReference { get => herdingAlphaReference; }

    #endregion

    #region ATTACK DAMAGE SETTINGS

    [MinMaxSlider(1f, 100f, true)]
    [FoldoutGroup("Damage Settings")]
    [SerializeField] private Vector2 onAttackDamage = Vector2.one;
    public Vector2 OnAttackDamage { get => onAttackDamage; }
    [MinMaxSlider(1f, 100f, true)]
    [FoldoutGroup("Damage Settings")]
    [SerializeField] private Vector2 onAttackRunDamage = Vector2.one;
    public Vector2 OnAttackRunDamage { get => onAttackRunDamage; }
    [FoldoutGroup("Damage Settings")]
    [Range(0f, 3f)]
    [SerializeField] private float onAttackPlayerDamageMultiplier = 1f;
    public float OnAttackPlayerDamageMultiplier { get => onAttackPlayerDamageMultiplier; }
    [FoldoutGroup("Damage Settings")]
    [SerializeField] private Action onAttackPlayerHealthAction;
    public Action OnAttackPlayerHealthAction { get => onAttackPlayerHealthAction; }
    [FoldoutGroup("Damage Settings")]
    [SerializeField] private WellbeingAction onAttackPlayerWellbeingAction;
    public WellbeingAction OnAttackPlayerWellbeingAction { get => onAttackPlayerWellbeingAction; }

    #endregion

    #region EVENTS

    [FoldoutGroup("Events")]
    [SerializeField] private UnityEvent onAgentSpawned;
    public UnityEvent OnAgentSpawned { get => onAgentSpawned; }
    [FoldoutGroup("Events")]
    [SerializeField] private UnityEvent onAgentDespawned;
    public UnityEvent OnAgentDespawned { get => onAgentDespawned; }
    [FoldoutGroup("Events")]
    [SerializeField] private UnityEvent onAgentDeath;
    public UnityEvent OnAgentDeath { get => onAgentDeath; }

    #endregion

    #endregion

    #region INSTANCE

    /// <summary>
    /// Counts OnUpdateAi calls made while despawned and is reset to 0 on each despawn.
    /// </summary>
    public int TimeSinceDespawn { get; set; }
    /// <summary>
    /// Set by KillAI(true) and cleared on each toggle. It decides the animator speed reset and
    /// whether the carcass spawner is told the death was a real kill.
    /// </summary>
    public bool KilledOnSpawn { get; private set; }
    public bool IsSpawned { get; private set; }
    public bool IsHerdAlpha { get; private set; }
    public bool IsHerdFollower { get; private set; }
    /// <summary>
    /// True from the start of an alert timer until it ends; HerdingCatchUp does nothing while it is
    /// set.
    /// </summary>
    public bool IsAlerted { get; private set; }
    /// <summary>
    /// Created on the first toggle and cleared before each follower search. In FollowAlpha mode it
    /// holds the leader search result; in FollowClosest mode links are added both ways.
    /// </summary>
    public List<AIAgent> HerdingGroupMates { get; private set; }

    /// <summary>
    /// Must be assigned before despawn, since despawning moves the agent to this volume manager's
    /// pool position.
    /// </summary>
    public AIVolume ParentVolume { get; set; }

    /// <summary>
    /// Filled on the first OnToggleAi if still null; the behaviour and event components are taken
    /// from the Emerald system.
    /// </summary>
    public EmeraldAISystem EmeraldInstance { get; set; }
    public EmeraldAIBehaviors EmeraldInstanceBehaviour { get; set; }
    public EmeraldAIEventsManager EmeraldInstanceEvents { get; set; }

    /// <summary>
    /// Handles of the running timers. A non-null handle blocks a second bleed or flee from
    /// starting; DyingCoroutineTask clears all of them.
    /// </summary>
    public Coroutine BleedingCoroutine { get; private set; }
    public Coroutine FleeingCoroutine { get; private set; }
    public Coroutine DyingCoroutine { get; private set; }
    public Coroutine RevertAlertedCoroutine { get; private set; }

    public Rigidbody RigidBodyInstance { get; private set; }

    #endregion

    #region PUBLIC EVENTS

    /// <summary>
    /// Spawns (true) or despawns (false) the agent. It caches components first, then switches
    /// detection, physics and navigation together. A spawn decides herd roles before Emerald is
    /// configured. A despawn parks the agent at the pool position.
    /// </summary>
    public void OnToggleAi(bool value)
    {
        IsSpawned = value;
        KilledOnSpawn = false;

        // Lazy lookups mean the first call needs an EmeraldAISystem and a Rigidbody on this
        // GameObject.
        if (EmeraldInstance == null)
        {
            EmeraldInstance = GetComponent<EmeraldAISystem>();
        }

        if (EmeraldInstanceBehaviour == null)
        {
            EmeraldInstanceBehaviour = EmeraldInstance.EmeraldBehaviorsComponent;
        }

        if (EmeraldInstanceEvents == null)
        {
            EmeraldInstanceEvents = EmeraldInstance.EmeraldEventsManagerComponent;
        }

        if (HerdingGroupMates == null)
        {
            HerdingGroupMates = new List<AIAgent>();
        }

        if (RigidBodyInstance == null)
        {
            RigidBodyInstance = GetComponent<Rigidbody>();
        }

        EmeraldInstance.EmeraldDetectionComponent.enabled = value;

        // While pooled, the body is kinematic and ignores collisions so it cannot be pushed or hit
        // at the pool position.
        if (!value)
        {
            RigidBodyInstance.isKinematic = true;
            RigidBodyInstance.detectCollisions = false;
        }
        else
        {
            RigidBodyInstance.isKinematic = false;
            RigidBodyInstance.detectCollisions = true;
        }

        GetComponent<NavMeshAgent>().enabled = value;

        // The alpha role is rolled again on every spawn. A follower search runs only if the agent
        // is neither alpha nor already a follower, since only OnDeath clears the follower flag.
        if (IsSpawned)
        {
            if (HerdingAllowed)
            {
                IsHerdAlpha = HerdingDecideAlphaBehaviour();
                if (!IsHerdAlpha && !IsHerdFollower)
                {
                    HerdingDecideFollowerBehaviour();
                }
            }

            SetupEmeraldInstance();
            OnAgentSpawned.Invoke();

            // Restores normal animator speed and culling after KillAI(true) sped it up.
            EmeraldInstance.AIAnimator.speed = 1f;
            EmeraldInstance.AIAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
        else
        {
            transform.position = ParentVolume.ParentManager.PoolPosition.position;

            TimeSinceDespawn = 0;

            OnAgentDespawned.Invoke();
        }
    }

    /// <summary>
    /// Despawned agents only count ticks. Spawned herd agents keep searching for a herd until they
    /// become followers, then move toward mates on every tick.
    /// </summary>
    public void OnUpdateAi()
    {
        if (!IsSpawned)
        {
            TimeSinceDespawn++;
            return;
        }

        if (HerdingAllowed)
        {
            if (!IsHerdAlpha && !IsHerdFollower)
            {
                HerdingDecideFollowerBehaviour();
            }

            if (!IsHerdAlpha && IsHerdFollower)
            {
                HerdingCatchUp();
            }
        }
    }

    /// <summary>
    /// Registered on Emerald's DeathEvent by HookEmerald. Clearing both herd roles makes the next
    /// spawn decide them from scratch.
    /// </summary>
    public void OnDeath()
    {
        OnAgentDeath.Invoke();

        DyingCoroutine = StartCoroutine(DyingCoroutineTask());

        IsHerdAlpha = false;
        IsHerdFollower = false;
    }

    public void OnDamage() { }

    public void OnReachDestination() { }

    #endregion

    #region PUBLIC UTILITY

    /// <summary>
    /// Applies a hit. Emerald takes value × 100 as whole points (0.5 becomes 50). The hit then
    /// updates stats, may start a bleed and picks a reaction by distance. It slows the agent and
    /// reports back to the attacker. The attacker must not be null.
    /// </summary>
    public void DealDamage(float value, float bleedingChance, Transform attacker, Vector3 point, EquipmentItem equipmentItem)
    {
        EmeraldInstance.Damage((int)(value * 100), null, null, 100, false);

        float dist = Vector3.Distance(transform.position, attacker.transform.position);
        TrackingHandleDistance(attacker, equipmentItem);

        // Kill stats need the equipment item because TrackingHandleDeath reads its class, so
        // item-less kills are not recorded.
        if (EmeraldInstance.CurrentHealth <= 0 && equipmentItem != null)
        {
            TrackingHandleDeath(attacker, equipmentItem);
        }

        // A bleedingChance of 0 never bleeds; 0.3 bleeds when the roll is under 0.3. A held
        // bleeding handle blocks a new bleed, so further hits do not restart it.
        if (UnityEngine.Random.Range(0f, 1f) < bleedingChance)
        {
            if (BleedingCoroutine == null)
            {
                if (BleedingParticle != null)
                {
                    BleedingParticle.transform.position = point;
                }

                BleedingCoroutine = StartCoroutine(BleedingCoroutineTask());

                if (BleedingFlee)
                {
                    DealScare(attacker, true);
                }
            }
        }

        // Propagation uses HerdingAlertAll for both aggro and alert, so mates get an alert either
        // way.
        if (dist < OnDamageAttackRange)
        {
            DealAggro(attacker, HerdingAlertAll);
        }
        else if (dist < OnDamageAlertRange)
        {
            DealAlertion(attacker, HerdingAlertAll);
        }

        // With walk 1 and run 3, the agent moves at 0.9 and 2.25 after a hit.
        EmeraldInstance.WalkSpeed = WalkSpeed * 0.9f;
        EmeraldInstance.WalkBackwardsSpeed = WalkSpeed * 0.9f;
        EmeraldInstance.RunSpeed = RunSpeed * 0.75f;

        // The attacker's interaction component, if any, is told whether this hit killed the agent
        // and from how far.
        var survivorInteractionDamage = attacker.GetComponentInChildren<SurvivorInteractionDamage>();
        if (survivorInteractionDamage != null)
        {
            survivorInteractionDamage.OnAnimalHitCallback(EmeraldInstance.IsDead, equipmentItem, dist);
        }
    }

    /// <summary>
    /// Makes the agent flee as a cautious coward in combat state until FleeingCoroutineTask
    /// restores defaults. Calls are ignored while a flee is running. Spreading the scare needs the
    /// scare-all flag, herding and a herd role.
    /// </summary>
    public void DealScare(Transform attacker, bool propagateInHerd = true)
    {
        if (FleeingCoroutine != null)
        {
            return;
        }

        EmeraldInstanceEvents.ChangeBehavior(EmeraldAISystem.CurrentBehavior.Cautious);
        EmeraldInstanceEvents.ChangeConfidence(EmeraldAISystem.ConfidenceType.Coward);
        EmeraldInstanceBehaviour.ActivateCombatState();

        FleeingCoroutine = StartCoroutine(FleeingCoroutineTask());

        if (propagateInHerd && HerdingScareAll)
        {
            if (HerdingAllowed)
            {
                if (IsHerdAlpha || IsHerdFollower)
                {
                    HerdingDealScare(attacker);
                }
            }
        }
    }

    /// <summary>
    /// Reacts according to AiAlertType, then restarts the revert timer. Stopping the old timer
    /// first lets the newest alert get a full random timeout.
    /// </summary>
    public void DealAlertion(Transform attacker, bool propagateInHerd = true)
    {
        switch (AiAlertType)
        {
            case AlertBehaviour.Aggressive:
                SetAlertedAggressiveTowards(attacker);
                break;
            case AlertBehaviour.Curious:
                SetAlertedCuriousTowards(attacker);
                break;
            case AlertBehaviour.Cautious:
                SetAlertedCautiousTowards(attacker);
                break;
            // This passes true, so a Flee agent spreads the scare to its herd even when it got
            // this alert as a relayed call with propagation off.
            case AlertBehaviour.Flee:
                DealScare(attacker, true);
                break;
        }

        if (RevertAlertedCoroutine != null)
        {
            StopCoroutine(RevertAlertedCoroutine);
        }

        RevertAlertedCoroutine = StartCoroutine(RevertAlertedCoroutineTask());

        if (propagateInHerd && HerdingAlertAll)
        {
            if (HerdingAllowed)
            {
                if (IsHerdAlpha || IsHerdFollower)
                {
                    HerdingDealAlertion(attacker);
                }
            }
        }
    }

    /// <summary>
    /// Same as DealAlertion but without the Flee case, and spreads only when HerdingScentAll is
    /// set.
    /// </summary>
    public void DealScent(Transform attacker, bool propagateInHerd = true)
    {
        switch (AiAlertType)
        {
            case AlertBehaviour.Aggressive:
                SetAlertedAggressiveTowards(attacker);
                break;
            case AlertBehaviour.Curious:
                SetAlertedCuriousTowards(attacker);
                break;
            case AlertBehaviour.Cautious:
                SetAlertedCautiousTowards(attacker);
                break;
        }

        if (RevertAlertedCoroutine != null)
        {
            StopCoroutine(RevertAlertedCoroutine);
        }

        RevertAlertedCoroutine = StartCoroutine(RevertAlertedCoroutineTask());

        if (propagateInHerd && HerdingScentAll)
        {
            if (HerdingAllowed)
            {
                if (IsHerdAlpha || IsHerdFollower)
                {
                    HerdingDealScent(attacker);
                }
            }
        }
    }

    /// <summary>
    /// Non-aggressive cowards fall back to DealAlertion, which makes Flee agents run. Any other
    /// agent is forced aggressive toward the attacker. Herd mates are sent alertion, so each reacts
    /// by its own alert type.
    /// </summary>
    public void DealAggro(Transform attacker, bool propagateInHerd = true)
    {
        if (AiBehaviourType != EmeraldAISystem.CurrentBehavior.Aggressive)
        {
            if (AiConfidenceType == EmeraldAISystem.ConfidenceType.Coward)
            {
                DealAlertion(attacker, propagateInHerd);
                return;
            }
        }

        SetAlertedAggressiveTowards(attacker);

        if (RevertAlertedCoroutine != null)
        {
            StopCoroutine(RevertAlertedCoroutine);
        }

        RevertAlertedCoroutine = StartCoroutine(RevertAlertedCoroutineTask());

        if (propagateInHerd && HerdingAlertAll)
        {
            if (HerdingAllowed)
            {
                if (IsHerdAlpha || IsHerdFollower)
                {
                    HerdingDealAlertion(attacker);
                }
            }
        }
    }

    /// <summary>
    /// A kill on spawn sets the flag, keeps the animator running when culled and speeds it tenfold;
    /// DyingCoroutineTask puts the speed back to 1.
    /// </summary>
    public void KillAI(bool killedOnSpawn = false)
    {
        EmeraldInstanceEvents.KillAI();

        if (killedOnSpawn)
        {
            KilledOnSpawn = true;

            EmeraldInstance.AIAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            EmeraldInstance.AIAnimator.speed = 10f;
        }
    }

    private IEnumerator BleedingCoroutineTask()
    {
        int currentBleedingDuration = 0;

        // Each pass deals bleed damage, plays the particle and may drop a decal; it clears its own
        // handle once the pass count reaches BleedingDuration.
        while (BleedingCoroutine != null)
        {
            GetComponent<EmeraldAISystem>().Damage(BleedingValuePerSecond, null, null, 100, false);
            currentBleedingDuration++;

            if (BleedingParticle != null)
            {
                BleedingParticle.Play();
            }

            if (BleedingDecals.Count > 0)
            {
                // Casts 2 units straight down against the decal mask. The decal spawns at the hit
                // and is turned to face along the surface normal.
                if (Physics.Raycast(transform.position, Vector3.down, out decalRaycastResult, 2f, BleedingDecalSpawnMask))
                {
                    int randomDecal = UnityEngine.Random.Range(0, BleedingDecals.Count);
                    GameObject newDecal = Instantiate(BleedingDecals[randomDecal], decalRaycastResult.point, Quaternion.identity);
                    newDecal.transform.LookAt(decalRaycastResult.point + decalRaycastResult.normal);
                }
            }

            if (currentBleedingDuration >= BleedingDuration)
            {
                BleedingCoroutine = null;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Waits FleeingTimeout, restores difficulty-adjusted defaults, and clears the handle so
    /// DealScare works again.
    /// </summary>
    private IEnumerator FleeingCoroutineTask()
    {
        yield return new WaitForSeconds(FleeingTimeout);

        SetDefaultBehaviour();
        EmeraldInstanceBehaviour.DefaultState();

        FleeingCoroutine = null;
    }

    /// <summary>
    /// After DyingTimeout, the carcass spawner is told whether this was a real kill (not a kill on
    /// spawn). All timers and the alert flag are cleared so the pooled agent starts clean, then it
    /// is despawned and its GameObject deactivated.
    /// </summary>
    private IEnumerator DyingCoroutineTask()
    {
        yield return new WaitForSeconds(DyingTimeout);

        if (KilledOnSpawn)
        {
            EmeraldInstance.AIAnimator.speed = 1f;
        }

        GetComponent<HarvestableCarcassSpawner>().OnAIDeath(!KilledOnSpawn);

        DyingCoroutine = null;
        BleedingCoroutine = null;
        FleeingCoroutine = null;
        RevertAlertedCoroutine = null;
        IsAlerted = false;

        OnToggleAi(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the alert flag right away, waits a random time within AlertTimeout, and restores
    /// defaults only if Emerald has no current target. The flag is cleared either way.
    /// </summary>
    private IEnumerator RevertAlertedCoroutineTask()
    {
        IsAlerted = true;

        float randomAlertTimeout = UnityEngine.Random.Range(AlertTimeout.x, AlertTimeout.y);
        yield return new WaitForSeconds(randomAlertTimeout);

        if (EmeraldInstance.CurrentTarget == null)
        {
            SetDefaultBehaviour();
            EmeraldInstanceBehaviour.DefaultState();
        }

        RevertAlertedCoroutine = null;

        IsAlerted = false;
    }

    /// <summary>
    /// Builds the resting behaviour and confidence from the base settings plus difficulty
    /// overrides. Adding 0.01 before truncating turns 1.999 into 2. Values other than those listed
    /// keep the base setting.
    /// </summary>
    private void SetDefaultBehaviour()
    {
        int behaviourDifficulty = (int)(DifficultySystem.Instance.GetDifficultyProperty(difficultyPropBehaviourOverride) + 0.01f);
        int confidenceDifficulty = (int)(DifficultySystem.Instance.GetDifficultyProperty(difficultyPropTemperamentOverride) + 0.01f);

        EmeraldAISystem.CurrentBehavior targetBehaviour = AiBehaviourType;
        EmeraldAISystem.ConfidenceType targetConfidence = aiConfidenceType;

        // Follow same behaviour as set in AIAgent.
        // Override with value override if given.
        if (AiBehaviourType != EmeraldAISystem.CurrentBehavior.Passive)
        {
            if (behaviourDifficulty == 0) { targetBehaviour = EmeraldAISystem.CurrentBehavior.Passive; }
            else if (behaviourDifficulty == 2) { targetBehaviour = EmeraldAISystem.CurrentBehavior.Cautious; }
            else if (behaviourDifficulty == 3) { targetBehaviour = EmeraldAISystem.CurrentBehavior.Aggressive; }
        }

        // Follow same confidence behaviour as set in AIAgent.
        // Override with value override if given.
        if (confidenceDifficulty == 0) { targetConfidence = EmeraldAISystem.ConfidenceType.Coward; }
        else if (confidenceDifficulty == 2) { targetConfidence = EmeraldAISystem.ConfidenceType.Brave; }

        // Aggressive Ai are forced to be brave.
        if (targetBehaviour == EmeraldAISystem.CurrentBehavior.Aggressive)
        {
            targetConfidence = EmeraldAISystem.ConfidenceType.Brave;
        }

        EmeraldInstanceEvents.ChangeBehavior(targetBehaviour);
        EmeraldInstanceEvents.ChangeConfidence(targetConfidence);
    }

    /// <summary>
    /// Aggressive alerts always become Brave and set the attacker as combat target.
    /// </summary>
    private void SetAlertedAggressiveTowards(Transform attacker)
    {
        EmeraldInstanceEvents.ChangeBehavior(EmeraldAISystem.CurrentBehavior.Aggressive);
        EmeraldInstanceEvents.ChangeConfidence(EmeraldAISystem.ConfidenceType.Brave);
        EmeraldInstanceEvents.SetCombatTarget(attacker);
    }

    /// <summary>
    /// Curious alerts stay cautious with the base confidence and walk to the attacker.
    /// </summary>
    private void SetAlertedCuriousTowards(Transform attacker)
    {
        EmeraldInstanceEvents.ChangeBehavior(EmeraldAISystem.CurrentBehavior.Cautious);
        EmeraldInstanceEvents.ChangeConfidence(AiConfidenceType);
        EmeraldInstanceEvents.SetDestination(attacker);
    }

    /// <summary>
    /// Cautious alerts keep the base confidence and play the warning sound without setting a
    /// destination.
    /// </summary>
    private void SetAlertedCautiousTowards(Transform attacker)
    {
        EmeraldInstanceEvents.ChangeBehavior(EmeraldAISystem.CurrentBehavior.Cautious);
        EmeraldInstanceEvents.ChangeConfidence(AiConfidenceType);
        EmeraldInstanceEvents.PlayWarningSound();
    }

    /// <summary>
    /// FollowClosest, or herding off, never makes an alpha. Random mode draws 0 or 1, so about half
    /// become alphas.
    /// </summary>
    private bool HerdingDecideAlphaBehaviour()
    {
        if (HerdingAllowed)
        {
            if (HerdingFollowType == HerdBehaviour.FollowAlpha && HerdingAlphaType == HerdAlphaType.Random)
            {
                return UnityEngine.Random.Range(0, 2) == 1;
            }

            if (HerdingFollowType == HerdBehaviour.FollowAlpha && HerdingAlphaType == HerdAlphaType.SpecificReference)
            {
                var targetAIAgent = HerdingAlphaReference.GetComponent<AIAgent>();
                return AiIdentifier == targetAIAgent.AiIdentifier && HerdingGroup == targetAIAgent.HerdingGroup;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the mate list and gathers spawned same-group agents within the formation radius. If
    /// fewer than the minimum are found, nothing changes and the search repeats next tick.
    /// Otherwise the follow type decides links.
    /// </summary>
    private void HerdingDecideFollowerBehaviour()
    {
        HerdingGroupMates.Clear();

        List<AIAgent> nearbyAgents = new List<AIAgent>();
        foreach (Collider col in Physics.OverlapSphere(transform.position, HerdingFormationRadius, AiLayermask))
        {
            AIAgent tmpAgent = col.GetComponent<AIAgent>();
            if (!tmpAgent) continue;
            if (!tmpAgent.IsSpawned) continue;
            if (tmpAgent.HerdingGroup != HerdingGroup) continue;
            nearbyAgents.Add(tmpAgent);
        }

        if (nearbyAgents.Count < HerdingFormationMinimumAI) return;

        if (HerdingFollowType == HerdBehaviour.FollowAlpha)
        {
            bool alphaRandom = HerdingAlphaType == HerdAlphaType.Random;
            // Without a reference, the string "NULL" is matched, so only random mode can find a
            // leader then.
            string alphaReference = HerdingAlphaReference ? HerdingAlphaReference.GetComponent<AIAgent>().AiIdentifier : "NULL";

            // Takes the first nearby alpha, either any alpha in random mode or one whose
            // identifier matches the reference.
            AIAgent potentialLeader = nearbyAgents.Find(x => x.IsHerdAlpha && (alphaRandom || x.AiIdentifier == alphaReference));

            IsHerdFollower = potentialLeader != null;
            HerdingGroupMates.Add(potentialLeader);

            return;
        }

        if (HerdingFollowType == HerdBehaviour.FollowClosest)
        {
            // Links are added both ways; only this agent's list was cleared, so other agents'
            // lists keep earlier entries.
            foreach (AIAgent agent in nearbyAgents)
            {
                HerdingGroupMates.Add(agent);
                agent.HerdingGroupMates.Add(this);
            }

            IsHerdFollower = nearbyAgents.Count > 0;

            return;
        }
    }

    /// <summary>
    /// Skipped while alerted. If any listed mate is within the follow radius, it heads to a random
    /// listed mate (not necessarily that one) plus an offset.
    /// </summary>
    private void HerdingCatchUp()
    {
        if (IsAlerted) return;

        bool groupMateFound = false;
        foreach (Collider col in Physics.OverlapSphere(transform.position, HerdingFollowRadius, AiLayermask))
        {
            AIAgent tmpAgent = col.GetComponent<AIAgent>();
            if (!tmpAgent) continue;
            if (HerdingGroupMates.Contains(tmpAgent))
            {
                groupMateFound = true;
                break;
            }
        }

        // World-axis offset of -2 to 2 on x and -3 to -1 on z, rolled on each call, so the target
        // shifts every tick.
        Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(-1f, -3f));

        if (groupMateFound)
        {
            EmeraldInstanceEvents.SetDestinationPosition(HerdingGroupMates[UnityEngine.Random.Range(0, HerdingGroupMates.Count)].transform.position + randomOffset);
        }
    }

    /// <summary>
    /// Relays to every other same-group agent in the follow radius with propagation off; those
    /// agents' spawn state and herd role are not checked.
    /// </summary>
    private void HerdingDealScare(Transform attacker)
    {
        foreach (Collider col in Physics.OverlapSphere(transform.position, HerdingFollowRadius, AiLayermask))
        {
            AIAgent tmpAgent = col.GetComponent<AIAgent>();
            if (!tmpAgent) continue;
            if (tmpAgent.HerdingGroup != HerdingGroup) continue;
            if (tmpAgent == this) continue;

            tmpAgent.DealScare(attacker, false);
        }
    }

    private void HerdingDealAlertion(Transform attacker)
    {
        foreach (Collider col in Physics.OverlapSphere(transform.position, HerdingFollowRadius, AiLayermask))
        {
            AIAgent tmpAgent = col.GetComponent<AIAgent>();
            if (!tmpAgent) continue;
            if (tmpAgent.HerdingGroup != HerdingGroup) continue;
            if (tmpAgent == this) continue;

            tmpAgent.DealAlertion(attacker, false);
        }
    }

    private void HerdingDealScent(Transform attacker)
    {
        foreach (Collider col in Physics.OverlapSphere(transform.position, HerdingFollowRadius, AiLayermask))
        {
            AIAgent tmpAgent = col.GetComponent<AIAgent>();
            if (!tmpAgent) continue;
            if (tmpAgent.HerdingGroup != HerdingGroup) continue;
            if (tmpAgent == this) continue;

            tmpAgent.DealScent(attacker, false);
        }
    }

    /// <summary>
    /// Always detaches first, so repeated spawns never stack duplicate listeners; remove=true only
    /// detaches.
    /// </summary>
    private void HookEmerald(bool remove = false)
    {
        EmeraldInstance.DeathEvent.RemoveListener(OnDeath);
        EmeraldInstance.DamageEvent.RemoveListener(OnDamage);
        EmeraldInstance.ReachedDestinationEvent.RemoveListener(OnReachDestination);

        if (remove) return;

        EmeraldInstance.DeathEvent.AddListener(OnDeath);
        EmeraldInstance.DamageEvent.AddListener(OnDamage);
        EmeraldInstance.ReachedDestinationEvent.AddListener(OnReachDestination);
    }

    /// <summary>
    /// Hooks events, copies settings and applies default behaviour before resetting Emerald. It
    /// then sets the dynamic wander position from this transform and starts wandering.
    /// </summary>
    private void SetupEmeraldInstance()
    {
        HookEmerald(false);
        SetupEmeraldFields();
        SetDefaultBehaviour();

        EmeraldInstanceEvents.ResetAI();
        EmeraldInstanceEvents.SetDynamicWanderPosition(transform);
        EmeraldInstanceEvents.UpdateDynamicWanderPosition();
        EmeraldInstance.Wander();
    }

    /// <summary>
    /// Copies the inspector settings into Emerald on every spawn, undoing the hit slowdown. Most
    /// distances, angles and times are truncated to int.
    /// </summary>
    private void SetupEmeraldFields()
    {
        EmeraldInstance.HealthPercentageToFlee = BraveHealthLevelToFlee;
        EmeraldInstance.StartingHealth = HealthPoints;
        EmeraldInstance.RefillHealthType = HealthRegen ? EmeraldAISystem.RefillHealth.On : EmeraldAISystem.RefillHealth.Off;
        EmeraldInstance.RegenerateAmount = HealthRegenValue;
        EmeraldInstance.HealthRegRate = HealthRegenRate;
        
        EmeraldInstance.WalkSpeed = WalkSpeed;
        EmeraldInstance.WalkBackwardsSpeed = WalkSpeed;
        EmeraldInstance.RunSpeed = RunSpeed;
        EmeraldInstance.AgentTurnSpeed = TurnSpeed;
        EmeraldInstance.StationaryTurningSpeedCombat = (int)TurnSpeedCombat;
        EmeraldInstance.BackupTurningSpeed = (int)TurnSpeedCombat;

        EmeraldInstance.UseAggro = AggroEnabled ? EmeraldAISystem.YesOrNo.Yes : EmeraldAISystem.YesOrNo.No;
        EmeraldInstance.TotalAggroHits = AggroHits;

        EmeraldInstance.StoppingDistance = DistanceToAttack - 0.2f;
        EmeraldInstance.AttackDistance = DistanceToAttack;
        EmeraldInstance.RunAttackDistance = DistanceToAttack;
        EmeraldInstance.TooCloseDistance = DistanceToBackup;
        EmeraldInstance.ExpandedChaseDistance = (int)OnDamageAlertRange;
        EmeraldInstance.MaxChaseDistance = (int)DistanceToGiveUp;

        EmeraldInstance.fieldOfViewAngle = (int)FieldOfView;
        EmeraldInstance.ExpandedFieldOfViewAngle = (int)FieldOfViewExtended;
        EmeraldInstance.DetectionRadius = (int)FieldOfViewRange;
        EmeraldInstance.ExpandedDetectionRadius = (int)FieldOfViewExtendedRange;

        EmeraldInstance.DeathDelayMin = (int)DyingTimeout;
        EmeraldInstance.DeathDelayMax = (int)DyingTimeout;

        EmeraldInstance.CautiousSeconds = (int)CautiousTimeout;
        EmeraldInstance.SecondsToDisable = (int)DyingTimeout;

        EmeraldInstance.RandomizeDamageRef = EmeraldAISystem.RandomizeDamage.Yes;
        int minDamage = (int)OnAttackDamage.x;
        int maxDamage = (int)OnAttackDamage.y;

        // For example, attack damage (5, 12) and run damage (8, 20) give attack slots 1 to 3 a
        // range of 5 to 12 and the run attack 8 to 20.
        EmeraldInstance.MinimumDamageAmount1 = EmeraldInstance.MinimumDamageAmount2 = EmeraldInstance.MinimumDamageAmount3 = EmeraldInstance.MinimumDamageAmountRun = minDamage;
        EmeraldInstance.MaximumDamageAmount1 = EmeraldInstance.MaximumDamageAmount2 = EmeraldInstance.MaximumDamageAmount3 = EmeraldInstance.MaximumDamageAmountRun = maxDamage;
        EmeraldInstance.MinimumDamageAmountRun = (int)OnAttackRunDamage.x;
        EmeraldInstance.MaximumDamageAmountRun = (int)OnAttackRunDamage.y;
    }

    /// <summary>
    /// Reused output buffer for the bleeding decal raycast.
    /// </summary>
    private RaycastHit decalRaycastResult;

    /// <summary>
    /// Stores the new distance when it beats the stored whole-number record; a record of 40 and a
    /// hit at 52.7 store 52. Bow hits beyond 75 also add one to the 250 counter.
    /// </summary>
    private void TrackingHandleDistance(Transform attacker, EquipmentItem attackerItem)
    {
        float dist = Vector3.Distance(transform.position, attacker.transform.position);
        Debug.Log(dist);

        int currentValue = SessionManager.Instance.StatsGetValue(sessionTrackingHitDistance);
        if (dist > currentValue)
        {
            SessionManager.Instance.StatsSetValue(sessionTrackingHitDistance, (int)dist);
        }

        if (dist > 75 && attackerItem != null && attackerItem.IsBow)
        {
            SessionManager.Instance.StatsAddValue(sessionTrackingHitDistance250, 1);
        }
    }

    /// <summary>
    /// Callers only reach this with a non-null item, which the weapon checks below dereference.
    /// </summary>
    private void TrackingHandleDeath(Transform attacker, EquipmentItem attackerItem)
    {
        if (sessionTrackingOnAIDeath != string.Empty) { SessionManager.Instance.StatsAddValue(sessionTrackingOnAIDeath, 1); }
        if (sessionTrackingOnAIDeathSpecific != string.Empty) { SessionManager.Instance.StatsAddValue(sessionTrackingOnAIDeathSpecific, 1); }

        // This counter has no empty-key check, unlike the others.
        if (Vector3.Distance(transform.position, attacker.position) > 150)
        {
            SessionManager.Instance.StatsAddValue(sessionTrackingHitDistance500, 1);
        }

        // AXE, SWORD or SPEARHEAD
        if (sessionTrackingOnAIDeathMelee != string.Empty && attackerItem.ItemEquipableClass == EquipmentItem.EquipableType.Melee && !attackerItem.IsSpear)
        {
            SessionManager.Instance.StatsAddValue(sessionTrackingOnAIDeathMelee, 1);
            return;
        }

        if (sessionTrackingOnAiDeathSpear != string.Empty && attackerItem.ItemEquipableClass == EquipmentItem.EquipableType.Melee && attackerItem.IsSpear)
        {
            SessionManager.Instance.StatsAddValue(sessionTrackingOnAiDeathSpear, 1);
            return;
        }

        if (sessionTrackingOnAiDeathBow != string.Empty && attackerItem.ItemEquipableClass == EquipmentItem.EquipableType.Ranged && attackerItem.IsBow)
        {
            SessionManager.Instance.StatsAddValue(sessionTrackingOnAiDeathBow, 1);
            return;
        }
    }

    /// <summary>
    /// Ignored while despawned. The alert tag is checked before the scare tag and returns, so one
    /// collider triggers at most one reaction.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!IsSpawned) return;

        if (!string.IsNullOrEmpty(aiAlertColliderTag) && other.CompareTag(aiAlertColliderTag))
        {
            // Prefers the attached rigidbody's transform so the reaction targets the moving body
            // instead of a child collider.
            if (other.attachedRigidbody != null)
            {
                DealAlertion(other.attachedRigidbody.transform);
            }
            else
            {
                DealAlertion(other.transform);
            }

            return;
        }

        if (!string.IsNullOrEmpty(aiScareColliderTag) && other.CompareTag(aiScareColliderTag))
        {
            if (other.attachedRigidbody != null)
            {
                DealScare(other.attachedRigidbody.transform);
            }
            else
            {
                DealScare(other.transform);
            }

            return;
        }
    }

    #endregion

}
