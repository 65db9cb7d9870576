// Stand-in for Unity's UnityEngine.Rendering types (command buffers and their enums): stores what is set; draws nothing.
namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        AfterImageEffects = 18
    }

    public enum BuiltinRenderTextureType
    {
        CurrentActive = 1,
        CameraTarget = 2
    }

    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public struct RenderTargetIdentifier
    {
        private readonly BuiltinRenderTextureType type;
        private readonly int nameId;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            this.type = type;
            nameId = -1;
        }

        public RenderTargetIdentifier(int nameId)
        {
            type = 0;
            this.nameId = nameId;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            return new RenderTargetIdentifier(type);
        }

        public static implicit operator RenderTargetIdentifier(int nameId)
        {
            return new RenderTargetIdentifier(nameId);
        }
    }

    public class CommandBuffer
    {
        public string name { get; set; } = "";

        /// <summary>
        /// These bodies are empty, so the buffer records no commands. In Unity, each call adds a
        /// command that runs when the buffer is executed.
        /// </summary>
        public void GetTemporaryRT(int nameID, int width, int height)
        {
        }

        public void ReleaseTemporaryRT(int nameID)
        {
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest)
        {
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat)
        {
        }
    }
}
