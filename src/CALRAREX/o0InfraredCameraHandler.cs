using UnityEngine;

namespace evveNex.CALRAREX
{
    /// <summary>
    /// Holds the camera frame size and joins the screen map and the locator for that frame.
    /// </summary>
    public class o0InfraredCameraHandler
    {
        public int CameraWidth { get; private set; }
        public int CameraHeight { get; private set; }
        public o0.Geometry2D.Float.Vector CameraSize { get; private set; }
        public InfraredSpotSettings InfraredSpotSettings { get; private set; }
        public ScreenMap ScreenMap { get; private set; }
        public InfraredLocate InfraredLocate { get; private set; }

        public o0InfraredCameraHandler(int width, int height)
        {
            CameraWidth = width;
            CameraHeight = height;
            CameraSize = new o0.Geometry2D.Float.Vector(width, height);
            InfraredSpotSettings = ScriptableObject.CreateInstance<InfraredSpotSettings>();
            InfraredSpot.RefreshMinVerifyLength(CameraSize);
            ScreenMap = new ScreenMap(this);
            InfraredLocate = new InfraredLocate(this, ScreenMap);
        }

        /// <summary>
        /// Row by row, as Texture2D.GetPixels orders the pixels. Coordinates are not clamped.
        /// </summary>
        public int CoordToIndex(int x, int y) => y * CameraWidth + x;
    }
}
