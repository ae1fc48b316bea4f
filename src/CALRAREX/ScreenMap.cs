/*
 * Maps points between camera image coordinates and screen coordinates. When Active is false,
 * points pass through unchanged and normalization divides by the camera size. When Active is true,
 * points go through PerPHomo and UVSize sets the bounds. Assigning QuadInCamera stores the value
 * and then calls RecomputeRelativeQuad.
 */
using evveNex;
using UnityEngine;

namespace evveNex.CALRAREX
{
    public partial class ScreenMap
    {
        public Rect QuadRect { get; private set; }

        public Vector2 UVSize { get; private set; }

        public bool Active = false;
        private QuadrilateralInCamera QuadCache;
        public QuadrilateralInCamera QuadInCamera
        {
            get => QuadCache;
            set
            {
                QuadCache = value;
                RecomputeRelativeQuad();
            }
        }
        private CALRAREXPerspectiveTransform PerPHomo;
        private o0InfraredCameraHandler CamHandle;

        public bool RefreshCameraSize(Vector2 sizeNew) => RefreshCameraSize(sizeNew.o0Vector());

        public ScreenMap(o0InfraredCameraHandler cameraHandler)
        {
            CamHandle = cameraHandler;
        }

        public bool UVInScreen(Vector2 v)
        {
            if (Active)
            {
                // Bounds are exclusive, so a point exactly on an edge counts as outside.
                return v.x > 0 && v.x < UVSize.x && v.y > 0 && v.y < UVSize.y;
            }
            else
                return true;
        }

        public Vector2 UVNormalized(Vector2 location)
        {
            if (Active)
            {
                return new Vector2(location.x / UVSize.x, location.y / UVSize.y);
            }
            else
            {
                // When inactive, positions are normalized by the camera's width and height
                // instead.
                return new Vector2(location.x / CamHandle.CameraWidth, location.y / CamHandle.CameraHeight);
            }
        }

        public Vector2 TransformToScreen(Vector2 vIn)
        {
            if (Active)
            {
                // PerPHomo must be assigned whenever Active is true; the float overload is used,
                // so precision is single.
                var (x, y) = PerPHomo.Transform(vIn.x, vIn.y);
                return new(x, y);
            }
            else
            {
                return vIn;
            }
        }

        public Vector2 TransformToCamera(Vector2 vIn)
        {
            if (Active)
            {
                var (x, y) = PerPHomo.TransformInverse(vIn.x, vIn.y);
                return new(x, y);
            }
            else
            {
                return vIn;
            }
        }

        /// <summary>
        /// Static, so one setting is shared by every ScreenMap.
        /// </summary>
        public static AspectRatioSetting ViewAspectRatioSetting = AspectRatioSetting.FixedHeight;
    }
}
