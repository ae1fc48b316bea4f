/*
 * Represents a four-corner region of a camera image and maps points into it. OrdinalQuadrilateral
 * stores its corners in a fixed order matching the unit square (0,0), (1,0), (0,1), (1,1).
 * InterpolationFactors inverts the bilinear map from that square onto the quad.
 * QuadrilateralInCamera pairs such a quad with the camera resolution, and provides normalized
 * corners, edge lines and a check that the corners keep their order and lie inside the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using o0.Geometry2D.Float;
using UnityEngine;
namespace evveNex.CALRAREX
{
    public class OrdinalQuadrilateral : Geometry<OrdinalQuadrilateral>
    {
        public Vector A, B, C, D;
        public override int Count => 4;
        public OrdinalQuadrilateral(Vector a, Vector b, Vector c, Vector d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
        /// <summary>
        /// Takes the first four items in order. Missing items become default vectors, and any items
        /// beyond four are ignored.
        /// </summary>
        public OrdinalQuadrilateral(IEnumerable<Vector> enumable)
        {
            var e = enumable.GetEnumerator();
            A = e.MoveNext() ? e.Current : default;
            B = e.MoveNext() ? e.Current : default;
            C = e.MoveNext() ? e.Current : default;
            D = e.MoveNext() ? e.Current : default;
        }
        /// <summary>
        /// Unit-square corners; passing a point through InterpolationFactors of this quad returns
        /// the same point.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        static readonly OrdinalQuadrilateral identity = new OrdinalQuadrilateral(
            new Vector(0, 0),
            new Vector(1, 0),
            new Vector(0, 1),
            new Vector(1, 1)
            );
        public static OrdinalQuadrilateral Identity => identity;
        public override Vector this[int index]
        {
            get
            {
                // The index wraps modulo 4, so 5 reads B. A negative index leaves a negative
                // remainder, such as -1, which falls to the default case and reads A.
                switch (index % Count)
                {
                    case 0: return A;
                    case 1: return B;
                    case 2: return C;
                    case 3: return D;
                    default: return A;
                }
            }
            set
            {
                switch (index % Count)
                {
                    case 0: { A = value; return; }
                    case 1: { B = value; return; }
                    case 2: { C = value; return; }
                    case 3: { D = value; return; }
                    default: { A = value; return; }
                }
            }
        }
        public override string ToString()
        {
            return $"Ordinal Quadrilateral: \t A:{A}, B:{B}, \t C:{C}, D:{D}";
        }
        public (Vector, Vector) AABBRect()
        {
            // Starts from corner 0 and widens the box over the other three corners, returning the
            // min and max corners of the axis-aligned box.
            float min_x = this[0].x, max_x = this[0].x, min_y = this[0].y, max_y = this[0].y;
            for (int i = 1; i < Count; i++)
            {
                min_x = Math.Min(min_x, this[i].x);
                max_x = Math.Max(max_x, this[i].x);
                min_y = Math.Min(min_y, this[i].y);
                max_y = Math.Max(max_y, this[i].y);
            }
            return (new Vector(min_x, min_y), new Vector(max_x, max_y));
        }
        /// <summary>
        /// Solves p = C + (A − C)v + u[(D − C) + (C − D + B − A)v], where v runs from side C–D (0)
        /// to side A–B (1). Eliminating u gives the quadratic a·v² + b·v + c = 0 built below. The
        /// result is (u, 1 − v), so A maps to (0,0) and D to (1,1). For the identity quad, a = 0, v
        /// = 1 − p.y and u = p.x, so p comes back unchanged.
        /// </summary>
        public Vector InterpolationFactors(Vector p)
        {
            var a = (
                (C.x - D.x + B.x - A.x) * (A.y - C.y)
                - (C.y - D.y + B.y - A.y) * (A.x - C.x));
            var b =
                (D.x - C.x) * (A.y - C.y)
                - (D.y - C.y) * (A.x - C.x)
                + (p.x - C.x) * (C.y - D.y + B.y - A.y)
                - (p.y - C.y) * (C.x - D.x + B.x - A.x);
            var c = (p.x - C.x) * (D.y - C.y) - (p.y - C.y) * (D.x - C.x);

            float u;
            float v;

            // When a is near zero, the quadratic is treated as linear.
            if (Math.Abs(a) < float.Epsilon)
            {
                v = -c / b;
            }
            else
            {
                var det = b * b - 4 * a * c;
                // A negative discriminant means no real v, and the zero vector is returned.
                if (det < 0)
                {
                    // 해가 없음
                    return default;
                }
                var det_sqrt = (float)Math.Sqrt(det);
                // The + root is kept when it lies in [0, 1]; otherwise the other root is used
                // without a range check.
                v = (-b + det_sqrt) / (2 * a);
                if (v < 0 || v > 1)
                    v = (-b - det_sqrt) / (2 * a);
            }
            // With v known, u comes from the x equation, dividing by the quad's width at row v: (1
            // − v)(D.x − C.x) + v(B.x − A.x).
            u = (p.x - C.x - (A.x - C.x) * v)
                / (D.x - C.x + (C.x - D.x + B.x - A.x) * v);

            return new Vector(u, 1 - v);
        }
    }
    public class QuadrilateralInCamera 
    {
        /// <summary>
        /// Camera resolution in pixels, used to normalize corners and to bound IsQuadComplete.
        /// </summary>
        public Vector CameraSize;
        public OrdinalQuadrilateral Quad;

        public QuadrilateralInCamera(
            UnityEngine.Vector2 a,
            UnityEngine.Vector2 b,
            UnityEngine.Vector2 c,
            UnityEngine.Vector2 d,
            UnityEngine.Vector2 cameraSize
            )
        {
            this.CameraSize = cameraSize.o0Vector();
            this.Quad = new OrdinalQuadrilateral(a.o0Vector(), b.o0Vector(), c.o0Vector(), d.o0Vector());
        }

        public QuadrilateralInCamera(
            Vector a,
            Vector b,
            Vector c,
            Vector d,
            Vector cameraSize
            )
        {
            CameraSize = cameraSize;
            Quad = new OrdinalQuadrilateral(a, b, c, d);
        }

        public QuadrilateralInCamera(
            IEnumerable<Vector> enumable,
            Vector cameraSize
            )
        {
            CameraSize = cameraSize;
            Quad = new OrdinalQuadrilateral(enumable);
        }
        public QuadrilateralInCamera(
            IEnumerable<UnityEngine.Vector2> enumable,
            Vector cameraSize
            )
        {
            CameraSize = cameraSize;
            Quad = new OrdinalQuadrilateral(enumable.Select(p => p.o0Vector()));
        }
        public QuadrilateralInCamera(
            OrdinalQuadrilateral quad,
            Vector cameraSize
            )
        {
            CameraSize = cameraSize;
            Quad = quad;
        }
        public string SizeString => $"{CameraSize.x}x{CameraSize.y}";
        public string QuadString => $"Quad: [{Quad.A.x:f2}, {Quad.A.y:f2}, {Quad.B.x:f2}, {Quad.B.y:f2}, {Quad.C.x:f2}, {Quad.C.y:f2}, {Quad.D.x:f2}, {Quad.D.y:f2}] ";
        public override string ToString() => $"QuadrilateralInCamera(" + SizeString + ", " + QuadString;
        /// <summary>
        /// 사각형의 꼭짓점을 CameraSize로 정규화하여 유니티 Vector2 목록으로 반환한다.
        /// </summary>
        public List<UnityEngine.Vector2> GetUnityVertexNormalizedList()
        {
            // Divides each corner by the resolution, so an A at (320,240) in a 640x480 camera
            // becomes (0.5, 0.5).
            return new List<UnityEngine.Vector2>() {
                new UnityEngine.Vector2(Quad.A.x/CameraSize.x, Quad.A.y/CameraSize.y),
                new UnityEngine.Vector2(Quad.B.x/CameraSize.x, Quad.B.y/CameraSize.y),
                new UnityEngine.Vector2(Quad.C.x/CameraSize.x, Quad.C.y/CameraSize.y),
                new UnityEngine.Vector2(Quad.D.x/CameraSize.x, Quad.D.y/CameraSize.y) };
        }
        /// <summary>
        /// 사각형 변의 선분을 반환한다.
        /// </summary>
        public Line[] GetLines()
            => new Line[] {
                new Line(Quad.A, Quad.B),
                new Line(Quad.B, Quad.D),
                new Line(Quad.C, Quad.D),
                new Line(Quad.A, Quad.C),
            };
        /// <summary>
        /// Quad의 꼭짓점 순서가 올바르고 카메라 영역 안에 있는지 검사한다.
        /// </summary>
        public bool IsQuadComplete()
        {
            // All comparisons are strict. A must be left of B and C left of D, and A.y must be
            // below C.y and B.y below D.y. Each corner is then bounded only on the frame sides it
            // faces; for example, A needs x > 0 and y > 0, and D needs x < width and y < height.
            if (Quad.A.x < Quad.B.x
                && Quad.A.y < Quad.C.y
                && Quad.B.y < Quad.D.y
                && Quad.C.x < Quad.D.x
                && Quad.A.x > 0 && Quad.A.y > 0
                && Quad.B.x < CameraSize.x && Quad.B.y > 0
                && Quad.C.x > 0 && Quad.C.y < CameraSize.y
                && Quad.D.x < CameraSize.x && Quad.D.y < CameraSize.y)
                return true;

            return false;
        }
    }
}
