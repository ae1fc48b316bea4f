/*
 * Holds a spot cluster built from a given point list and measures its centroid, radius and summed
 * brightness the same way as PixelSpotArea, but with no grid bookkeeping. Precise points are
 * IPixel<Vector2> items in Pixels0, read through their Point, and extra points are plain positions
 * in Pixels1. Centroid comes from Pixels0 alone and Radius from both lists; each is cached on
 * first read.
 */
using System.Collections.Generic;
using o0.Num;
using UnityEngine;

namespace evveNex.CALRAREX
{
    public class PixelSpotArea_DbScan
    {
        public Vector2 Centroid
        {
            get
            {
                // Recomputes only while the cache is still (0,0), so points added by Add0 after
                // the first read do not move the centroid.
                if (centroid == default)
                {
                    foreach (var point in Pixels0)
                    {
                        centroid += point.Point;
                    }
                    return centroid /= Pixels0.Count;
                }
                else return centroid;
            }
        }
        public float Radius
        {
            get
            {
                // CalculateRadius here only returns the value; this getter is what stores it in
                // the cache.
                if (radius == 0)
                    return radius = CalculateRadius();
                else
                    return radius;
            }
            set
            {
                radius = value;
            }
        }
        /// <summary>
        /// Takes the farthest distance from Centroid in each of eight 45-degree slices, over both
        /// lists, and averages the eight values, with empty slices counting as 0. For example,
        /// maxima of 6 in four slices give 24 / 8 = 3.
        /// </summary>
        public float CalculateRadius()
        {
            const float sliceWidth = 360 / 8f;
            float[] sliceMax = new float[(int)Mathf.Ceil(360 / sliceWidth)];

            foreach (var pos in Pixels0)
            {
                var delta = pos.Point - Centroid;
                float size = delta.magnitude;
                int slice = size < 0.00001f ? 0 // center pos error
                    : (int)(delta.DegreeToXAxis() / sliceWidth); // floor
                if (slice > 7) slice = 0; // error 보정 value값이 270에서 360으로 , -0에서 -90으로 튄다.
                if (size > sliceMax[slice]) sliceMax[slice] = size;
            }

            foreach (var pos in Pixels1)
            {
                var delta = pos - Centroid;
                float size = delta.magnitude;
                int slice = size < 0.00001f ? 0 //center pos error
                    : (int)(delta.DegreeToXAxis() / sliceWidth); // floor
                if (slice > 7) slice = 0;
                if (size > sliceMax[slice]) sliceMax[slice] = size;
            }

            return sliceMax.Mean();
        }

        Vector2 centroid = default;
        float radius = 0;
        public List<IPixel<Vector2>> Pixels0 = new List<IPixel<Vector2>>(); // 정확한 측정 포인트
        public List<Vector2> Pixels1 = new List<Vector2>(); // 부정확한 측정 포인트
        /// <summary>
        /// Takes the initial precise points. Pixels1 starts empty and is filled through Add1.
        /// </summary>
        public PixelSpotArea_DbScan(IEnumerable<IPixel<Vector2>> p)
        {
            Pixels0.AddRange(p);
        }
        public void Add0(IPixel<Vector2> p)
        {
            Pixels0.Add(p);
        }
        public void Add1(Vector2 point)
        {
            Pixels1.Add(point);
        }
        public void Clear()
        {
            Pixels0.Clear();
            Pixels1.Clear();
        }


        /// <summary>
        /// 중심점에서 Radius + outer_size 범위의 사각형 안에 있는 픽셀의 밝기 합을 반환
        /// 3픽셀 여유를 두고 탐색하며, 이는 몇몇 튀는 값이 계산에서 빠지게 되는것을 방지합니다.
        /// </summary>
        public float TotalBrightness(Color[] pixels, System.Func<int, int, int> Vector2ToIndex, int outer_size = 3)
        {
            // Scans the square centroid ± (Radius + outer_size) with the max exclusive, summing
            // columns in parallel and merging each column total under InfraredLocate.Locker.
            float total = 0;

            (int minX, int minY) = (
                (int)(Centroid.x - Radius - outer_size),
                (int)(Centroid.y - Radius - outer_size));
            (int maxX, int maxY) = (
                (int)(Centroid.x + Radius + outer_size),
                (int)(Centroid.y + Radius + outer_size));

            System.Threading.Tasks.Parallel.For(minX, maxX, x =>
            {
                int innerTotal = 0;
                for (int y = minY; y < maxY; ++y)
                {
                    int index = Vector2ToIndex(x, y);
                    int cBright = pixels[index].Brightness(64);
                    innerTotal += cBright;
                }
                lock (InfraredLocate.Locker)
                {
                    total += innerTotal;
                }
            });

            return total;
        }
    }
}
