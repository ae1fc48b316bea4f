using UnityEngine;
using Vector = o0.Geometry2D.Float.Vector;

namespace evveNex.CALRAREX
{
    public partial class ScreenMap
    {
        /// <summary>
        /// Scales the quad's corners to a new camera size. Returns false when there is no quad or
        /// its size is already sizeNew.
        /// </summary>
        public bool RefreshCameraSize(Vector sizeNew)
        {
            if (QuadInCamera == null || (QuadInCamera.CameraSize.x == sizeNew.x && QuadInCamera.CameraSize.y == sizeNew.y))
                return false;

            var quad = QuadInCamera.Quad;
            float scaleX = sizeNew.x / QuadInCamera.CameraSize.x, scaleY = sizeNew.y / QuadInCamera.CameraSize.y;
            var corners = new Vector[quad.Count];
            for (int i = 0; i < quad.Count; i++) corners[i] = new Vector(quad[i].x * scaleX, quad[i].y * scaleY);
            // Set again, so the mapping is recomputed for the new size.
            QuadInCamera = new QuadrilateralInCamera(corners, sizeNew);
            return true;
        }

        /// <summary>
        /// Recomputes UVSize, QuadRect and the camera-to-screen transform from the quad. The screen
        /// keeps the quad's aspect on the side that ViewAspectRatioSetting leaves free.
        /// </summary>
        private void RecomputeRelativeQuad()
        {
            if (QuadInCamera == null) return;

            var size = QuadInCamera.CameraSize;
            var (min, max) = QuadInCamera.Quad.AABBRect();
            float boxWidth = max.x - min.x, boxHeight = max.y - min.y;
            UVSize = ViewAspectRatioSetting switch
            {
                AspectRatioSetting.FixedHeight => new Vector2(size.y * boxWidth / boxHeight, size.y),
                AspectRatioSetting.FixedWidth => new Vector2(size.x, size.x * boxHeight / boxWidth),
                _ => new Vector2(size.x, size.y),
            };
            QuadRect = Rect.MinMaxRect(
                CALRAREXMath.Clamp(min.x, 0, size.x), CALRAREXMath.Clamp(min.y, 0, size.y),
                CALRAREXMath.Clamp(max.x, 0, size.x), CALRAREXMath.Clamp(max.y, 0, size.y));
            PerPHomo = new CALRAREXPerspectiveTransform(QuadInCamera.Quad, new OrdinalQuadrilateral(
                new Vector(0, 0), new Vector(UVSize.x, 0), new Vector(0, UVSize.y), new Vector(UVSize.x, UVSize.y)));
        }
    }
}
