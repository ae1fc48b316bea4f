/*
 * Extension helpers for the Unity side of the camera pipeline. They convert between Unity and o0
 * vectors, name colors and measure their brightness, blend textures pixel by pixel, map between
 * pixel coordinates and rect-local positions, and analyse the brightness of camera frames. The
 * frame helpers compute a luminance value per pixel with Brightness, then either return those
 * values or build a Texture2D through SetPixels and Apply. The blending and frame methods create a
 * new texture rather than writing into their inputs.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace evveNex.CALRAREX
{
    public static class Extension
    {
        /// <summary>
        /// Lookup uses exact Color equality, so only these eight preset colors get a name; any
        /// other value falls back to Color.ToString in GetColorName.
        /// </summary>
        private static Dictionary<Color, string> calrarexColor2String = new Dictionary<Color, string>
        {
            {Color.red, evveNex.UnityTool.POOL.UMjgJBSr26iq()},
            {Color.green, evveNex.UnityTool.POOL.CbxT90mb9rNf()},
            {Color.blue, evveNex.UnityTool.POOL.Ye2Ve5zvHGEC()},
            {Color.black, evveNex.UnityTool.POOL.mmKoOGGOLn4U()},
            {Color.white, evveNex.UnityTool.POOL.cb14XlCBZGaD()},
            {Color.yellow, evveNex.UnityTool.POOL.kMvQBW64cbbR()},
            {Color.cyan, evveNex.UnityTool.POOL.OARgYd0uLLtt()},
            {Color.magenta, evveNex.UnityTool.POOL.f8Pb8U05WuCS()},
        };

        //unity 座標系轉換

        public static Vector2 UnityVector(this o0.Geometry2D.Float.Vector v)
        {
            return new Vector2(v.x, v.y);
        }

        public static o0.Geometry2D.Float.Vector o0Vector(this Vector2 v)
        {
            return new o0.Geometry2D.Float.Vector(v.x, v.y);
        }

        public static Color RGBMutiply(this Color c, float multiplier)
        {
            // Alpha is kept unchanged, and RGB can exceed 1 when multiplier is above 1, since
            // nothing is clamped.
            return new Color(c.r * multiplier, c.g * multiplier, c.b * multiplier, c.a);
        }

        public static Vector2 Size(this Texture tex) => new(tex.width, tex.height);

        public static string GetColorName(this Color c)
        {
            if (calrarexColor2String.TryGetValue(c, out string ret)) return ret;
            return c.ToString();
        }

        public static string GetColorName(this Color? c)
        {
            // A null color gets its own fixed name; otherwise the non-nullable overload handles
            // it.
            if (c == null) return evveNex.UnityTool.POOL.YWtJNLvfGPQE();
            return GetColorName(c.Value);
        }

        public static float Brightness(this Color c)
        {
            // This is a weighted sum with red weighted most and blue least; the weights add up to
            // 1, so white gives 1.
            return c.r * 0.59f + c.g * 0.3f + c.b * 0.11f;
        }

        public static float Lightness(this Color c)
        {
            // Returns the largest of the three channels, the same as the HSV value.
            return Mathf.Max(new float[] {c.r, c.g, c.b});
        }

        public static int Brightness(this Color c, int colorBits)
        {
            // colorBits is the number of levels, so after subtracting 1 and truncating, 256 scales
            // each channel to 0..255; the result indexes the 256-bin histogram in
            // calrarexAutoLightSimple.
            colorBits--;
            int convertedR = (int)(c.r * colorBits);
            int convertedG = (int)(c.g * colorBits);
            int convertedB = (int)(c.b * colorBits);
            return (int)(convertedR * 0.59f + convertedG * 0.3f + convertedB * 0.11f);
        }

        public static Texture2D Merge(this Texture2D a, Texture2D b)
        {
            if (a.width != b.width || a.height != b.height) throw new InvalidOperationException(evveNex.UnityTool.POOL.el8J6HlMzo7c());
            Color[] ca = a.GetPixels();
            Color[] cb = b.GetPixels();
            // Pixels are added channel by channel, alpha included, with no clamping in this loop.
            for (int i = 0; i < ca.Length; ++i) ca[i] += cb[i];
            var ret = new Texture2D(a.width, a.height);
            ret.SetPixels(ca);
            ret.Apply();
            return ret;
        }

        public static Texture2D Overlay(this Texture2D a, Texture2D b)
        {
            if (a.width != b.width || a.height != b.height) throw new InvalidOperationException(evveNex.UnityTool.POOL._0LH9WjG7hsR9());
            Color[] ca = a.GetPixels();
            Color[] cb = b.GetPixels();
            for (int i = 0; i < ca.Length; ++i)
            {
                // The blend weight comes from a's lightness and is scaled by a's alpha: lightness
                // 0.2 or below gives 0 and 0.8 or above gives 1. For example, lightness 0.5 with
                // alpha 1 gives 0.5, an even mix of a and b.
                var lightness = Mathf.Clamp((ca[i].Lightness() - 0.2f) / 0.6f, 0, 1) * ca[i].a;
                // The result is a's RGB scaled by the weight plus all of b scaled by the
                // complement; a's alpha is kept and b's scaled alpha is added to it.
                ca[i] = ca[i].RGBMutiply(lightness) + (cb[i] * (1 - lightness));
            }

            var ret = new Texture2D(a.width, a.height);
            ret.SetPixels(ca);
            ret.Apply();
            return ret;
        }

        /// <summary>
        /// Mean of the squared RGB channels, ignoring alpha; white gives 1.
        /// </summary>
        public static float LengthSquare(this Color c) => (c.r * c.r + c.g * c.g + c.b * c.b) / 3;

        public static Vector2 pixelToLocalPosition_AnchorCenter(this Vector2 pixel, Vector2 size, Rect dstRect)
        {
            // The pixel fraction is shifted by -0.5 so the image center maps to (0,0); for
            // example, pixel x 480 of width 640 gives 0.25 times the rect width.
            float xPercent = pixel.x / size.x - 0.5f;
            float yPercent = pixel.y / size.y - 0.5f;
            return new(dstRect.width * xPercent, dstRect.height * yPercent);
        }

        public static Vector2 pixelToLocalPosition_AnchorCenter(this o0.Geometry2D.Float.Vector pixel, o0.Geometry2D.Float.Vector size, Rect dstRect)
        {
            float xPercent = pixel.x / size.x - 0.5f;
            float yPercent = pixel.y / size.y - 0.5f;
            return new(dstRect.width * xPercent, dstRect.height * yPercent);
        }

        public static Vector2 localPositionToPixel_AnchorCenter(this Vector2 localPosition, Vector2 size, Rect dstRect)
        {
            // This is the inverse of pixelToLocalPosition_AnchorCenter: 0.5 is added back before
            // scaling by the pixel size.
            float xPercent = localPosition.x / dstRect.width + 0.5f;
            float yPercent = localPosition.y / dstRect.height + 0.5f;
            return new(xPercent * size.x, yPercent * size.y);
        }

        public static Vector2 pixelToLocalPosition_AnchorCenter(this Vector2 pixel, o0.Geometry2D.Float.Vector size, Rect dstRect)
        {
            float xPercent = pixel.x / size.x - 0.5f;
            float yPercent = pixel.y / size.y - 0.5f;
            return new(dstRect.width * xPercent, dstRect.height * yPercent);
        }

        public static Vector2 pixelToLocalPosition_AnchorLeftBottom(this Vector2 pixel, o0.Geometry2D.Float.Vector size, Rect dstRect)
        {
            // No shift is applied, so pixel (0,0) maps to local (0,0).
            float xPercent = pixel.x / size.x;
            float yPercent = pixel.y / size.y;
            return new(dstRect.width * xPercent, dstRect.height * yPercent);
        }

        public static float DegreeToXAxis(this Vector2 v)
        {
            // When x is negative, 180 is added to get the left half-plane. Example: (-1,-1)
            // gives 45 + 180 = 225 degrees.
            var degree = v.x >= 0 ? (Math.Atan(v.y / v.x) * 180) / Math.PI : 180 + (Math.Atan(v.y / v.x) * 180) / Math.PI;
            // When x is 0, y/x is plus or minus infinity and Atan gives plus or minus 90, so (0,1)
            // yields 90 and (0,-1) yields 270; (0,0) gives NaN.
            degree = degree < 0 ? 360 + degree : degree;
            return (float)degree;
        }

        public static Texture2D ToTexture2D(this Color[] pixel, int width, int height)
        {
            if (pixel == null) throw new ArgumentNullException(evveNex.UnityTool.POOL.OIB8ijSOCx8t());
            // The array must hold exactly width*height pixels, in the row order SetPixels expects,
            // starting from the bottom row.
            if (pixel.Length != width * height) throw new ArgumentException(evveNex.UnityTool.POOL.HFt14dbzdsoV());
            // RGB24 stores no alpha, and the texture is created without mipmaps, so Apply(false)
            // only uploads the pixels.
            Texture2D calrarexTexReady = new Texture2D(width, height, TextureFormat.RGB24, false);
            calrarexTexReady.SetPixels(pixel);
            calrarexTexReady.Apply(false);
            return calrarexTexReady;
        }

        public static float[] ToBrightnessAndDarken(this Color[] cameraPixels)
        {
            var pixelBrightness = new float[cameraPixels.Length];

            // Each iteration writes only its own index, so the parallel loop needs no locking.
            Parallel.For(0, cameraPixels.Length, i =>
            {
                pixelBrightness[i] = cameraPixels[i].Brightness();
            });
            var maxBrightness = pixelBrightness.Max();
            // The mean is lowered by about 5%, so slightly more pixels count as above average.
            var avgBrightness = pixelBrightness.Average() / 1.05f;

            var norm = 1f;

            // Only scenes with a mean above 0.18 are rescaled. Example: a mean of 0.68 gives weight
            // 1 - 1/1.3 ≈ 0.23, so norm is max(maxBrightness, about 0.91).
            if (avgBrightness > 0.18f)
            {
                var brightness = avgBrightness - 0.18f;
                var weight = 1f - 1f / (1 + 0.6f * brightness);
                norm = Math.Max(maxBrightness, Mathf.Lerp(norm, 0.6f, weight));
            }

            for (var i = 0; i < pixelBrightness.Length; ++i)
            {
                var val = pixelBrightness[i];
                // x runs from 0 at the lowered mean to 1 at the maximum, and the smoothstep
                // x*x*(3-2x) eases it: 0.5 stays 0.5 and 0.25 becomes about 0.16. Pixels below the
                // mean become 0.
                var x = (val - avgBrightness) / (maxBrightness - avgBrightness);
                x = x * x * (3 - 2 * x);
                pixelBrightness[i] = pixelBrightness[i] < avgBrightness ? 0 : val * x / norm;
            }

            return pixelBrightness;
        }

        public static float[] ToBrightness(this Color[] cameraPixels)
        {
            var pixelBrightness = new float[cameraPixels.Length];

            Parallel.For(0, cameraPixels.Length, i =>
            {
                pixelBrightness[i] = cameraPixels[i].Brightness();
            });
            return pixelBrightness;
        }

        public static Texture2D calrarexAutoLightSimple(this Color[] pixel, int width, int height)
        {
            Color[] ret = new Color[pixel.Length];

            //先找原始的照片，到底哪裡最亮
            int[] graph = new int[256];
            // Samples every 7th pixel in each direction into a 256-bin brightness histogram.
            for (int i = 0; i < width / 7; i++)
            {
                for (int j = 0; j < height / 7; j++)
                {
                    int oi = j * 7 * width + i * 7; //原始座標
                    int bri = pixel[oi].Brightness(256);
                    graph[bri]++;
                }
            }

            //搞清楚最亮的地方是誰後，將最亮的0.1%的色變成亮度爆表的色，來提高亮度
            int thr = (int)(width * height / 49 * 0.001f); //只亮左右0.1%
            int brightestRange = 255;
            // Walks down from bin 255, subtracting counts until the threshold is used up. For
            // example, 640x480 gives 6269 samples and thr 6, so the loop stops at the bin that
            // holds the sixth brightest sample.
            for (; brightestRange >= 0; brightestRange--)
            {
                thr -= graph[brightestRange];
                if (thr > 0)
                {
                }
                else
                {
                    break;
                }
            }

            // Scales so that this bin reaches 0.85 of full brightness; for example, bin 170 gives
            // 0.85/(170/256), about 1.28. Bin 0 makes the multiplier infinite, and null is
            // returned.
            var mutiplier = 0.85f / (brightestRange / 256.0f);
            if (float.IsInfinity(mutiplier)) return null;
            Parallel.For(0, ret.Length, i =>
            {
                ret[i] = pixel[i].RGBMutiply(mutiplier);
            });

            var retTex = new Texture2D(width, height);
            retTex.SetPixels(ret);
            retTex.Apply();
            return retTex;
        }
    }
}
