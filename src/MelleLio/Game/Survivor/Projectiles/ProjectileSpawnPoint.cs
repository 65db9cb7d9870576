/*
 * Marks where projectiles leave the gun and draws a red editor preview of the trajectory from
 * Speed and Drop.
 */
using UnityEngine;

namespace MelleLio.Game.Survivor.Projectiles
{
    public class ProjectileSpawnPoint : MonoBehaviour
    {
        public float Speed { get; set; } = 10f;
        public Vector3 BulletVelocity { get; set; }
        public float Drop { get; set; }

        public void SetupVelocity(float speed, float drop)
        {
            Speed = speed;
            Drop = drop;
        }

        private void OnDrawGizmos()
        {
            BulletVelocity = transform.forward * Speed;

            Gizmos.color = Color.red;
            var step = 0.01f;

            Gizmos.DrawSphere(transform.position, 0.02f);

            var currPos = transform.position;
            var velocity = BulletVelocity;
            // The preview traces one second of flight in 100 steps of 0.01, adding gravity scaled
            // by Drop at each step; wind is not included.
            for (float i = 0; i < 1; i += step)
            {
                {
                    velocity += Physics.gravity * Drop * step;
                    var newVel = currPos + (velocity * step);
                    Gizmos.DrawLine(currPos, newVel);
                    currPos = newVel;
                }
            }
        }
    }
}
