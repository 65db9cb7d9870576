/*
 * Marks a collider as the trigger volume of an InteractionEntity, exposed through
 * InteractableTarget. When selected, it draws a box or sphere collider as a solid gizmo.
 */
using UnityEngine;
using Sirenix.OdinInspector;

using MelleLio.Game.Survivor.Equipment;

namespace MelleLio.Game.Mechanics
{
    [RequireComponent(typeof(Collider))]
    public class InteractionTrigger : MonoBehaviour
    {
        [SerializeField] [Required] private InteractionEntity interactableTarget = null;

        public InteractionEntity InteractableTarget
        {
            get
            {
                return interactableTarget;
            }
        }


        void OnDrawGizmosSelected()
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            // The transform's position, rotation and scale are applied so the collider's local
            // center and size draw where the collider really is. The matrix is restored after each
            // shape so a second shape is not transformed twice.
            Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Matrix4x4 previousGizmosMatrix = Gizmos.matrix;

            if (boxCollider != null)
            {
                Gizmos.matrix *= rotationMatrix;
                Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                Gizmos.matrix = previousGizmosMatrix;
            }

            SphereCollider sphereCollider = GetComponent<SphereCollider>();

            if (sphereCollider != null)
            {
                Gizmos.matrix *= rotationMatrix;
                Gizmos.DrawSphere(sphereCollider.center, sphereCollider.radius);
                Gizmos.matrix = previousGizmosMatrix;
            }
        }
    }
}
