/*
 * Rotates the door mesh each frame toward one of two stored local rotations, chosen by the
 * inherited OpenStatus and damped with Door's settings. Two inspector buttons record the mesh's
 * current rotation as the closed or the open pose.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace MelleLio.Game.Mechanics.Doors
{
    [HideMonoScript]
    public class SimpleDoor : Door
    {
        [HeaderAttribute("Simple Door Settings")]
        [SerializeField]
        private float closedAngle;

        [SerializeField]
        private float openAngle;

        [SerializeField]
        private Vector3 openEulerAngles = new Vector3();

        [SerializeField]
        private Vector3 closedEulerAngles = new Vector3();

        [SerializeField]
        private bool invertAngle = false;

        [ButtonAttribute, PropertySpace]
        private void GetClosedAngle()
        {
            closedEulerAngles = TargetMesh.transform.localRotation.eulerAngles;
            TargetMesh.transform.localRotation = Quaternion.Euler(closedEulerAngles);
        }

        [ButtonAttribute]
        private void GetOpenAngle()
        {
            openEulerAngles = TargetMesh.transform.localRotation.eulerAngles;
        }

        /// <summary>
        /// Starts at Vector3.zero and is never read from the mesh, so the first frames ease from
        /// zero toward the target pose.
        /// </summary>
        [ShowInInspector, ReadOnly]
        private Vector3 CurrentEulerAngle { get; set; }

        private void Update()
        {
            Vector3 targetEulerAngle = OpenStatus ? openEulerAngles : closedEulerAngles;
            // Rewrites each axis as the current angle plus the shortest signed difference, so the
            // damping goes the short way round. For example, a current y of 350 and a target of 10
            // give a DeltaAngle of 20 and a target of 370, not a 340-degree swing back.
            targetEulerAngle = CurrentEulerAngle + new Vector3(Mathf.DeltaAngle(CurrentEulerAngle.x, targetEulerAngle.x), Mathf.DeltaAngle(CurrentEulerAngle.y, targetEulerAngle.y), Mathf.DeltaAngle(CurrentEulerAngle.z, targetEulerAngle.z));
            CurrentEulerAngle = Vector3.SmoothDamp(CurrentEulerAngle, targetEulerAngle, ref dampVelocity, DoorDampSmooth, DoorDampSpeed, Time.deltaTime);
            TargetMesh.transform.localRotation = Quaternion.Euler(CurrentEulerAngle);
        }
    }
}
