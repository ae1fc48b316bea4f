/*
 * Tests the screen mapping, the perspective transform and the quadrilateral helpers that calibrate
 * a camera image to a screen. A camera handler supplies a ScreenMap, and assigning a
 * QuadrilateralInCamera to that map recomputes its UV size and the quad's bounding box. Changing
 * the camera size rescales the stored quad. The static ViewAspectRatioSetting is read when the
 * quad is assigned, so the test restores it before other tests run.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Vector = o0.Geometry2D.Float.Vector;

namespace evveNex.CALRAREX.Tests
{
    public class ScreenTests
    {
        static void AssertNear(Vector2 expected, Vector2 actual, float tolerance = 1e-3f)
            => Assert.True(Vector2.Distance(expected, actual) <= tolerance, $"expected ({expected.x}, {expected.y}), got ({actual.x}, {actual.y})");

        [Fact]
        public void CalibratesToAScreen()
        {
            // The map starts with the handler's 80 x 60 camera size and no quad.
            var map = new o0InfraredCameraHandler(80, 60).ScreenMap;
            var p = new Vector2(30, 20);
            // Uncalibrated, everything passes through and UVs are taken from the camera size.
            Assert.Equal(p, map.TransformToScreen(p));
            Assert.Equal(p, map.TransformToCamera(p));
            Assert.True(map.UVInScreen(new Vector2(-5, 500)));
            // Uncalibrated, (40, 30) is half of the 80 x 60 camera size, so it normalizes to (0.5,
            // 0.5).
            Assert.Equal(new Vector2(0.5f, 0.5f), map.UVNormalized(new Vector2(40, 30)));
            // Before a quad is set, a new camera size reports false.
            Assert.False(map.RefreshCameraSize(new Vector2(160, 120)));

            // Corners are A top-left, B top-right, C bottom-left and D bottom-right, followed by
            // the camera size.
            map.QuadInCamera = new QuadrilateralInCamera(new Vector2(10, 5), new Vector2(70, 8), new Vector2(12, 55), new Vector2(68, 50), new Vector2(80, 60));
            map.Active = true;
            // The default keeps the camera height and takes the width from the quad's box, 60 x 50.
            Assert.Equal(new Vector2(72, 60), map.UVSize);
            // The bounding box runs from (10, 5) to (70, 55), which is 60 x 50, so the UV width is
            // 60 * 60 / 50 = 72.
            Assert.Equal(new Rect(10, 5, 60, 50), map.QuadRect);
            // Corner A maps to the UV origin and corner D maps to the full UV size.
            AssertNear(Vector2.zero, map.TransformToScreen(new Vector2(10, 5)));
            AssertNear(new Vector2(72, 60), map.TransformToScreen(new Vector2(68, 50)));
            AssertNear(p, map.TransformToCamera(map.TransformToScreen(p)));
            // (36, 30) is half of the 72 x 60 UV size.
            Assert.Equal(new Vector2(0.5f, 0.5f), map.UVNormalized(new Vector2(36, 30)));
            Assert.True(map.UVInScreen(new Vector2(36, 30)));
            // An x of 0 already counts as outside, and so does a y of 61, which is past the height
            // of 60.
            Assert.False(map.UVInScreen(new Vector2(0, 30)));
            Assert.False(map.UVInScreen(new Vector2(36, 61)));

            // Passing the current size reports false. Doubling it reports true and scales every
            // corner, so C moves from (12, 55) to (24, 110).
            Assert.False(map.RefreshCameraSize(new Vector2(80, 60)));
            Assert.True(map.RefreshCameraSize(new Vector2(160, 120)));
            Assert.Equal(new Rect(20, 10, 120, 100), map.QuadRect);
            Assert.Equal(new Vector2(24, 110), map.QuadInCamera.Quad.C.UnityVector());

            try
            {
                ScreenMap.ViewAspectRatioSetting = AspectRatioSetting.FixedWidth;
                // Reassigning the same quad makes the map read the changed static setting. With
                // FixedWidth, the width of 160 is kept and the height follows the 120 x 100 box.
                map.QuadInCamera = map.QuadInCamera;
                Assert.Equal(new Vector2(160, 160 * 100 / 120f), map.UVSize);
                ScreenMap.ViewAspectRatioSetting = AspectRatioSetting.FixedAll;
                // With FixedAll, the UV size equals the camera size.
                map.QuadInCamera = map.QuadInCamera;
                Assert.Equal(new Vector2(160, 120), map.UVSize);
            }
            finally
            {
                // The setting is static and shared, so it is reset to the default whatever the
                // asserts do.
                ScreenMap.ViewAspectRatioSetting = AspectRatioSetting.FixedHeight;
            }
        }

        [Fact]
        public void PerspectiveTransformMapsCornerToCorner()
        {
            var src = new OrdinalQuadrilateral(new Vector(10, 10), new Vector(90, 20), new Vector(5, 70), new Vector(95, 80));
            var dst = new OrdinalQuadrilateral(new Vector(0, 0), new Vector(100, 0), new Vector(0, 50), new Vector(100, 50));
            var transform = new CALRAREXPerspectiveTransform(src, dst);

            // Each source corner i must land on destination corner i.
            for (int i = 0; i < 4; i++)
            {
                var (x, y) = transform.Transform(src[i].x, src[i].y);
                AssertNear(dst[i].UnityVector(), new Vector2(x, y));
            }
            // Mapping a point forward and then inverse returns it to within the tolerance.
            var (sx, sy) = transform.Transform(40f, 33f);
            var (bx, by) = transform.TransformInverse(sx, sy);
            AssertNear(new Vector2(40, 33), new Vector2(bx, by));
            var (dx, dy) = transform.Transform(40.0, 33.0);
            // TransformRound gives the double overload's result rounded to ints.
            Assert.Equal(((int)System.Math.Round(dx), (int)System.Math.Round(dy)), transform.TransformRound(40, 33));
        }

        [Fact]
        public void QuadrilateralGeometry()
        {
            // On the identity quad, the interpolation factors equal the point itself.
            AssertNear(new Vector2(0.25f, 0.75f), OrdinalQuadrilateral.Identity.InterpolationFactors(new Vector(0.25f, 0.75f)).UnityVector());
            // A positive quadratic coefficient takes the root inside 0..1.
            var wide = new OrdinalQuadrilateral(new Vector(0, 0), new Vector(1, 0), new Vector(0, 1), new Vector(2, 1));
            // (1, 1) lies midway along the bottom edge from C (0, 1) to D (2, 1).
            AssertNear(new Vector2(0.5f, 1), wide.InterpolationFactors(new Vector(1, 1)).UnityVector());

            var quad = new QuadrilateralInCamera(new Vector(10, 5), new Vector(70, 8), new Vector(12, 55), new Vector(68, 50), new Vector(80, 60));
            var (min, max) = quad.Quad.AABBRect();
            Assert.Equal((new Vector2(10, 5), new Vector2(70, 55)), (min.UnityVector(), max.UnityVector()));
            // Index 5 reads B and index -1 reads A.
            Assert.Equal(quad.Quad.B, quad.Quad[5]);
            Assert.Equal(quad.Quad.A, quad.Quad[-1]);
            Assert.True(quad.IsQuadComplete());
            // Moving B to x = 80, which is the camera width, makes the quad incomplete.
            Assert.False(new QuadrilateralInCamera(new Vector(10, 5), new Vector(80, 8), new Vector(12, 55), new Vector(68, 50), new Vector(80, 60)).IsQuadComplete());

            var lines = quad.GetLines();
            // Edges come in the order top, right, bottom, left.
            Assert.Equal(new[] { (quad.Quad.A, quad.Quad.B), (quad.Quad.B, quad.Quad.D), (quad.Quad.C, quad.Quad.D), (quad.Quad.A, quad.Quad.C) }, lines.Select(l => (l.A, l.B)));
            // Each corner is divided by the 80 x 60 camera size, so A at (10, 5) becomes (0.125,
            // 5/60).
            Assert.Equal(new[] { new Vector2(0.125f, 5 / 60f), new Vector2(70 / 80f, 8 / 60f), new Vector2(12 / 80f, 55 / 60f), new Vector2(68 / 80f, 50 / 60f) }, quad.GetUnityVertexNormalizedList());
        }

        [Fact]
        public void InterpolationFactorsSolvesANegativeQuadraticCoefficient()
        {
            var quad = new OrdinalQuadrilateral(new Vector(0, 0), new Vector(2, 0), new Vector(0, 1), new Vector(1, 1));
            // The quad narrows toward its bottom. (1, 0) is midway along the top edge from A (0,
            // 0) to B (2, 0).
            AssertNear(new Vector2(0.5f, 0), quad.InterpolationFactors(new Vector(1, 0)).UnityVector());
        }
    }
}
