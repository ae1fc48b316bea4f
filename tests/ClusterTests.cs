using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace evveNex.CALRAREX.Tests
{
    public class ClusterTests
    {
        class Pixel : IPixel<Vector2>
        {
            public Vector2 Point { get; set; }
        }

        /// <summary> A black frame with white pixels at the given points. </summary>
        static Color[] WhiteAt(o0InfraredCameraHandler handler, params (int x, int y)[] points)
        {
            var pixels = Frames.Draw(handler.CameraWidth, handler.CameraHeight);
            foreach (var (x, y) in points) pixels[handler.CoordToIndex(x, y)] = Color.white;
            return pixels;
        }

        [Fact]
        public void ClustersPixelsIntoAreas()
        {
            // (12, 10) touches the clusters of (10, 10) and (14, 10) and joins them into one.
            var seeds = new List<Vector2> { new(10, 10), new(14, 10), new(12, 10), new(40, 40) };
            // (12, 14) lies near that cluster; (30, 8) is nearest to it too, but too far to join.
            var bright = new List<Vector2> { new(12, 14), new(30, 8) };
            var areas = PixelSpotArea.Cluster(seeds, bright);

            Assert.Equal(2, areas.Count);
            var joined = areas.Single(a => a.Pixels0.Count == 3);
            Assert.Equal(new Vector2(12, 10), joined.Centroid);
            Assert.Equal(new[] { new Vector2(12, 14) }, joined.Pixels1);
            // Farthest pixel in each eighth of the circle: 2 right, 4 up, 2 left, over 8 slices.
            Assert.Equal(1f, joined.Radius);
            Assert.Equal(new Vector2(40, 40), areas.Single(a => a != joined).Centroid);

            // Only what lies within Radius + 3 of the centroid is summed.
            var handler = new o0InfraredCameraHandler(40, 30);
            Assert.Equal(Color.white.Brightness(64), joined.TotalBrightness(WhiteAt(handler, (12, 10), (20, 10)), handler.CoordToIndex));

            // A larger spot that is farther away can still be the nearest by its edge.
            Assert.Equal(1, PixelSpotArea.FindNearestSpotAreaIndex(new Vector2(4, 0), new List<(Vector2, float)> { (new(0, 0), 1), (new(10, 0), 8) }));
            Assert.Equal(-1, PixelSpotArea.FindNearestSpotAreaIndex(Vector2.zero, new List<(Vector2, float)>()));
        }

        [Fact]
        public void DbScanAreaOfTheCallersPixels()
        {
            var area = new PixelSpotArea_DbScan(new[] { new Vector2(10, 10), new Vector2(12, 10), new Vector2(10, 12) }.Select(p => new Pixel { Point = p }));
            area.Add0(new Pixel { Point = new Vector2(12, 12) });

            Assert.Equal(new Vector2(11, 11), area.Centroid);
            Assert.Equal((float)Math.Sqrt(2) / 2, area.Radius, 5);
            var handler = new o0InfraredCameraHandler(20, 20);
            Assert.Equal(2 * Color.white.Brightness(64), area.TotalBrightness(WhiteAt(handler, (11, 11), (13, 13), (18, 11)), handler.CoordToIndex));
        }
    }
}
