/*
 * A per-collider damage zone on an agent. Incoming hits are scaled by this zone's multipliers, or
 * replaced outright when a fatal zone is struck by a ranged equipable or a thrown spear, and are
 * then forwarded to the owning agent.
 */
using MelleLio.Game.Survivor.Equipment;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AIAgentHitbox : MonoBehaviour
{
    public bool IsFatal => isFatal;
    public float BleedingChanceMultiplier => bleedingChanceMultiplier;
    public float DamageMultiplier => damageMultiplier;

    public AIAgent Parent { get; set; }
    public Collider Collider { get; set; }

    [LabelText("Is Fatal For Ranged")]
    [SerializeField] private bool isFatal = false;
    [Space]
    [Range(0, 1)]
    [SerializeField] private float damageMultiplier;
    [Range(0, 1)]
    [SerializeField] private float bleedingChanceMultiplier;

    private void Awake()
    {
        if (Collider == null)
        {
            Collider = GetComponent<Collider>();
        }
    }

    /// <summary>
    /// Re-enables the collider every physics step, so it stays active even when something else
    /// turns it off.
    /// </summary>
    private void FixedUpdate()
    {
        if (Collider != null && !Collider.enabled)
        {
            Collider.enabled = true;
        }
    }

    public void DealDamage(float value, float bleedingChance, Transform attacker,
                           Vector3 point, EquipmentItem equipmentItem, bool throwable = false)
    {
        bool isValidDamage = equipmentItem.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Ranged);
        bool isValidThrowableDamage = throwable && equipmentItem.IsSpear;
        
        // In the fatal case damage becomes 1000 and the bleeding chance is left as given.
        // Otherwise both are scaled, so 40 damage with a multiplier of 0.5 becomes 20.
        if (IsFatal && (isValidDamage || isValidThrowableDamage))
        {
            value = 1000;
        }
        else
        {
            value *= DamageMultiplier;
            bleedingChance *= BleedingChanceMultiplier;
        }

        // When Parent is not assigned it is looked up on the first hit, and if no agent exists up
        // the hierarchy the hit is dropped.
        if (Parent == null)
        {
            Parent = GetComponentInParent<AIAgent>();
        }

        if (Parent == null)
        {
            return;
        }

        Parent.DealDamage(value, bleedingChance, attacker, point, equipmentItem);
    }
}
