/*
 * Tests the location predictor, the colour and texture extension helpers, the math helpers, and
 * the two adaptive thresholds used for infrared spot detection. Most checks build small one-row
 * textures or colour arrays and compare exact results. The radius and brightness threshold tests
 * feed sequences of samples and check the running value that the sequence leaves behind.
 */
using System;
using System.Linq;
using evveNex.UnityTool;
using InfraredSpotThreshold;
using UnityEngine;
using Xunit;
using Vector = o0.Geometry2D.Float.Vector;

namespace evveNex.CALRAREX.Tests
{
    public class ToolTests
    {
        /// <summary>
        /// Builds a texture one pixel high with one column per colour.
        /// </summary>
        static Texture2D Texture(params Color[] pixels) => pixels.ToTexture2D(pixels.Length, 1);

        [Fact]
        public void PredictionLeadsAPointMovingInAStraightLine()
        {
            var estimation = new SimpleLocationEstimation();
            // The first three updates return their input unchanged.
            for (int i = 0; i < 3; i++)
                Assert.Equal(new Vector2(2 * i, 5), estimation.Update(new Vector2(2 * i, 5)));

            // The fourth point continues the line x = 0, 2, 4, 6, so the prediction runs ahead of
            // 6 and stays on y = 5. Predict holds the same value afterwards.
            var predict = estimation.Update(new Vector2(6, 5));
            Assert.True(predict.x > 6, predict.x.ToString());
            Assert.Equal(5, predict.y, 3);
            Assert.Equal(predict, estimation.Predict);
        }

        [Fact]
        public void ColourAndTextureTools()
        {
            var red = new Color(1, 0, 0, 1);
            // Merge adds the textures channel by channel: red plus blue gives (1, 0, 1, 2).
            // Textures of different widths throw.
            Assert.Equal(new[] { new Color(1, 0, 1, 2), new Color(1, 1, 1, 2) }, Texture(red, Color.white).Merge(Texture(Color.blue, Color.black)).GetPixels());
            Assert.Throws<InvalidOperationException>(() => Texture(red).Merge(Texture(red, red)));
            // Bright, opaque parts of the first texture cover the second; dark parts let it show.
            var overlay = Texture(Color.white, Color.black).Overlay(Texture(red, red)).GetPixels();
            Assert.Equal((1f, 1f, 1f), (overlay[0].r, overlay[0].g, overlay[0].b));
            Assert.Equal((1f, 0f, 0f), (overlay[1].r, overlay[1].g, overlay[1].b));
            Assert.Throws<InvalidOperationException>(() => Texture(red).Overlay(Texture(red, red)));
            // ToTexture2D throws on a null array and on a pixel count that does not match width
            // times height.
            Assert.Throws<ArgumentNullException>(() => ((Color[])null).ToTexture2D(1, 1));
            Assert.Throws<ArgumentException>(() => new[] { red }.ToTexture2D(2, 1));
            Assert.Equal(new Vector2(2, 1), Texture(red, red).Size());

            // Red maps to a named entry. Grey has no name and falls back to Color.ToString, and
            // null gives its own entry.
            Assert.Equal(POOL.UMjgJBSr26iq(), red.GetColorName());
            var grey = new Color(0.5f, 0.5f, 0.5f, 1);
            Assert.Equal(grey.ToString(), grey.GetColorName());
            Assert.Equal(POOL.YWtJNLvfGPQE(), ((Color?)null).GetColorName());

            Assert.Equal(0.59f, red.Brightness());
            // Pure red has a brightness of 0.59, which reads as 150 on a 256-level scale.
            Assert.Equal(150, red.Brightness(256));
            Assert.Equal(new[] { 0.59f, 0f }, new[] { red, Color.black }.ToBrightness());
            // Below the mean is dropped. A scene with a mean above 0.18 is divided by a level
            // between 1 and 0.6 (here 0.936), a darker one by 1.
            Assert.Equal(new[] { 0f, 0f, 0f, 1f }, new[] { Color.black, Color.black, Color.black, Color.white }.ToBrightnessAndDarken());
            // The mean here is 0.525, so the three greys at 0.5 drop to 0, and only 0.6 is divided
            // by the level.
            var bright = new[] { grey, grey, grey, new Color(0.6f, 0.6f, 0.6f, 1) }.ToBrightnessAndDarken();
            Assert.Equal(0.6f / 0.9356f, bright[3], 3);

            // A bright level is scaled to 0.85; an all-black frame has none and gives null.
            var dim = Frames.Draw(224, 224, (x, y) => 0.2f);
            // A uniform 0.2 frame comes back between 0.85 and 0.875.
            Assert.InRange(dim.calrarexAutoLightSimple(224, 224).GetPixels()[0].r, 0.85f, 0.875f);
            Assert.Null(Frames.Draw(224, 224).calrarexAutoLightSimple(224, 224));

            var rect = new Rect(0, 0, 200, 100);
            // Pixel (45, 15) is the centre row and 15 px right of centre in a 60 x 30 image.
            // Scaled to the 200-wide rect, that gives 15 * 200 / 60 = 50.
            Assert.Equal(new Vector2(50, 0), new Vector2(45, 15).pixelToLocalPosition_AnchorCenter(new Vector2(60, 30), rect));
            Assert.Equal(new Vector2(50, 0), new Vector(45, 15).pixelToLocalPosition_AnchorCenter(new Vector(60, 30), rect));
            Assert.Equal(new Vector2(50, 0), new Vector2(45, 15).pixelToLocalPosition_AnchorCenter(new Vector(60, 30), rect));
            // localPositionToPixel_AnchorCenter reverses the mapping back to the pixel.
            Assert.Equal(new Vector2(45, 15), new Vector2(50, 0).localPositionToPixel_AnchorCenter(new Vector2(60, 30), rect));
            // Measured from the bottom-left corner, the result is (45 / 60 * 200, 15 / 30 * 100) =
            // (150, 50).
            Assert.Equal(new Vector2(150, 50), new Vector2(45, 15).pixelToLocalPosition_AnchorLeftBottom(new Vector(60, 30), rect));
        }

