// Stand-in for Emerald AI's EmeraldAISystem: the agent's settings and state, with a simple wander / chase / flee / attack loop in Update (straight-line movement, no pathfinding).
using EmeraldAI.Utility;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace EmeraldAI
{
    public class EmeraldAISystem : MonoBehaviour
    {
        public enum CurrentBehavior
        {
            Passive,
            Cautious,
            Aggressive
        }

        public enum ConfidenceType
        {
            Coward,
            Brave
        }

        public enum YesOrNo
        {
            No,
            Yes
        }

        public enum RefillHealth
        {
            Off,
            On
        }

        public enum RandomizeDamage
        {
            No,
            Yes
        }

        public enum TargetType
        {
            Player,
            AI
        }

        public int StartingHealth = 50;
        public int HealthPercentageToFlee;
        public RefillHealth RefillHealthType = RefillHealth.Off;
        public int RegenerateAmount;
        public float HealthRegRate = 1f;

        public float WalkSpeed = 2f;
        public float WalkBackwardsSpeed = 1f;
        public float RunSpeed = 5f;
        public float AgentTurnSpeed;
        public int StationaryTurningSpeedCombat;
        public int BackupTurningSpeed;

        public YesOrNo UseAggro = YesOrNo.No;
        public int TotalAggroHits = 1;

        public float StoppingDistance = 2f;
        public float AttackDistance = 2.2f;
        public float RunAttackDistance = 2.2f;
        public float TooCloseDistance;
        public int ExpandedChaseDistance;
        public int MaxChaseDistance = 30;
        /// <summary>
        /// This stub never searches for targets: no code in this file reads the view angles or
        /// detection radii, so a target comes only through Damage or SetCombatTarget, unlike
        /// Emerald AI, which detects targets inside its detection radius and field of view.
        /// </summary>
        public int fieldOfViewAngle = 180;
        public int ExpandedFieldOfViewAngle = 200;
        public int DetectionRadius = 18;
        public int ExpandedDetectionRadius;

        public int DeathDelayMin;
        public int DeathDelayMax;
        public int CautiousSeconds;
        public int SecondsToDisable;

        public RandomizeDamage RandomizeDamageRef = RandomizeDamage.Yes;
        public int MinimumDamageAmount1 = 1;
        public int MaximumDamageAmount1 = 1;
        public int MinimumDamageAmount2 = 1;
        public int MaximumDamageAmount2 = 1;
        public int MinimumDamageAmount3 = 1;
        public int MaximumDamageAmount3 = 1;
        public int MinimumDamageAmountRun = 1;
        public int MaximumDamageAmountRun = 1;

        public UnityEvent DamageEvent = new UnityEvent();
        public UnityEvent DeathEvent = new UnityEvent();
        public UnityEvent ReachedDestinationEvent = new UnityEvent();

        private const float AttackInterval = 1.5f;
        private const float WanderRadius = 10f;
        private const float WanderPause = 3f;
        private const float FleeStep = 10f;

        private Vector3 wanderOrigin;
        private Transform wanderOriginTransform;
        private bool wandering;
        private float wanderPauseLeft;
        private bool hasDestination;
        private Vector3 destination;
        private Transform destinationTransform;
        private float attackTimer;
        private int attackIndex;
        private bool cameRunning;
        private bool lowHealthFlee;
        private int aggroHits;
        private float regenerationTimer;

        public int CurrentHealth { get; private set; }
        public bool IsDead { get; private set; }
        public Transform CurrentTarget { get; private set; }
        internal CurrentBehavior Behavior { get; set; }
        internal ConfidenceType Confidence { get; set; }
        internal bool CombatStateActive { get; set; }

        public Animator AIAnimator
        {
            get { return GetComponentInChildren<Animator>(); }
        }

        public EmeraldAIBehaviors EmeraldBehaviorsComponent
        {
            get { return GetComponent<EmeraldAIBehaviors>(); }
        }

        public EmeraldAIEventsManager EmeraldEventsManagerComponent
        {
            get { return GetComponent<EmeraldAIEventsManager>(); }
        }

        public EmeraldAIDetection EmeraldDetectionComponent
        {
            get { return GetComponent<EmeraldAIDetection>(); }
        }

        private bool Fleeing
        {
            get { return CombatStateActive && (Confidence == ConfidenceType.Coward || lowHealthFlee); }
        }

        private void Awake()
        {
            CurrentHealth = StartingHealth;
            wanderOrigin = transform.position;
        }

        public void Damage(int DamageAmount, TargetType? TypeOfTarget, Transform AttackerTransform, int RagdollForce, bool CriticalHit)
        {
            if (IsDead)
            {
                return;
            }
            CurrentHealth = Mathf.Max(0, CurrentHealth - DamageAmount);
            DamageEvent.Invoke();
            if (CurrentHealth <= 0)
            {
                Die();
                return;
            }
            if (Confidence == ConfidenceType.Brave && CurrentHealth * 100 <= HealthPercentageToFlee * StartingHealth)
            {
                lowHealthFlee = true;
            }
            if (AttackerTransform == null)
            {
                return;
            }
            if (UseAggro == YesOrNo.Yes && Behavior != CurrentBehavior.Aggressive && Confidence == ConfidenceType.Brave && ++aggroHits >= TotalAggroHits)
            {
                Behavior = CurrentBehavior.Aggressive;
            }
            if (CurrentTarget == null && (Behavior == CurrentBehavior.Aggressive || Fleeing))
            {
                SetCombatTarget(AttackerTransform);
            }
        }

        public void Wander()
        {
            wandering = true;
            hasDestination = false;
            destinationTransform = null;
            PickWanderDestination();
        }

        internal void SetCombatTarget(Transform target)
        {
            if (IsDead || target == null)
            {
                return;
            }
            CurrentTarget = target;
            CombatStateActive = true;
            wandering = false;
            hasDestination = false;
            destinationTransform = null;
            attackTimer = 0f;
        }

        internal void ReturnToDefault()
        {
            CurrentTarget = null;
            CombatStateActive = false;
            lowHealthFlee = false;
            if (!IsDead)
            {
                Wander();
            }
        }

        internal void SetDestination(Transform target)
        {
            destinationTransform = target;
            SetDestination(target.position);
        }

        internal void SetDestination(Vector3 position)
        {
            destination = position;
            hasDestination = true;
            wandering = false;
        }

        internal void SetWanderOrigin(Transform origin)
        {
            wanderOriginTransform = origin;
            wanderOrigin = origin.position;
        }

        internal void UpdateWanderOrigin()
        {
            if (wanderOriginTransform != null)
            {
                wanderOrigin = wanderOriginTransform.position;
            }
        }

        internal void Kill()
        {
            if (!IsDead)
            {
                CurrentHealth = 0;
                Die();
            }
        }

        internal void ResetState()
        {
            CurrentHealth = StartingHealth;
            IsDead = false;
            CurrentTarget = null;
            CombatStateActive = false;
            lowHealthFlee = false;
            aggroHits = 0;
            hasDestination = false;
            destinationTransform = null;
            wandering = false;
        }

        private void Die()
        {
            IsDead = true;
            CurrentTarget = null;
            CombatStateActive = false;
            hasDestination = false;
            wandering = false;
            DeathEvent.Invoke();
        }

        private void Update()
        {
            if (IsDead)
            {
                return;
            }
            if (CurrentTarget != null)
            {
                UpdateCombat();
                return;
            }
            if (CombatStateActive && !Fleeing)
            {
                CombatStateActive = false;
            }
            Regenerate();
            UpdateMovement();
        }

        private void UpdateCombat()
        {
            Vector3 offset = CurrentTarget.position - transform.position;
            offset.y = 0f;
            float distance = offset.magnitude;
            if (MaxChaseDistance > 0 && distance > MaxChaseDistance)
            {
                ReturnToDefault();
                return;
            }
            if (Fleeing)
            {
                Vector3 away = distance > 0f ? -offset / distance : -transform.forward;
                MoveTowards(transform.position + away * FleeStep, RunSpeed, 0f);
                return;
            }
            if (Behavior != CurrentBehavior.Aggressive)
            {
                return;
            }
            if (distance > AttackDistance)
            {
                MoveTowards(CurrentTarget.position, RunSpeed, StoppingDistance);
                cameRunning = true;
                attackTimer = 0f;
                return;
            }
            attackTimer += Time.deltaTime;
            if (attackTimer >= AttackInterval)
            {
                attackTimer = 0f;
                Attack();
            }
        }

        private void Attack()
        {
            int min;
            int max;
            if (cameRunning)
            {
                min = MinimumDamageAmountRun;
                max = MaximumDamageAmountRun;
                cameRunning = false;
            }
            else
            {
                attackIndex = (attackIndex + 1) % 3;
                min = attackIndex == 0 ? MinimumDamageAmount1 : attackIndex == 1 ? MinimumDamageAmount2 : MinimumDamageAmount3;
                max = attackIndex == 0 ? MaximumDamageAmount1 : attackIndex == 1 ? MaximumDamageAmount2 : MaximumDamageAmount3;
            }
            int damage = RandomizeDamageRef == RandomizeDamage.Yes ? Random.Range(min, max + 1) : max;

            EmeraldAIPlayerDamage player = CurrentTarget.GetComponentInChildren<EmeraldAIPlayerDamage>();
            if (player == null)
            {
                player = CurrentTarget.GetComponentInParent<EmeraldAIPlayerDamage>();
            }
            if (player != null)
            {
                player.SendPlayerDamage(damage, transform, this, false);
                return;
            }
            EmeraldAISystem other = CurrentTarget.GetComponent<EmeraldAISystem>();
            if (other != null)
            {
                other.Damage(damage, TargetType.AI, transform, 100, false);
            }
        }

        private void Regenerate()
        {
            if (RefillHealthType != RefillHealth.On || CurrentHealth >= StartingHealth)
            {
                regenerationTimer = 0f;
                return;
            }
            regenerationTimer += Time.deltaTime;
            if (regenerationTimer >= Mathf.Max(HealthRegRate, 0.01f))
            {
                regenerationTimer = 0f;
                CurrentHealth = Mathf.Min(StartingHealth, CurrentHealth + RegenerateAmount);
            }
        }

        private void UpdateMovement()
        {
            if (hasDestination)
            {
                if (destinationTransform != null)
                {
                    destination = destinationTransform.position;
                }
                if (MoveTowards(destination, CombatStateActive ? RunSpeed : WalkSpeed, StoppingDistance))
                {
                    hasDestination = false;
                    destinationTransform = null;
                    wanderPauseLeft = WanderPause;
                    ReachedDestinationEvent.Invoke();
                }
            }
            else if (wandering)
            {
                wanderPauseLeft -= Time.deltaTime;
                if (wanderPauseLeft <= 0f)
                {
                    PickWanderDestination();
                }
            }
        }

        private void PickWanderDestination()
        {
            Vector2 offset = Random.insideUnitCircle * WanderRadius;
            destination = wanderOrigin + new Vector3(offset.x, 0f, offset.y);
            hasDestination = true;
        }

        private bool MoveTowards(Vector3 point, float speed, float stopDistance)
        {
            Vector3 offset = point - transform.position;
            offset.y = 0f;
            float distance = offset.magnitude;
            if (distance <= stopDistance)
            {
                return true;
            }
            NavMeshAgent agent = GetComponent<NavMeshAgent>();
            if (agent != null && !agent.enabled)
            {
                return false;
            }
            Vector3 direction = offset / distance;
            float step = Mathf.Min(speed * Time.deltaTime, distance - stopDistance);
            transform.position += direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
            return distance - step <= stopDistance + 0.001f;
        }
    }
}
