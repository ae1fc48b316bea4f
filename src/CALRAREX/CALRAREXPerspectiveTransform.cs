/*
 * Computes a 3x3 planar homography that maps four source corners onto four destination corners,
 * and applies it or its inverse to points. The constructor lists the corners in the order A, C, D,
 * B and builds an 8x8 linear system. It solves that system through normal equations, using private
 * transpose, multiply and Gauss-Jordan inverse helpers. Both matrices are set once during
 * construction and are then only read by the Transform methods, so forward and inverse results
 * come from the same solve.
 */
using o0.Geometry2D.Float;
using evveNex;
using System;
using UnityEngine;

namespace evveNex.CALRAREX
{
    public class CALRAREXPerspectiveTransform
    {
        /// <summary>
        /// homography maps source to destination and homographyInverse maps back; its bottom-right
        /// entry is fixed at 1.
        /// </summary>
        private double[,] homography, homographyInverse;


        public CALRAREXPerspectiveTransform(OrdinalQuadrilateral src, OrdinalQuadrilateral dst) //it was opencv getPerspectiveTransform()
        {
            /*
             C - D
             |   |
             A - B
             */
            double[] srcX = {src.A.x, src.C.x, src.D.x, src.B.x};
            double[] srcY = {src.A.y, src.C.y, src.D.y, src.B.y};
            double[] dstX = {dst.A.x, dst.C.x, dst.D.x, dst.B.x};
            double[] dstY = {dst.A.y, dst.C.y, dst.D.y, dst.B.y};

            SetupTransform(srcX, srcY, dstX, dstY);
        }

        public (int x, int y) TransformRound(int x, int y)
        {
            // The point is mapped in double precision and then rounded; Math.Round rounds halves
            // to even, so 2.5 becomes 2.
            var (x1, y1) = Transform((double)x, y);
            return ((int)Math.Round(x1), (int)Math.Round(y1));
        }

        public (float x, float y) Transform(float x, float y)
        {
            var (x1, y1) = Transform((double)x, y);
            return ((float)x1, (float)y1);
        }

        public (double x, double y) Transform(double x, double y)
        {
            // Homogeneous divide: the third row gives the scale w, and both coordinates are
            // divided by it; a point where w is 0 yields infinite or NaN coordinates.
            double denominator = homography[2, 0] * x + homography[2, 1] * y + homography[2, 2];
            double dstX = (homography[0, 0] * x + homography[0, 1] * y + homography[0, 2]) / denominator;
            double dstY = (homography[1, 0] * x + homography[1, 1] * y + homography[1, 2]) / denominator;
            return (dstX, dstY);
        }

        public (float x, float y) TransformInverse(float x, float y)
        {
            var (x1, y1) = TransformInverse((double)x, y);
            return ((float)x1, (float)y1);
        }

        public (double x, double y) TransformInverse(double x, double y)
        {
            // This is the same projective formula using the inverse matrix, so
            // TransformInverse(Transform(p)) returns p up to floating-point error.
            double denominator = homographyInverse[2, 0] * x + homographyInverse[2, 1] * y + homographyInverse[2, 2];
            double dstX = (homographyInverse[0, 0] * x + homographyInverse[0, 1] * y + homographyInverse[0, 2]) / denominator;
            double dstY = (homographyInverse[1, 0] * x + homographyInverse[1, 1] * y + homographyInverse[1, 2]) / denominator;
            return (dstX, dstY);
        }

        private void SetupTransform(double[] srcX, double[] srcY, double[] dstX, double[] dstY)
        {
            // Set up the linear system A * H = B
            double[,] A = new double[8, 8];
            double[,] B = new double[8, 1];
            // For each corner, row i holds the x equation and row i+4 the y equation. They come
            // from dstX = (h0 x + h1 y + h2) / (h6 x + h7 y + 1) multiplied out, and likewise for
            // y; the unknowns are h0 to h7.
            for (int i = 0; i < 4; ++i)
            {
                A[i, 0] = srcX[i];
                A[i, 1] = srcY[i];
                A[i, 2] = 1;
                A[i, 6] = -srcX[i] * dstX[i];
                A[i, 7] = -srcY[i] * dstX[i];
                A[i + 4, 3] = srcX[i];
                A[i + 4, 4] = srcY[i];
                A[i + 4, 5] = 1;
                A[i + 4, 6] = -srcX[i] * dstY[i];
                A[i + 4, 7] = -srcY[i] * dstY[i];
            }

            for (int i = 0; i < 4; ++i)
            {
                B[i, 0] = dstX[i];
                B[i + 4, 0] = dstY[i];
            }

            // Solve the linear system using the least squares method
            var transposedA = Transpose(A);
            // Four point pairs give exactly eight equations for eight unknowns, so (A^T A)^-1 A^T
            // B gives the exact solution whenever A is invertible.
            var temp = Multiply(transposedA, A);
            var invA = Inverse(temp);
            var temp2 = Multiply(invA, transposedA);
            var h = Multiply(temp2, B);

            // Construct the transformation matrix
            homography = new double[,] {{h[0, 0], h[1, 0], h[2, 0]}, {h[3, 0], h[4, 0], h[5, 0]}, {h[6, 0], h[7, 0], 1d}};
            // The inverse is computed once here, so TransformInverse needs no further solve.
            homographyInverse = Inverse(homography);
        }