        [Fact]
        public void MathHelpers()
        {
            Assert.Equal(3f, CALRAREXMath.Clamp(5f, 0f, 3f));
            Assert.Equal(0, CALRAREXMath.Clamp(-1, 0, 3));
            // With min above max, min wins.
            Assert.Equal(5.0, CALRAREXMath.Clamp(2.0, 5.0, 3.0));

            // (2, 2) projected onto the x axis gives (2, 0). Projecting onto a zero vector gives
            // zero.
            Assert.Equal(new Vector2(2, 0), new Vector2(2, 2).Project(new Vector2(3, 0)));
            Assert.Equal(Vector2.zero, new Vector2(2, 2).Project(Vector2.zero));
            // |1 - 4| + |2 - 0| = 5.
            Assert.Equal(5, CALRAREXMath.LengthManhattan(new Vector2(1, 2), new Vector2(4, 0)));

            // Angles run counter-clockwise from the positive x axis over 0 to 360, so (-1, -1)
            // gives 225.
            Assert.Equal(225f, new Vector2(-1, -1).DegreeToXAxis(), 3);
            Assert.Equal(45f, new Vector2(1, 1).DegreeToXAxis(), 3);
            Assert.Equal(270f, new Vector(0, -1).DegreeToXAxis(), 3);
            Assert.Equal(135f, new Vector(-1, 1).DegreeToXAxis(), 3);
        }

        [Fact]
        public void DegreeToXAxisPutsTheYAxisAt90And270()
        {
            Assert.Equal(90f, new Vector2(0, 1).DegreeToXAxis(), 3);
            Assert.Equal(270f, new Vector2(0, -1).DegreeToXAxis(), 3);
        }

        [Fact]
        public void RadiusThresholdIsTheRunningMeanOfTheLast100Samples()
        {
            var settings = ScriptableObject.CreateInstance<InfraredSpotSettings>();
            settings.UpdateThreshold(40);
            // The first sample of 40 joins three seeded 100s: (300 + 40) / 4 = 85.
            Assert.Equal(85f, settings.RadiusThreshold, 3);
            // Three seeded 100s and 97 samples of 40 fill the window; the next drops a 100.
            for (int i = 0; i < 97; i++) settings.UpdateThreshold(40);
            // The window now holds 98 samples of 40 and two 100s, so the mean is 41.2.
            Assert.Equal((200 + 98 * 40) / 100f, settings.RadiusThreshold, 3);
        }

        [Fact]
        public void AdaptiveThresholdRecordsTheSecondBrightestLevel()
        {
            // CoordToIndex turns an (x, y) coordinate of the 160 x 120 camera into an index into
            // the flat brightness array.
            var handler = new o0InfraredCameraHandler(160, 120);
            var threshold = new AdaptiveBrightnessThreshold(handler);
            var box = new Rect(0, 0, 160, 120);
            var dark = new float[160 * 120];
            // After 99 all-dark frames, the threshold reads 0.1.
            for (int i = 0; i < 99; i++) threshold.Update(dark, box);
            Assert.Equal(0.1f, threshold.Threshold());

            // Saturated (0.95) is skipped, 0.5 is the brightest, and 0.45 beside it is too near.
            var frame = new float[160 * 120];
            frame[handler.CoordToIndex(10, 10)] = 0.95f;
            frame[handler.CoordToIndex(50, 50)] = 0.5f;
            frame[handler.CoordToIndex(51, 50)] = 0.45f;
            frame[handler.CoordToIndex(100, 100)] = 0.2f;
            threshold.Update(frame, box);
            // After one frame with these levels, the threshold moves to 0.4.
            Assert.Equal(0.4f, threshold.Threshold());
        }
    }
}
