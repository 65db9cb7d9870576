// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite and Graphics: hold what is set; nothing is drawn.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGBHalf = 2
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public int antiAliasing { get; set; } = 1;
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            // This ignores the size and depth arguments and makes a new texture on every call.
            // Unity returns a texture of that size and reuses pooled ones.
            return new RenderTexture();
        }

        public void Release()
        {
        }
    }

    public sealed class Sprite : Object
    {
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
