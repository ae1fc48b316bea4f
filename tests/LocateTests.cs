/*
 * Feeds InfraredLocate synthetic frames from Frames and checks the positions, tracking, settings,
 * difference texture and outlier level that result. Each test builds a new
 * o0InfraredCameraHandler, whose constructor creates the ScreenMap and a new locator for that
 * frame size. Position checks go through AssertLocated, because the result depends on
 * UnityTimeChecker: on a day it reports inactive, a null CameraLocation is expected instead.
 */
using System;
using System.Linq;
using evveNex.UnityTool;
using InfraredSpotThreshold;
using UnityEngine;
using Xunit;

namespace evveNex.CALRAREX.Tests
{
    public class LocateTests
    {
        /// <summary>
        /// Frames.Draw must use the same size as the handler, because CoordToIndex rows are Width
        /// long.
        /// </summary>
        const int Width = 80, Height = 60;

        /// <summary>
        /// Behind the expiry check: on a day it says no, every spot is reset.
        /// </summary>
        static void AssertLocated(InfraredSpot spot, Vector2 expected, float tolerance)
        {
            // A fresh checker decides at assert time which outcome to expect, so the test holds on
            // either side of the expiry check.
            if (new UnityTimeChecker().IsActive())
            {
                Assert.NotNull(spot.CameraLocation);
                Assert.True(Vector2.Distance(spot.CameraLocation.Value, expected) <= tolerance, $"{spot.CameraLocation.Value.x}, {spot.CameraLocation.Value.y}");
            }
            else
                Assert.Null(spot.CameraLocation);
        }

