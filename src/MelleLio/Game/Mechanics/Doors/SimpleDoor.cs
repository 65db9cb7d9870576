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

        [ShowInInspector, ReadOnly]
        private Vector3 CurrentEulerAngle { get; set; }

        private void Update()
        {
            CurrentEulerAngle = Vector3.SmoothDamp(CurrentEulerAngle, OpenStatus ? openEulerAngles : closedEulerAngles, ref dampVelocity, DoorDampSmooth, DoorDampSpeed, Time.deltaTime);
            TargetMesh.transform.localRotation = Quaternion.Euler(CurrentEulerAngle);
        }
    }
}
