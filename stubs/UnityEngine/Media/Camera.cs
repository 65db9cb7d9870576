// Stand-in for Unity's Camera: stores its settings and projects points for real from its transform, field of view and the screen size; renders nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        SolidColor = 2,
        Nothing = 4
    }

    public enum RenderingPath
    {
        Forward = 1
    }

    public class Camera : Behaviour
    {
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        private float aspectValue;
        private Shader replacementShader;
        private string replacementTag;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public RenderingPath renderingPath { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowMSAA { get; set; } = true;

        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        /// <summary>
        /// Left empty: nothing is drawn and targetTexture keeps whatever it held, while Unity
        /// renders the camera into its target on this call.
        /// </summary>
        public void Render()
        {
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
            {
                list = new List<CommandBuffer>();
                commandBuffers[evt] = list;
            }
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
            {
                list.Remove(buffer);
            }
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            return commandBuffers.TryGetValue(evt, out List<CommandBuffer> list) ? list.ToArray() : new CommandBuffer[0];
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction.normalized);
        }

        private Vector2 HalfExtents(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
