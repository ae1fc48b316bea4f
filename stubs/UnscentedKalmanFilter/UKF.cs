// Stand-in for the outside library UnscentedKalmanFilter (not served by any registry): an
// unscented Kalman filter whose process and measurement models are both the identity, with fixed
// noise. MathNet.Numerics does the matrix work.
using MathNet.Numerics.LinearAlgebra;

namespace UnscentedKalmanFilter
{
    public class UKF
    {
        private const double Alpha = 1e-3;
        private const double Beta = 2;
        private const double Kappa = 0;
        private const double ProcessNoise = 1e-2;
        private const double MeasurementNoise = 1e-1;

        private int L;
        private double Lambda;
        private Vector<double> Wm;
        private Vector<double> Wc;
        private Vector<double> X;
        private Matrix<double> P;

        /// <summary>
        /// L is the number of states; 0 takes it from the first measurement.
        /// </summary>
        public UKF(int L = 0)
        {
            if (L > 0) Init(L);
        }

        private void Init(int l)
        {
            L = l;
            Lambda = Alpha * Alpha * (L + Kappa) - L;
            Wm = Vector<double>.Build.Dense(2 * L + 1, 1 / (2 * (L + Lambda)));
            Wc = Wm.Clone();
            Wm[0] = Lambda / (L + Lambda);
            Wc[0] = Wm[0] + 1 - Alpha * Alpha + Beta;
            X = Vector<double>.Build.Dense(L);
            P = Matrix<double>.Build.DenseIdentity(L);
        }

        /// <summary>
        /// Columns are the mean, then the mean plus and minus each column of the scaled square root
        /// of the covariance.
        /// </summary>
        private Matrix<double> SigmaPoints(Vector<double> x, Matrix<double> p)
        {
            var root = (p * (L + Lambda)).Cholesky().Factor;
            var sigma = Matrix<double>.Build.Dense(L, 2 * L + 1);
            sigma.SetColumn(0, x);
            for (int i = 0; i < L; i++)
            {
                sigma.SetColumn(i + 1, x + root.Column(i));
                sigma.SetColumn(i + 1 + L, x - root.Column(i));
            }
            return sigma;
        }

        /// <summary>
        /// Weighted mean and covariance of the sigma points, plus the given noise.
        /// </summary>
        private (Vector<double>, Matrix<double>) UnscentedTransform(Matrix<double> sigma, double noise)
        {
            var mean = sigma * Wm;
            var cov = Matrix<double>.Build.DenseDiagonal(L, L, noise);
            for (int i = 0; i < sigma.ColumnCount; i++)
            {
                var d = sigma.Column(i) - mean;
                cov += Wc[i] * d.OuterProduct(d);
            }
            return (mean, cov);
        }

        public void Update(double[] measurements)
        {
            if (L == 0) Init(measurements.Length);

            // Predict: the identity process moves the sigma points nowhere.
            var (xPred, pPred) = UnscentedTransform(SigmaPoints(X, P), ProcessNoise);

            // Measure: the identity measurement sees the redrawn sigma points as they are.
            var sigma = SigmaPoints(xPred, pPred);
            var (zPred, pzz) = UnscentedTransform(sigma, MeasurementNoise);
            var pxz = Matrix<double>.Build.Dense(L, L);
            for (int i = 0; i < sigma.ColumnCount; i++)
                pxz += Wc[i] * (sigma.Column(i) - xPred).OuterProduct(sigma.Column(i) - zPred);

            var gain = pxz * pzz.Inverse();
            X = xPred + gain * (Vector<double>.Build.DenseOfArray(measurements) - zPred);
            P = pPred - gain * pzz * gain.Transpose();
        }

        public double[] getState() => X.ToArray();
    }
}
