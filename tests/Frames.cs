using System;
using System.Linq;
using UnityEngine;

namespace evveNex.CALRAREX.Tests
{
    /// <summary>
    /// Grey camera frames drawn from spots: each pixel takes the brightest spot's level there.
    /// </summary>
    static class Frames
    {
        public static Color[] Draw(int width, int height, params Func<int, int, float>[] spots)
        {
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float v = spots.Length == 0 ? 0 : spots.Max(spot => spot(x, y));
                    pixels[y * width + x] = new Color(v, v, v, 1);
                }
            }
            return pixels;
        }

        /// <summary> Brightness falls off evenly from 1 in the middle to 0 at the radius. </summary>
        public static Func<int, int, float> Cone(float cx, float cy, float radius)
            => (x, y) => Math.Max(0, 1 - Vector2.Distance(new Vector2(x, y), new Vector2(cx, cy)) / radius);

        public static Func<int, int, float> Disc(float cx, float cy, float radius, float level = 1)
            => (x, y) => Vector2.Distance(new Vector2(x, y), new Vector2(cx, cy)) <= radius ? level : 0;
    }
}
