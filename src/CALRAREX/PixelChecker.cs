namespace evveNex.CALRAREX
{
    /// <summary>
    /// True when the pixel lies outside an image of the given size.
    /// </summary>
    public class PixelChecker : IPixelCheaker
    {
        public bool OutArea2D(o0.Geometry2D.Float.Vector pixelPosition, o0.Geometry2D.Float.Vector imageSize)
            => pixelPosition.x < 0 || pixelPosition.y < 0 || pixelPosition.x >= imageSize.x || pixelPosition.y >= imageSize.y;
    }
}
