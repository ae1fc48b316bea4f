// Stand-in for the geometry part of the outside math library o0 (not served by any registry):
// the vector, the base of indexed shapes and the line segment that the library calls.
namespace o0.Geometry2D.Float
{
    public struct Vector
    {
        public float x;
        public float y;

        public Vector(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x}, {y})";
    }

    /// <summary>
    /// A shape made of Count vertices, read and written by index.
    /// </summary>
    public abstract class Geometry<T> where T : Geometry<T>
    {
        public abstract int Count { get; }
        public abstract Vector this[int index] { get; set; }
    }

    public class Line
    {
        public Vector A;
        public Vector B;

        public Line(Vector a, Vector b)
        {
            A = a;
            B = b;
        }
    }
}
