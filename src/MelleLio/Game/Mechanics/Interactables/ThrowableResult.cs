/*
 * Flies a thrown item along an arc, one physics step at a time, until a raycast finds a surface,
 * then leaves it there as a pickup. Input sets the item and ThrowBegin starts the flight. Hitting
 * an AIAgentHitbox parents the object to the hit collider and deals the item's damage, and
 * ThrowEnd then makes the entity interactable. Interacting gives the item back to the backpack and
 * destroys the object, and harvesting salvages the item first. A landed item is saved under a key
 * built from the transform id.
 */
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using System.Collections;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    public class ThrowableResult : InteractionLogic, IFirstPersonInteractionListener, ISaveable
    {
        public float speed = 1;
        public float gravity = 1;

        [Space]
        public float rotationSpeed = 0;
        public Vector3 rotationAxis = Vector3.zero;
        public Vector3 rotationEnd = Vector3.zero;

        [Space]
        public string onTakeAnimation;

        /// <summary>
        /// Set by Input before the throw and cleared once the item is given back or salvaged.
        /// </summary>
        public EquipmentItemRuntime ItemInstance { get; private set; }

        private Vector3 ActualTravelDir { get; set; }

        private LayerMask CollisionLayerMask { get; set; }

        private Transform ThrowerSurvivor { get; set; }

        /// <summary>
        /// Any interaction immediately hands the item over and removes the object.
        /// </summary>
        public override void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivorCoreInstance, parentLogic);

            Output();
        }

        public void Input(EquipmentItemRuntime itemInstance)
        {
            ItemInstance = itemInstance;
        }

        /// <summary>
        /// Stores the values ThrowRoutine reads. Input must be called first, because a hitbox hit
        /// reads ItemInstance.Reference for damage.
        /// </summary>
        public void ThrowBegin(Vector3 travelDirection, LayerMask collisionMask, Transform survivor)
        {
            ActualTravelDir = travelDirection;
            CollisionLayerMask = collisionMask;
            ThrowerSurvivor = survivor;

            StartCoroutine(ThrowRoutine());
        }

        /// <summary>
        /// The object becomes interactable only after landing or after being restored from a save.
        /// </summary>
        private void ThrowEnd()
        {
            InteractionEntity.IsInteractable = true;
        }

        /// <summary>
        /// Adds the item, if any, to the backpack, plays the take animation, ends and disables the
        /// interaction, and destroys the object. After a salvage the item is null, so only the
        /// animation and cleanup run.
        /// </summary>
        private void Output()
        {
            if (ItemInstance != null)
            {
                SurvivorEquipmentInstance.AddItem(ItemInstance, true, false);
                ItemInstance = null;
            }
            SurvivorAnimatorInstance.PlayAnimation(onTakeAnimation);

            InteractionEntity.InteractOver();
            InteractionEntity.IsInteractable = false;
            Destroy(gameObject);
        }

        private IEnumerator ThrowRoutine()
        {
            float airTime = 0;
            Transform graphicsTransform = transform.GetChild(0);
            // nextLookPos is the point one physics step ahead, and facing it keeps the raycast and
            // the model on the arc.
            Vector3 nextLookPos = transform.position + (ActualTravelDir * Time.fixedDeltaTime * speed);
            transform.LookAt(nextLookPos);

            // Travel until hitting a wall
            RaycastHit raycastHit;
            // The ray reaches two steps ahead along the heading, so a surface is found before one
            // step could carry the object through it.
            while (!Physics.Raycast(transform.position, nextLookPos - transform.position, out raycastHit, Time.fixedDeltaTime * speed * 2, CollisionLayerMask, QueryTriggerInteraction.Ignore))
            {
                yield return new WaitForFixedUpdate();

                airTime += Time.fixedDeltaTime;

                transform.position = nextLookPos;
                nextLookPos += ActualTravelDir * Time.fixedDeltaTime * speed;
                // The fall grows with air time, since each step lowers the target by 0.98 × dt ×
                // gravity × 1.2 × airTime. With dt 0.02 and gravity 1, that is about 0.0005 on the
                // first step and 0.024 per step after one second.
                nextLookPos -= Vector3.up * 0.98f * Time.fixedDeltaTime * gravity * (airTime * 1.2f);
                transform.LookAt(nextLookPos);

                if (rotationSpeed > 0)
                {
                    graphicsTransform.Rotate(rotationAxis * (rotationSpeed * Time.fixedDeltaTime));
                }
            }

            // Snaps to the hit point so the object rests on the surface the ray found.
            transform.position = raycastHit.point;

            Debug.Log(raycastHit.collider.transform.name);

            AIAgentHitbox hitbox = raycastHit.collider.GetComponent<AIAgentHitbox>();

            // If hit is a hitbox, deal damage
            if (hitbox != null)
            {
                // Parenting to the hit collider makes the item move with the struck agent.
                transform.SetParent(raycastHit.collider.transform);

                // Damage is a random value between the x and y of the item's Damage.
                float sharpness = Random.Range(ItemInstance.Reference.Damage.x, ItemInstance.Reference.Damage.y);
                float bleedingChance = ItemInstance.Reference.DamageBleedingChance;

                hitbox.DealDamage(sharpness, bleedingChance, ThrowerSurvivor, raycastHit.point, ItemInstance.Reference, true);
            }

            if (rotationSpeed > 0)
            {
                // The spinning model is set to a fixed final rotation so a landed item rests in a
                // known pose.
                graphicsTransform.localRotation = Quaternion.Euler(rotationEnd);
            }

            ThrowEnd();
        }

        /// <summary>
        /// Restores a saved item and makes the object interactable. If the saved id is not in the
        /// database, the object is destroyed.
        /// </summary>
        public override void OnGameLoaded()
        {
            base.OnGameLoaded();

            SaveContainer availableSave = SaveManager.Instance.ReadContainer("throwable_" + TransformSaveUtils.GetIdOfTransform(transform));

            if (availableSave == null)
            {
                return;
            }

            EquipmentItemRuntime.Saveable baseSave = availableSave.GetEntry<EquipmentItemRuntime.Saveable>("i");

            if (baseSave != null)
            {
                EquipmentItem reference = SurvivorEquipment.Instance.ItemDatabase.Items.Find(x => x.Id == baseSave.referenceId);

                if (reference != null)
                {
                    ItemInstance = new EquipmentItemRuntime(reference);
                    ItemInstance.SetupFromSave(baseSave, SurvivorEquipment.Instance.ItemDatabase);
                    ThrowEnd();
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }

        public override void OnGameSaving()
        {
            base.OnGameSaving();

            // Only interactable throwables are saved, so one still in flight is not written.
            if (!InteractionEntity.IsInteractable)
            {
                return;
            }

            SaveContainer availableSave = new SaveContainer("throwable_" + TransformSaveUtils.GetIdOfTransform(transform));

            if (ItemInstance != null)
            {
                availableSave.SetEntry("i", new EquipmentItemRuntime.Saveable(ItemInstance));
                SaveManager.Instance.UpdateSave(availableSave);
            }
        }

        void IFirstPersonInteractionListener.OnTake(SurvivorCore survivorInstance)
        {
            InteractionEntity.Interact(survivorInstance);
        }

        void IFirstPersonInteractionListener.OnEat(SurvivorCore survivorInstance)
        {

        }

        /// <summary>
        /// Salvages the item through SurvivorCraft when allowed, then clears it so the interaction
        /// that follows puts nothing in the backpack.
        /// </summary>
        void IFirstPersonInteractionListener.OnHarvest(SurvivorCore survivorInstance)
        {
            SurvivorCraft cr = survivorInstance.GetComponent<SurvivorCraft>();

            if (ItemInstance == null || !cr.CanSalvage(ItemInstance))
            {
                return;
            }

            cr.Salvage(ItemInstance);
            ItemInstance = null;

            InteractionEntity.Interact(survivorInstance);
        }

        void IFirstPersonInteractionListener.OnDestruction(SurvivorCore survivorInstance)
        {
            Destroy(gameObject);
        }
    }
}
