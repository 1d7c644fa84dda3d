// Stand-in for Unity's Camera and Screen: a fixed 720x1280 portrait screen and one orthographic projection
// from the camera transform (position, rotation) and orthographicSize; nothing is drawn.
namespace UnityEngine
{
    public enum ScreenOrientation { Portrait }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
        public static float dpi => 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float farClipPlane = 1000f;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        float PixelsPerUnit => Screen.height / 2f / orthographicSize;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            Vector3 local = Quaternion.Inverse(transform.rotation) * d;
            return new Vector3(Screen.width / 2f + local.x * PixelsPerUnit, Screen.height / 2f + local.y * PixelsPerUnit, local.z);
        }

        Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Orthographic: starts on the camera plane at the screen point, along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
    }
}
