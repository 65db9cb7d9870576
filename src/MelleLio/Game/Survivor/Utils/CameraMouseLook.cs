namespace MelleLio.Game.Survivor.Utils
{
    [System.Serializable]
    public class CameraMouseLook
    {
        public bool smooth;
        public float smoothTime = 5f;
    }
}
