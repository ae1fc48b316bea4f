/*
 * Smooths and predicts a stream of 2D points. The first three calls only collect samples and
 * return the input. The third call also seeds the last position, velocity and acceleration from
 * those samples, then sets SteeringSample to null. After that, each call extrapolates the next
 * step from the velocity and a scaled change in acceleration, filters the x and y steps through
 * two separate UKF instances, and returns the point plus the filtered step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using evveNex;
using UnscentedKalmanFilter;

namespace evveNex.CALRAREX
{
    /// <summary>
    /// 2D point estimation
    /// </summary>
    public class SimpleLocationEstimation
    {
        public Vector2 Predict;

        private Vector2 HistoryCenter;
        private Vector2 HistoryDelta;
        private Vector2 HistoryAcc;
        /// <summary>
        /// Scales how far the latest change in acceleration is extrapolated; 0 uses the current
        /// acceleration change alone.
        /// </summary>
        private float AccChangeRatio;
        private List<Vector2> SteeringSample;
        private UKF UkfH;
        private UKF UkfV;

        public SimpleLocationEstimation(float accChangeScale = 1.0f)
        {
            SteeringSample = new List<Vector2>();
            AccChangeRatio = accChangeScale;
            UkfH = new(0);
            UkfV = new UKF(0);
        }

        public Vector2 Update(Vector2 loc)
        {
            // A null SteeringSample marks the end of warm-up.
            if (SteeringSample == null)
            {
                var offest = loc - HistoryCenter;
                var accChanged = offest - HistoryDelta;
                // For example, previous delta (2,0) and new offset (3,0) give accChanged (1,0);
                // with HistoryAcc (0,0) and ratio 1, acc is (2,0) and delta is (5,0).
                var acc = accChanged + (accChanged - HistoryAcc) * AccChangeRatio;
                var delta = offest + acc;

                UkfH.Update(new double[] { delta.x });
                UkfV.Update(new double[] { delta.y });

                var predict = new Vector2((float)UkfH.getState()[0], (float)UkfV.getState()[0]);

                HistoryDelta = offest;
                HistoryAcc = accChanged;
                HistoryCenter = loc;

                return Predict = loc + predict;
            }
            else
            {
                // The first two calls just store the point; the third has the three samples needed
                // for two deltas and their difference.
                if (SteeringSample.Count < 2)
                {
                    SteeringSample.Add(loc);
                }
                else
                {
                    SteeringSample.Add(loc);
                    var deltaList = new Vector2[]
                    {
                                    SteeringSample.ElementAt(1) - SteeringSample.ElementAt(0),
                                    SteeringSample.ElementAt(2) - SteeringSample.ElementAt(1),
                    };
                    HistoryCenter = loc;
                    HistoryDelta = deltaList[1];
                    HistoryAcc = deltaList[1] - deltaList[0];
                    SteeringSample = null;
                }

                return Predict = loc;
            }
        }
    }
}
