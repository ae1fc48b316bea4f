/*
 * Keeps a spot radius threshold equal to the running mean of recent radius samples. The history is
 * seeded with three copies of the starting value and holds at most the 100 newest entries.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace evveNex.CALRAREX
{
    [CreateAssetMenu(fileName = "InfraredSpotSettings", menuName = "ScriptableObjects/InfraredSpotSettings", order = 1)]
    public class InfraredSpotSettings : ScriptableObject
    {
        /// <summary>
        /// Not serialized, so the history is rebuilt by the constructor and is not saved with the
        /// asset.
        /// </summary>
        [NonSerialized] private List<float> history;
        public float RadiusThreshold = 100;

        public InfraredSpotSettings()
        {
            history = new List<float>(50);
            // The field initializer has already set RadiusThreshold to 100 before this body runs,
            // so the history starts as three 100s with mean 100.
            history.AddRange(Enumerable.Repeat(RadiusThreshold, 3));
        }
        public void UpdateThreshold(float data)
        {
            // RadiusThreshold equals the mean of history, so mean times count recovers the sum.
            // For example, three 100s plus a sample of 40 give 340 / 4 = 85.
            float sum = RadiusThreshold * history.Count + data;
            if (history.Count >= 100)
            {
                sum -= history[0];
                history.RemoveAt(0);
            }
            history.Add(data);
            RadiusThreshold = sum / history.Count;
        }
    }
}