        //js幫手(轉置)
        static double[,] Transpose(double[,] matrix)
        {
            int rows = matrix.GetLength(0);
            int cols = matrix.GetLength(1);

            double[,] transposed = new double[cols, rows];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    transposed[j, i] = matrix[i, j];
                }
            }

            return transposed;
        }

        //js幫手2(reshape)
        static double[,] Reshape(double[,] matrix, int newRow, int newCol)
        {
            // Elements are copied in row-major order into the new shape; for example, a 2x3 matrix
            // holding 1..6 reshaped to 3x2 becomes {1,2},{3,4},{5,6}. An exception is thrown when
            // the element counts differ.
            var oldH = matrix.GetLength(0);
            var oldW = matrix.GetLength(1);
            if (oldH * oldW != newRow * newCol) throw new Exception(evveNex.UnityTool.POOL.SZttcN9Gi7q());
            double[,] newMatrix = new double[newRow, newCol];
            int currentNewRow = 0;
            int currentNewCol = 0;
            //copy by order
            for (int i = 0; i < oldH; ++i)
            for (int j = 0; j < oldW; ++j)
            {
                newMatrix[currentNewRow, currentNewCol] = matrix[i, j];
                if (++currentNewCol == newCol)
                {
                    currentNewCol = 0;
                    ++currentNewRow;
                }
            }

            return newMatrix;
        }

        static double[,] ToMatrix(double[] j_array, int row, int col)
        {
            double[,] n_matrix = new double[row, col];
            int count = 0;

            // The outer loop runs over columns, so the flat array is read column by column:
            // {1,2,3,4} with 2 rows and 2 columns gives {1,3},{2,4}.
            for (int i = 0; i < col; i++)
            {
                for (int j = 0; j < row; j++)
                {
                    n_matrix[j, i] = j_array[count];
                    count++;
                }
            }

            return n_matrix;
        }


        private static double[,] Multiply(double[,] matrix0, double[,] matrix1)
        {
            int matrix0_rows = matrix0.GetLength(0);
            int matrix0_cols = matrix0.GetLength(1);

            int matrix1_rows = matrix1.GetLength(0);
            int matrix1_cols = matrix1.GetLength(1);

            // The inner dimensions must agree, otherwise an exception is thrown instead of
            // returning a wrongly sized result.
            if (matrix0_cols != matrix1_rows) throw new Exception(evveNex.UnityTool.POOL.SZttcN9Gi7q());
            double[,] matrixResult = new double[matrix0_rows, matrix1_cols];

            for (int i = 0; i < matrix0_rows; ++i) // each row of matrix0
            {
                for (int j = 0; j < matrix1_cols; ++j) // each col of matrix1
                {
                    for (int k = 0; k < matrix0_cols; ++k) // could use matrix1_rows? Sure
                    {
                        // New arrays start at zero, so += accumulates the dot product of row i and
                        // column j.
                        matrixResult[i, j] += matrix0[i, k] * matrix1[k, j];
                    }
                }
            }

            return matrixResult;
        }

        //Find the inverse using gauss jordan method
        private static double[,] Inverse(double[,] matrix)
        {
            int n = matrix.GetLength(0);
            // The identity is placed in the right half; the row operations that turn the left half
            // into the identity turn the right half into the inverse.
            double[,] augmentedMatrix = new double[n, 2 * n];
            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j < n; ++j)
                {
                    augmentedMatrix[i, j] = matrix[i, j];
                }

                for (int j = n; j < 2 * n; ++j)
                {
                    augmentedMatrix[i, j] = (j == i + n) ? 1 : 0;
                }
            }

            // Performing row reduction to transform the left part into an identity matrix
            for (int i = 0; i < n; ++i)
            {
                // The diagonal entry is used as the pivot without row swaps, so a zero pivot
                // divides by zero and fills the row with infinities or NaN.
                double divisor = augmentedMatrix[i, i];
                for (int j = 0; j < 2 * n; ++j)
                {
                    augmentedMatrix[i, j] /= divisor;
                }

                // Every other row, above and below, is cleared in column i, so no
                // back-substitution pass is needed.
                for (int k = 0; k < n; ++k)
                {
                    if (k != i)
                    {
                        double multiplier = augmentedMatrix[k, i];
                        for (int j = 0; j < 2 * n; ++j)
                        {
                            augmentedMatrix[k, j] -= multiplier * augmentedMatrix[i, j];
                        }
                    }
                }
            }

            // Extracting the right half of the matrix, which is the inverse matrix
            double[,] inverseMatrix = new double[n, n];
            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j < n; ++j)
                {
                    inverseMatrix[i, j] = augmentedMatrix[i, j + n];
                }
            }

            return inverseMatrix;
        }
    }
}
