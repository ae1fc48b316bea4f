/*
 * Defines a check of a 2D float position against an image size, and a generic point accessor.
 */
namespace evveNex.CALRAREX
{
    /// <summary>
    /// 判断坐标执行逻辑
    /// </summary>
    public interface IPixelCheaker
    {
        bool OutArea2D(o0.Geometry2D.Float.Vector pixelPosition, o0.Geometry2D.Float.Vector imageSize);
    }

    /// <summary>
    /// 获取点
    /// </summary>
    public interface IPixel<T>
    {
        T Point { get; }
    }

}
