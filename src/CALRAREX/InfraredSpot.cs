/*
 * Tracks one infrared spot across frames using a short history of matched areas, a smoothed
 * position and a prediction from SimpleLocationEstimation. The locator calls Verify each frame to
 * claim the area nearest the search centre within MinVerifyLength, then calls Update with the
 * chosen area or null. A prediction exists only after more than 15 areas have been recorded, and
 * until then Verify returns false. Twenty consecutive failed verifications, or a prediction that
 * leaves the screen, reset the spot.
 */
using evveNex.CALRAREX;
using System;
using System.Linq;
using o0.Geometry2D.Float;
using System.Collections.Generic;
using UnityEngine;
using InfraredMatch = evveNex.CALRAREX.InfraredLocate.InfraredMatch;
using Vector = UnityEngine.Vector2;
using Math = System.Math;
using ContinuousMatch = System.ValueTuple<evveNex.CALRAREX.PixelSpotArea, evveNex.CALRAREX.PixelSpotArea>;
namespace evveNex.CALRAREX
{
    public class InfraredSpot
    {
        /// <summary>
        /// Static, so all spots share it. A 640×480 camera gives (640 + 480) / 20 = 56. Until this
        /// is called the value is 240.
        /// </summary>
        public static void RefreshMinVerifyLength(o0.Geometry2D.Float.Vector cameraSize)
        {
            MinVerifyLength = (cameraSize.x + cameraSize.y) / 20;
        }
        private Vector? _predict;
        private InfraredMatch _Match;
        public bool Disappear;
        private int VerifyCount;
        /// <summary>
        /// Number of consecutive failed Verify calls, made while a prediction exists, that triggers
        /// Reset.
        /// </summary>
        private const int verifyLimit = 20 ;
        private List<PixelSpotArea> SpotList;
        private SimpleLocationEstimation LocationEstimation;
        private Vector? position;
        private ScreenMap ScreenMap;

        public InfraredSpot(ScreenMap screenMap, InfraredMatch match)
        {
            ScreenMap = screenMap;
            Match = match;
            SpotList = new List<PixelSpotArea>();
            Reset();
        }

        public static float MinVerifyLength = 240;

        public Vector? ScreenUV
        {
            get
            {
                if (position.HasValue)
                {
                    return ScreenMap.UVNormalized(position.Value);
                }
                return null;
            }
        }
        public Vector? CameraLocation
        {
            get
            {
                if (position.HasValue)
                {
                    return ScreenMap.TransformToCamera(position.Value);
                }
                return null;
            }
        }
        public Vector? Predict { get => _predict; set => _predict = value; }
        public InfraredMatch Match { get => _Match; private set => _Match = value; }

        public void Reset()
        {
            SpotList.Clear();
            LocationEstimation = new SimpleLocationEstimation(0.5f);
            position = null;
            Predict = null;
            Disappear = false;
            // The countdown restarts from the full limit.
            VerifyCount = verifyLimit;
        }
        public bool Verify(List<PixelSpotArea> areas, Dictionary<InfraredMatch, PixelSpotArea> matchedArea)
        {

            // Without a prediction the spot never claims an area, so a new spot only gets one when
            // the locator assigns it directly.
            if (!Predict.HasValue) return false;

            PixelSpotArea matchResult = null;
            float minDistance = float.MaxValue;
            // The search centre is halfway between the prediction and the newest area in SpotList.
            var average = (Predict.Value + SpotList.Last().Centroid) / 2;
            foreach (var area in areas)
            {
                float newDist = (area.Centroid - average).magnitude;
                // Only areas strictly inside the radius count, and the nearest of them wins.
                if (newDist < MinVerifyLength)
                {
                    if (newDist < minDistance)
                    {
                        matchResult = area;
                        minDistance = newDist;
                    }
                }
            }

            // 沒有區域位於驗證範圍內
            if (matchResult == null)
            {
                // Every match restores the count, so only consecutive misses reach 0.
                VerifyCount--;
                if (VerifyCount == 0)
                    Reset();

                return false;
            }
            else
            {
                // Writes under this spot's own key. It does not check whether the other spot
                // claimed the same area.
                matchedArea[Match] = matchResult;
                VerifyCount = verifyLimit;
                return true;
            }

        }
        public void Update(PixelSpotArea area)
        {
            if (area == null)
            {
                UpdatePredict();
                return;
            }

            Vector filter = LocationEstimation.Update(area.Centroid);
            // The position is 80% raw centroid and 20% filtered. For example, a centroid of (100,
            // 0) and a filter of (90, 0) give (98, 0).
            position = area.Centroid * 0.8f + filter * 0.2f;
            SpotList.Add(area);

            // The sixteenth area creates the first prediction. From then on the history stays at
            // 15 entries and the prediction follows the filter.
            if (SpotList.Count > 15)
            {
                Predict = filter;
                SpotList.RemoveAt(0);
            }
        }
        /// <summary>
        /// With no history nothing changes, and without a prediction the short history is dropped.
        /// Otherwise the spot moves to its prediction and feeds it back into the estimator,
        /// coasting until the prediction leaves the screen.
        /// </summary>
        private void UpdatePredict()
        {

            if (SpotList.Count == 0)
                return;
            if (!Predict.HasValue)
                Reset();
            else
            {
                if (ScreenMap.UVInScreen(Predict.Value) )
                {
                    position = Predict;
                    Vector filter = LocationEstimation.Update(Predict.Value);
                    Predict = filter;
                }
                else Reset();
            }
        }
    }
}
