/*
 * Tracks an adaptive brightness threshold from a frame of normalized pixel values. Update scans a
 * box for the brightest unsaturated pixel, masks a square around it and records the next brightest
 * value. Record doubles each value, clamps it into [0.1, 0.6] and keeps the newest 100. Threshold
 * returns 0.1 until the history is full, then the largest recorded value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evveNex.CALRAREX;
using UnityEngine;

namespace InfraredSpotThreshold
{
    /// <summary>
    /// Reports every position as inside the image.
    /// </summary>
    class AlwaysInsideChecker : IPixelCheaker
    {
        public bool OutArea2D(o0.Geometry2D.Float.Vector pixelPosition, o0.Geometry2D.Float.Vector imageSize) => false;
    }

    class AdaptiveBrightnessThreshold
    {
        public readonly int HistoryLength = 100;
        o0InfraredCameraHandler camera;
        Queue<float> history;

        public float Threshold()
        {
            if (history.Count < HistoryLength) return 0.1f;
            else
                return history.Max();
        }

        public AdaptiveBrightnessThreshold(o0InfraredCameraHandler infraredCamera)
        {
            camera = infraredCamera;
            history = new Queue<float>();
        }

        void Record(float val)
        {
            if (history.Count >= HistoryLength) history.Dequeue();
            // For example, 0.2 records 0.4, 0.35 records 0.6, and the -1 sentinel records 0.1.
            history.Enqueue(Math.Max(Math.Min(val * 2, 0.6f), 0.1f));
        }

        /// <summary>
        /// 영역에서 가장 밝은 점 주변을 제외한 두 번째로 밝은 점의 밝기를 기록한다.
        /// </summary>
        public void Update(float[] pixels, Rect box)
        {
            // Box edges are truncated to int, and the loops treat max as exclusive.
            var min = ((int)box.min.x, (int)box.min.y);
            var max = ((int)box.max.x, (int)box.max.y);

            // 영역에서 포화되지 않은 가장 밝은 점을 찾는다.
            var brightest = (-1.0f, new Vector2());
            for (int x = min.Item1; x < max.Item1; ++x)
            {
                for (int y = min.Item2; y < max.Item2; ++y)
                {
                    int index = camera.CoordToIndex(x, y);
                    float bright = pixels[index];
                    // Values of 0.9 and above count as saturated and are skipped.
                    if(bright < 0.9)
                    {
                        if (bright > brightest.Item1)
                            brightest = (bright, new Vector2(x, y));
                    }
                }
            }
            // When no value above 0.1 is found, including the -1 left when every pixel is
            // saturated, that value is recorded, clamping to 0.1, and the masking pass is skipped.
            if(brightest.Item1 <= 0.1f)
            {
                Record(brightest.Item1);
                return;
            }
            // The mask side is 2% of width plus height. A 640x480 camera gives 22, so the offset
            // is 11 and the mask spans ±11 around the brightest pixel, clipped to the frame.
            int radious = (int)((camera.CameraWidth + camera.CameraHeight) * 0.02f);
            int offset = radious / 2;
            var brightest_min = new Vector2(Math.Max(brightest.Item2.x - offset, 0), Math.Max(brightest.Item2.y - offset, 0));
            var brightest_max = new Vector2(Math.Min(brightest.Item2.x + offset, camera.CameraWidth), Math.Min(brightest.Item2.y + offset, camera.CameraHeight));
            var brightestBox = Rect.MinMaxRect(brightest_min.x, brightest_min.y, brightest_max.x, brightest_max.y);
            var secondBrightest = (-1.0f, new Vector2());
            for (int x = min.Item1; x < max.Item1; ++x)
            {
                for (int y = min.Item2; y < max.Item2; ++y)
                {
                    Vector2 pos = new Vector2(x, y);
                    int index = camera.CoordToIndex(x, y);
                    float bright = pixels[index];
                    if(bright < 0.9 && !brightestBox.Contains(pos))
                    {
                        if (bright > secondBrightest.Item1)
                            secondBrightest = (bright, pos);
                    }
                }
            }
            // If every pixel outside the mask is saturated, -1 is recorded, which clamps to 0.1.
            Record(secondBrightest.Item1);
            return;
        }
    }
}
