using System;
using System.Collections.Generic;
using UnityEngine;

namespace evveNex.CALRAREX
{
    /// <summary>
    /// Samples random windows of a brightness frame and turns their maxima into an outlier level,
    /// so only what stands out from the background passes.
    /// </summary>
    public class OutlierRemoval
    {
        private const int SampleCount = 64;
        private const int WindowSize = 5;

        private o0InfraredCameraHandler CameraHandler;
        // Seeded, so the same frames give the same level on every run.
        private System.Random Random = new System.Random(0);
        private List<float> HighestPoints = new List<float>(SampleCount);

        public OutlierRemoval(o0InfraredCameraHandler cameraHandler)
        {
            CameraHandler = cameraHandler;
        }

        /// <summary>
        /// Records the highest brightness in each of SampleCount random windows inside area.
        /// </summary>
        public void DetectRandomHighestPoints(float[] brightness, Rect area)
        {
            HighestPoints.Clear();
            (int x, int y) min = ((int)area.min.x, (int)area.min.y), max = ((int)area.max.x, (int)area.max.y);
            for (int i = 0; i < SampleCount; i++)
            {
                int x0 = Random.Next(min.x, Math.Max(min.x, max.x - WindowSize) + 1);
                int y0 = Random.Next(min.y, Math.Max(min.y, max.y - WindowSize) + 1);
                float highest = float.MinValue;
                for (int x = x0; x < Math.Min(x0 + WindowSize, max.x); x++)
                {
                    for (int y = y0; y < Math.Min(y0 + WindowSize, max.y); y++)
                        highest = Math.Max(highest, brightness[CameraHandler.CoordToIndex(x, y)]);
                }
                HighestPoints.Add(highest);
            }
        }

        /// <summary>
        /// The upper outlier fence of the recorded maxima, Q3 + 3 * (Q3 - Q1).
        /// </summary>
        public float GetConfidentOutlier()
        {
            HighestPoints.Sort();
            float q1 = HighestPoints[HighestPoints.Count / 4];
            float q3 = HighestPoints[HighestPoints.Count * 3 / 4];
            return q3 + 3 * (q3 - q1);
        }
    }
}
