using System;
using evveNex.CALRAREX;
using UnityEngine;

namespace evveNex.CALRAREX.Example
{
    /// <summary>
    /// Does the engine's part: feeds the locator camera frames with a bright disc that moves, and
    /// prints where the spot is found, first in camera pixels, then on a calibrated screen.
    /// </summary>
    public static class Program
    {
        const int Width = 160, Height = 120;

        static Color[] Frame(Vector2 centre, float radius)
        {
            var pixels = new Color[Width * Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                    pixels[y * Width + x] = Vector2.Distance(new Vector2(x, y), centre) <= radius ? Color.white : Color.black;
            }
            return pixels;
        }

        static string Show(Vector2? v) => v is Vector2 p ? $"({p.x:F2}, {p.y:F2})" : "none";

        public static void Main()
        {
            var handler = new o0InfraredCameraHandler(Width, Height);
            var locate = handler.InfraredLocate;

            for (int i = 0; i < 9; i++)
            {
                if (i == 6)
                {
                    // The screen seen by the camera, corners A top-left, B top-right, C bottom-left, D bottom-right.
                    handler.ScreenMap.QuadInCamera = new QuadrilateralInCamera(
                        new Vector2(20, 10), new Vector2(140, 15), new Vector2(15, 110), new Vector2(145, 105), new Vector2(Width, Height));
                    handler.ScreenMap.Active = true;
                    Console.WriteLine($"screen calibrated: UVSize {Show(handler.ScreenMap.UVSize)}");
                }
                var centre = new Vector2(40 + 8 * i, 60);
                var spot = locate.InfraredUpdate(Frame(centre, 5))[0];
                Console.WriteLine($"frame {i}: disc at {Show(centre)}, CameraLocation {Show(spot.CameraLocation)}, ScreenUV {Show(spot.ScreenUV)}");
            }
        }
    }
}
