using UnityEngine;

namespace MelleLio.Game.Survivor.Utils
{
    [System.Serializable]
    public class CameraMouseLook
    {
        public bool smooth;
        public float smoothTime = 5f;
        [SerializeField] private float degreesPerUnit = 2f;

        // The turn still owed to the mouse's movement: all of it at once, or, smoothed, a share of it each frame.
        private Vector2 Remaining { get; set; }

        // Degrees to turn this frame (x: around up, y: up and down) for the mouse's movement this frame.
        public Vector2 LookRotation(Vector2 mouseMovement)
        {
            Remaining += mouseMovement * degreesPerUnit;
            Vector2 turn = smooth ? Remaining * Mathf.Clamp01(smoothTime * Time.deltaTime) : Remaining;
            Remaining -= turn;
            return turn;
        }
    }
}