        [Fact]
        public void LocatesOneMovingSpot()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            for (int i = 0; i < 5; i++)
                locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Cone(20 + 3 * i, 30, 6)));

            // The last frame drew the cone at x = 20 + 3 * 4 = 32, so the spot must sit on that
            // frame's centre rather than lag behind.
            AssertLocated(locate.InfraredSpotSingle, new Vector2(32, 30), 2);
        }

        [Fact]
        public void KeepsASpotThatIsMissedOftenButNever20FramesInARow()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            locate.SetUsingCameraImageDifference(false);
            var spot = Frames.Draw(Width, Height, Frames.Cone(40, 30, 6));
            var blank = Frames.Draw(Width, Height);
            // Sixteen frames give the spot its prediction; then every other frame misses it.
            for (int i = 0; i < 16; i++) locate.InfraredUpdate(spot);
            // In these twenty pairs the spot is never missed twice in a row. The final update is
            // blank, so the asserted location must come from the kept spot.
            for (int i = 0; i < 20; i++)
            {
                locate.InfraredUpdate(spot);
                locate.InfraredUpdate(blank);
            }

            AssertLocated(locate.InfraredSpotSingle, new Vector2(40, 30), 1);
        }

        [Fact]
        public void TracksTheLargerSpotAsMatch0AndTheSmallerAsMatch1()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            locate.SetUsingCameraImageDifference(false);
            locate.SetSinglePoint(false);
            InfraredSpot[] spots = null;
            for (int i = 0; i < 4; i++)
                spots = locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Disc(20 + 2 * i, 30, 7), Frames.Disc(60, 20 + 2 * i, 3)));

            // After i = 3, the radius 7 disc is at x = 20 + 2 * 3 = 26 and the radius 3 disc at y
            // = 26. Slot 0 must hold the larger disc and slot 1 the smaller.
            AssertLocated(spots[0], new Vector2(26, 30), 3);
            AssertLocated(spots[1], new Vector2(60, 26), 3);
        }

        [Fact]
        public void FinePassAveragesEveryPointOfEqualBrightness()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Cone(30, 20, 6)));

            // The test uses a single frame with no history. The cone peaks at pixel (30, 20) and
            // is symmetric there, so the result must match to 1e-3.
            AssertLocated(locate.InfraredSpotSingle, new Vector2(30, 20), 1e-3f);
        }

        [Fact]
        public void SearchesTheWholeFrameOnceTheTrackedSpotIsGone()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            var still = Frames.Cone(15, 15, 6);
            locate.InfraredUpdate(Frames.Draw(Width, Height, still));
            locate.InfraredUpdate(Frames.Draw(Width, Height, still, Frames.Cone(60, 45, 8)));
            // The spot that was tracked goes; the one that never moved is left.
            locate.InfraredUpdate(Frames.Draw(Width, Height, still));

            // Finding (15, 15) means the frame was searched again, not just near the last tracked
            // place at (60, 45).
            AssertLocated(locate.InfraredSpotSingle, new Vector2(15, 15), 1e-3f);
        }

        [Fact]
        public void OutOfRangeBrightnessThresholdChangesNeitherCut()
        {
            var locate = new o0InfraredCameraHandler(Width, Height).InfraredLocate;
            locate.SetUsingCameraImageDifference(false);
            locate.SetBrightnessThreshold(1.5f);
            // A core at full brightness and a fainter ring between the two cuts.
            locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Disc(40, 30, 4), Frames.Disc(40, 30, 7, 0.7f)));

            // The 1.5 does not stick: reading back gives 0.7. Because the single area has a
            // non-empty Pixels1, the fainter ring still joins the spot.
            Assert.Equal(0.7f, locate.GetBrightnessThreshold());
            Assert.Single(locate.DebugAreas);
            Assert.NotEmpty(locate.DebugAreas[0].Pixels1);
        }

        [Fact]
        public void LocatorSettings()
        {
            var handler = new o0InfraredCameraHandler(Width, Height);
            var locate = handler.InfraredLocate;
            locate.SetBrightnessThreshold(0.5f);
            Assert.Equal(0.5f, locate.GetBrightnessThreshold());
            locate.SetHighlightLocateSize(30);
            Assert.Equal(30, locate.GetHighlightLocateSize());

            // Uncalibrated, the screen centre maps to the camera origin, and UV offsets are taken
            // from the middle of the screen.
            var p = new Vector2(3, 4);
            Assert.Equal(p, locate.GetCenterOffset(p));
            Assert.Equal(p, locate.CameraLocationOffset);
            // (0.75, 0.25) less the screen middle (0.5, 0.5) gives (0.25, -0.25).
            Assert.Equal(new Vector2(0.25f, -0.25f), locate.GetCenterOffset(new Vector2(0.75f, 0.25f), "UV"));
            Assert.Equal(new Vector2(0.25f, -0.25f), locate.UVOffset);
            locate.ResetCenterOffset();
            Assert.Equal(Vector2.zero, locate.CameraLocationOffset);
            Assert.Equal(Vector2.zero, locate.UVOffset);

            // The difference texture is each frame less the one before, alpha kept.
            locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Disc(10, 10, 2)));
            locate.InfraredUpdate(Frames.Draw(Width, Height, Frames.Disc(50, 40, 2)));
            var diff = locate.CameraPixelsDiffTexture.GetPixels();
            // (50, 40) is white only in the second frame, giving 1 - 0 = 1. (10, 10) was white
            // only in the first, giving 0 - 1 = -1, so differences are not clamped at 0.
            Assert.Equal(new Color(1, 1, 1, 1), diff[handler.CoordToIndex(50, 40)]);
            Assert.Equal(new Color(-1, -1, -1, 1), diff[handler.CoordToIndex(10, 10)]);

            // AlwaysInsideChecker is passed as the third argument; the disc at (20, 20) must still
            // give exactly one area.
            var inside = new InfraredLocate(handler, handler.ScreenMap, new AlwaysInsideChecker());
            inside.SetUsingCameraImageDifference(false);
            inside.InfraredUpdate(Frames.Draw(Width, Height, Frames.Disc(20, 20, 4)));
            Assert.Single(inside.DebugAreas);
        }

        [Fact]
        public void OutlierLevelSitsBetweenTheBackgroundAndASpot()
        {
            var handler = new o0InfraredCameraHandler(Width, Height);
            var outlier = new OutlierRemoval(handler);
            var brightness = new float[Width * Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                    brightness[handler.CoordToIndex(x, y)] = Vector2.Distance(new Vector2(x, y), new Vector2(40, 30)) <= 4 ? 0.9f : 0.1f + (x * 7 + y * 13) % 10 * 0.001f;
            }

            outlier.DetectRandomHighestPoints(brightness, new Rect(0, 0, Width, Height));
            float level = outlier.GetConfidentOutlier();

            // Over the background, every 5 by 5 window tops out at 0.108 or 0.109, and only a few
            // per cent of window places touch the disc. So Q1 and Q3 are background maxima, and
            // the fence is at most 0.109 + 3 * 0.001 = 0.112.
            Assert.True(level >= brightness.Where(b => b < 0.9f).Max(), level.ToString());
            Assert.True(level < 0.9f, level.ToString());
        }
    }
}
