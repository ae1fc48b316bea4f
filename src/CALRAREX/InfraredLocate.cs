/*
 * Finds infrared light spots in successive camera frames and keeps up to two tracked spots in
 * InfraredSpotBuffer. Each frame enters through InfraredUpdate, which saves the frame as the
 * template for the next one. With image differencing on, a coarse pass at an outlier-based
 * threshold runs first, then a fine pass in a square around the spot it found. With differencing
 * off, or once that spot is lost, a darkened brightness map is thresholded and its bright pixels
 * are clustered. The areas found are matched to the tracked spots through InfraredSpot.Verify and
 * then passed to InfraredSpot.Update. Threshold, UpdateCount, NoUpdate, ColorTemplate and TopSpot
 * carry over between frames.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using o0;
using o0.Geometry2D.Float;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using 욜;
using UnityEngine;
using Vector = UnityEngine.Vector2;
namespace evveNex.CALRAREX
{
    public class InfraredLocate
    {
        public static object Locker = new object();
        /// <summary>
        /// Bit flags, so SplitMatch can break a combined value into parts. Single flags also serve
        /// as dictionary keys that FindInfraredSpot maps to buffer slots.
        /// </summary>
        public enum InfraredMatch
        {
            /// <summary>
            /// Has no bits set, so SplitMatch returns an empty list for it and FindInfraredSpot
            /// returns null.
            /// </summary>
            Nomatch = 0,
            Match0 = 1 << 0,
            Match1 = 1 << 1,
        }
        /// <summary>
        /// Indices of Threshold: the high cut and the low cut.
        /// </summary>
        public enum ThresholdType
        {
            /// <summary>
            /// Pixels above this cut become cluster seeds in FindPixelSpot.
            /// </summary>
            brightness = 0,
            /// <summary>
            /// Pixels between the two cuts become cluster neighbours. This is the only cut
            /// FindClosestSpot applies.
            /// </summary>
            brightnessTop = 1,
        }
        /// <summary>
        /// Tests each single bit from Match0 upward until the bit exceeds the value. For example,
        /// Match0|Match1 (3) tests 1 and 2, stops at 4, and yields [Match0, Match1].
        /// </summary>
        private static List<InfraredMatch> SplitMatch(InfraredMatch matchType)
        {
            // 用另外一個 List 來收集已分解的旗標
            List<InfraredMatch> flags = new List<InfraredMatch>();

            // 從 00000001 開始，一個一個往左位移
            for (InfraredMatch flag = InfraredMatch.Match0; flag <= matchType; flag = (InfraredMatch)((int)flag << 1))
            {
                // 用 & 來判斷勾選了哪些出來
                if ((matchType & flag) != 0)
                {
                    flags.Add(flag);
                }
            }
            return flags;
        }

        /// <summary>
        /// Rebuilt on every frame from the difference image. On the first frame there is no
        /// template, so it holds the raw frame.
        /// </summary>
        public Texture2D CameraPixelsDiffTexture { get; private set; }

        /// <summary>
        /// When false, UpdatePixelsFull skips the coarse and fine passes and always uses the
        /// darkened whole-area search.
        /// </summary>
        public void SetUsingCameraImageDifference(bool useCameraImageDifference)
        {
            m_useCameraImageDifference = useCameraImageDifference;
        }
        public float GetHighlightLocateSize() => HighlightLocateSize;
        /// <summary>
        /// Side length of the square searched by the fine pass. Half of it extends on each side of
        /// the spot.
        /// </summary>
        public void SetHighlightLocateSize(float value)
        {
            HighlightLocateSize = value;
        }

        /// <summary>
        /// Slot 0 tracks Match0 and slot 1 tracks Match1. The array is created in FindPixelSpot,
        /// which every frame path reaches, so it stays null until the first InfraredUpdate.
        /// </summary>
        public InfraredSpot[] InfraredSpotBuffer;
        public InfraredSpot[] InfraredSpots => InfraredSpotBuffer;
        /// <summary>
        /// Indexing the buffer before the first frame throws NullReferenceException.
        /// </summary>
        public InfraredSpot InfraredSpotSingle => InfraredSpotBuffer[0];

        /// <summary>
        /// Replaced by each FindPixelSpot call. It is the same list that the two-spot matcher later
        /// sorts by radius.
        /// </summary>
        public List<PixelSpotArea> DebugAreas;

        private o0InfraredCameraHandler CameraHandler;
        private ScreenMap ScreenMap;
        private InfraredSpotSettings InfraredSpotSettings;
        /// <summary>
        /// Consulted only while ScreenMap is inactive, to skip pixels that lie outside the camera
        /// area.
        /// </summary>
        private IPixelCheaker ScreenPixelCheaker;

        /// <summary>
        /// Holds a reference to the previous frame's array, not a copy. If the caller changes that
        /// array in place, the next difference changes too.
        /// </summary>
        private Color[] ColorTemplate;
        /// <summary>
        /// Square around spot 0 used by the fine pass. It is default when no spot was located in
        /// this frame.
        /// </summary>
        private Rect ImageDiffRect;

        public bool bSinglePoint { get; private set; } = true;

        /// <summary>
        /// Grid stride used by FindPixelSpot. Coordinates are divided by it and multiplied back.
        /// With 2, an x range of 10..21 gives keys 5..9, which sample x = 10, 12, …, 18.
        /// </summary>
        private int SampleFrequency = 1;

        /// <summary>
        /// Number of verified frames, counted in UpdateCount, after which the matchers re-check
        /// which area is the main spot.
        /// </summary>
        private const int VerifyLimit = 10;

        /// <summary>
        /// Set when both spots verify to the same area. While it is set, the two-spot assignment is
        /// skipped and spot 1 is searched for near spot 0.
        /// </summary>
        private bool NoUpdate = false;
        /// <summary>
        /// Shared by the single-spot and two-spot matchers, and never cleared when verification
        /// fails.
        /// </summary>
        private int UpdateCount = 0;

        /// <summary>
        /// When it reports inactive, each UpdatePixels variant resets every spot after matching, so
        /// tracking survives only while it is active.
        /// </summary>
        private evveNex.UnityTool.UnityTimeChecker LostSpotTimer = new evveNex.UnityTool.UnityTimeChecker();

        public Vector CameraLocationOffset { get; private set; } = new Vector(0, 0);
        public Vector UVOffset { get; private set; } = new Vector(0, 0);
        /// <summary>
        /// Indexed by ThresholdType: the high cut is 0.7 and the low cut is 0.4 by default.
        /// </summary>
        private float[] Threshold = new float[] { 0.7f, 0.4f };
        private bool m_useCameraImageDifference = true;
        private float HighlightLocateSize = 20.0f;
        private OutlierRemoval OutlierRemover;
        /// <summary>
        /// Reused across calls and cleared at the start of each FindClosestSpot.
        /// </summary>
        private SortedSet<(Vector, float)> TopSpot;

        public InfraredLocate(o0InfraredCameraHandler cameraHandler, ScreenMap screenMap)
        {
            CameraHandler = cameraHandler;
            ScreenMap = screenMap;
            InfraredSpotSettings = cameraHandler.InfraredSpotSettings;
            // Default pixel checker. The second constructor accepts one from the caller instead.
            ScreenPixelCheaker = new PixelChecker();
            OutlierRemover = new OutlierRemoval(cameraHandler);
            Debug.Log(Lib.n.욜());
        }
        public InfraredLocate(o0InfraredCameraHandler cameraHandler, ScreenMap screenMap, IPixelCheaker screenPixelCheaker)
        {

            CameraHandler = cameraHandler;
            ScreenMap = screenMap;
            InfraredSpotSettings = cameraHandler.InfraredSpotSettings;
            ScreenPixelCheaker = screenPixelCheaker;
            OutlierRemover = new OutlierRemoval(cameraHandler);
            Debug.Log(Lib.n.욜());
        }
        /// <summary>
        /// Every frame must have the same length and layout as the last one, because the difference
        /// indexes ColorTemplate with the new frame's indices and ToTexture2D uses CameraWidth by
        /// CameraHeight.
        /// </summary>
        public InfraredSpot[] InfraredUpdate(Color[] cameraPixels) => UpdatePixelsFull(cameraPixels);
        /// <summary> The lighter the brightness, the smaller the number. The max = 0, the min = 1 </summary>
        public void SetBrightnessThreshold(float brightnessThreshold)
        {
            // An out-of-range value changes neither cut. The low cut is recomputed from the high
            // one. For example, 0.5 gives min(e^(0.75-1.8) ≈ 0.35, 0.5) = 0.35.
            if (brightnessThreshold < 0 || brightnessThreshold > 1) return;
            Threshold[(int)ThresholdType.brightness] = brightnessThreshold;
            // The min keeps the low cut at or below the high cut. A value of 1 gives e^-0.3 ≈
            // 0.74, and 0 gives min(0.165, 0) = 0.
            Threshold[(int)ThresholdType.brightnessTop] = (float)Math.Min(Math.Exp(1.5 * brightnessThreshold - 1.8), brightnessThreshold);
        }
        public float GetBrightnessThreshold()
        {
            return Threshold[(int)ThresholdType.brightness];
        }

        public void SetSinglePoint(bool value)
        {
            bSinglePoint = value;
        }
        public bool IsSinglePoint()
        {
            return bSinglePoint;
        }

        public void SetCameraLocationOffset(Vector value)
        {
            CameraLocationOffset = value;
        }
        public void SetUVOffset(Vector value)
        {
            UVOffset = value;
        }
        /// <summary>
        /// Besides returning the offset, this stores it in CameraLocationOffset or UVOffset.
        /// </summary>
        public Vector GetCenterOffset(Vector inputPoint, string type = "CameraLocation")
        {
            return UpdateOffsetValue(inputPoint, type);
        }
        public void ResetCenterOffset()
        {
            CameraLocationOffset = Vector.zero;
            UVOffset = Vector.zero;
        }
        private bool LostSpotTimerActive() => LostSpotTimer.IsActive();
        /// <summary>
        /// Only single flags map to a slot, so the dictionaries passed to Update must hold only
        /// Match0 or Match1 keys.
        /// </summary>
        private InfraredSpot FindInfraredSpot(InfraredMatch matchType)
        {
            switch (matchType)
            {
                case InfraredMatch.Match0:
                    return InfraredSpotBuffer[0];
                case InfraredMatch.Match1:
                    return InfraredSpotBuffer[1];
                default:
                    return null;
            }
        }

        private InfraredSpot[] UpdatePixelsFull(Color[] cameraPixels)
        {

            Color[] imageDifference;

            if (ColorTemplate != null)
            {
                imageDifference = new Color[cameraPixels.Length];
                // Each index is written only by its own iteration.
                Parallel.For(0, cameraPixels.Length, (id) =>
                {
                    imageDifference[id] = cameraPixels[id] - ColorTemplate[id];
                    // Unity's Color subtraction also subtracts alpha, which would give 0 for two
                    // opaque frames, so the current frame's alpha is copied back.
                    imageDifference[id].a = cameraPixels[id].a;
                });
            }
            else
            {
                imageDifference = cameraPixels;
            }

            // The template is replaced before the search runs, so the next frame is differenced
            // against this one whatever the search finds.
            ColorTemplate = cameraPixels;

            CameraPixelsDiffTexture = imageDifference.ToTexture2D(CameraHandler.CameraWidth, CameraHandler.CameraHeight);
            // With differencing, only the coarse pass sees the difference image. The fine pass and
            // the fallback work on the raw frame.
            if(m_useCameraImageDifference) return UpdatePixels(cameraPixels,imageDifference);
            return UpdatePixels(cameraPixels);

        }

        /// <summary>
        /// The second parameter receives the difference image. The coarse pass always uses
        /// single-spot matching, so bSinglePoint matters only in the fallback.
        /// </summary>
        private InfraredSpot[] UpdatePixels(Color[] realCameraPixels, Color[] cameraPixels)
        {

            float[] realCameraBrightness = Extension.ToBrightness(cameraPixels);
            // Search area: the mapped screen quad while ScreenMap is active, otherwise the whole
            // frame.
            Rect screenArea = ScreenMap.Active ? ScreenMap.QuadRect : new(0, 0, CameraHandler.CameraWidth, CameraHandler.CameraHeight);

            // 為全螢幕檢測隨機點，取最高的幾個光點
            OutlierRemover.DetectRandomHighestPoints(realCameraBrightness, screenArea);
            // 微調成離群值
            float outlierThreshold = OutlierRemover.GetConfidentOutlier();

            // Swapping the thresholds in place means both cuts equal outlierThreshold during this
            // call. They have to be put back before returning, or later frames would keep the
            // outlier level.
            float[] Threshold_buff = Threshold;
            // 紅外光源1 驗證範圍為整個螢幕 強制改成最高
            Threshold = new float[] { outlierThreshold, outlierThreshold };
            // 檢測紅外光源 1
            UpdatePixels(realCameraBrightness, screenArea);
            Threshold = Threshold_buff; // 還原回去

            // 先用當前找到的光源座標擴展出一個範圍

            if (InfraredSpotBuffer[0].CameraLocation is Vector _CameraLocation)
            {
                // For a spot at (5, 100) with size 20, the square runs from (0, 90) to (15, 110),
                // because the left edge is clamped at 0.
                float expandArea = HighlightLocateSize / 2;
                Vector from = new(Math.Max(_CameraLocation.x - expandArea, 0), Math.Max(_CameraLocation.y - expandArea, 0));
                Vector to = new(Math.Min(_CameraLocation.x + expandArea, CameraHandler.CameraWidth), Math.Min(_CameraLocation.y + expandArea, CameraHandler.CameraHeight));
                ImageDiffRect = Rect.MinMaxRect(from.x, from.y, to.x, to.y);

            }
            else ImageDiffRect = default;
            // ImageDiffRect holds only the square of this frame's spot, so this fallback runs
            // whenever the current spot is lost.
            if (ImageDiffRect == default)
            {
                // 原本的光源消失了 找是否有新的光源
                return UpdatePixels(realCameraPixels);
            }

            // 可能為既有光源 只尋找當前剛檢測到的光源附近 用更高的分辨率

            // 取高分辨率的亮度
            float[] highCameraBrightness = Extension.ToBrightness(realCameraPixels);
            // The fine pass reruns matching on the raw frame's brightness, limited to the square.
            return UpdatePixelsFine(highCameraBrightness, ImageDiffRect);
        }

        /// <summary> 更新找紅外光源的函式，暗化亮度偏移整個解析度模糊掉非光源。須搭配 realCameraPixels </summary>
        private InfraredSpot[] UpdatePixels(Color[] realCameraPixels)
        {
            // 暗化亮度偏移 整個解析度模糊掉非光源 只找亮跟非常亮的 會得到 LocalBrightnessMax 尋找區域內的亮度最大值
            float[] cameraBrightness = Extension.ToBrightnessAndDarken(realCameraPixels);

            // 找紅外光源的範圍 全畫面
            Rect screenArea = ScreenMap.Active ? ScreenMap.QuadRect : new Rect(0, 0, CameraHandler.CameraWidth, CameraHandler.CameraHeight);

            // 根據設定找單點或多點
            if (bSinglePoint) return UpdatePixels(cameraBrightness, screenArea);
            else return UpdatePixelsFull(cameraBrightness, screenArea);
        }

        /// <summary> 更新找紅外光源的函式 須搭配 realCameraPixels </summary>
        private InfraredSpot[] UpdatePixels(float[] cameraBrightness, Rect screenArea)
        {
            // 找符合閥值的區域
            List<PixelSpotArea> areas = FindPixelSpot(cameraBrightness, screenArea);
            // 更新光源
            InfraredSpot[] result = UpdatePixels(areas);

            // screen部分偵測不到光源 光源訊號皆失能
            if (!LostSpotTimerActive())
            {
                // The reset runs after Verify and Update, so it clears the history those calls
                // just built.
                foreach (var spot in result) spot.Reset();
            }

            return result;
        }

        /// <summary>
        /// Builds at most one area, the averaged brightest point. An empty list makes the matcher
        /// treat spot 0 as unseen in this frame.
        /// </summary>
        private InfraredSpot[] UpdatePixelsFine(float[] cameraBrightness, Rect screenArea)
        {
            //找最亮的點作為紅外線焦點
            List<PixelSpotArea> areas = new List<PixelSpotArea>();
            PixelSpotArea spot = FindClosestSpot(cameraBrightness, screenArea);
            if (spot != null)
            {
                areas.Add(spot);
            }
            InfraredSpot[] result = UpdatePixels(areas);

            if (!LostSpotTimerActive())
            {
                foreach (var item in result) item.Reset();
            }

            return result;
        }

        /// <summary>
        /// Two-spot counterpart of the single-spot search. It is reached only from the fallback
        /// when bSinglePoint is false.
        /// </summary>
        private InfraredSpot[] UpdatePixelsFull(float[] cameraBrightness, Rect screenArea)
        {
            // 找符合閥值的區域
            List<PixelSpotArea> areas = FindPixelSpot(cameraBrightness, screenArea);
            // 更新兩個光源
            InfraredSpot[] result = UpdatePixelsFull(areas);

            if (!LostSpotTimerActive())
            {
                foreach (var spot in result) spot.Reset();
            }

            return result;
        }
        /// <summary>
        /// Keeps the topCount brightest in-screen pixels above the low cut and returns their
        /// unweighted mean screen position. A 20×20 square gives topCount = (20 + 20) × 1.5 = 60.
        /// Every pixel is visited, and SampleFrequency is ignored.
        /// </summary>
        private PixelSpotArea FindClosestSpot(float[] pixel, Rect structArea)
        {
            // 在區域內找 TopSpot

            int topCount = (int)((structArea.width + structArea.height) * 1.5f);

            (int, int) keyStart = ((int)structArea.min.x, (int)structArea.min.y), keyEnd = ((int)structArea.max.x, (int)structArea.max.y);

            // Ordered by brightness, then by position, so points of equal brightness are all kept.
            if (TopSpot == null) TopSpot = new SortedSet<(Vector, float)>(Comparer<(Vector, float)>.Create((x, y) => (x.Item2, x.Item1.x, x.Item1.y).CompareTo((y.Item2, y.Item1.x, y.Item1.y))));
            TopSpot.Clear();

            // Columns run in parallel, so every access to TopSpot takes a lock on it.
            Parallel.For(keyStart.Item1, keyEnd.Item1, (x) =>
            {
                for (var y = keyStart.Item2; y < keyEnd.Item2; y++)
                {
                    var unSampleCoord = new Vector(x, y);
                    // 2d index to 1d index
                    var oneIndex = CameraHandler.CoordToIndex(x, y);
                    // 讀取根據紅外線強度激化的亮度
                    float brightness = pixel[oneIndex];
                    // 最小閥值的點 才作為光源來源
                    if (brightness > Threshold[(int)ThresholdType.brightnessTop])
                    {
                        // 光源檢測到的點 原始解析度
                        var screenPoint = ScreenMap.TransformToScreen(unSampleCoord);
                        if (ScreenMap.UVInScreen(screenPoint))
                        {
                            // 將最高的n=topCount個點加入優先隊列
                            lock (TopSpot)
                            {
                                // A full set admits a point only if it is strictly brighter than
                                // the current minimum, and the minimum is then dropped. The count
                                // therefore never exceeds topCount.
                                if (TopSpot.Count < topCount)
                                {
                                    TopSpot.Add((screenPoint, brightness));
                                }
                                else if (brightness > TopSpot.Min.Item2)
                                {
                                    TopSpot.Remove(TopSpot.Min);
                                    TopSpot.Add((screenPoint, brightness));
                                }
                            }
                        }
                    }
                }
            });

            // Null when no pixel passed, so the caller adds no area.
            if (TopSpot.Count == 0) return null;

            Vector average = default;
            foreach (var (v, s) in TopSpot) average += v;
            var coreAverage = average / TopSpot.Count;

            return new PixelSpotArea(coreAverage, PixelSpotArea.GetGrid0(coreAverage), PixelSpotArea.GetGrid1(coreAverage));

        }

        /// <summary>
        /// Splits sampled pixels into seeds above the high cut and neighbours between the two cuts.
        /// It then maps both to screen coordinates, keeps those inside the screen, and clusters
        /// them. Without any seed it returns an empty list even if neighbours exist.
        /// </summary>
        private List<PixelSpotArea> FindPixelSpot(float[] pixel, Rect structArea)
        {
            if (InfraredSpotBuffer == null)
            {
                // Lazy creation: slot 0 is bound to Match0 and slot 1 to Match1.
                InfraredSpotBuffer = new InfraredSpot[]
                {
                    new InfraredSpot(ScreenMap, InfraredMatch.Match0),
                    new InfraredSpot(ScreenMap, InfraredMatch.Match1)
                };
            }

            (int, int) keyStart = ((int)structArea.min.x / SampleFrequency, (int)structArea.min.y / SampleFrequency),
                keyEnd = ((int)structArea.max.x / SampleFrequency, (int)structArea.max.y / SampleFrequency);

            // 在 keyStart 到 keyEnd 範圍內 check pixel 超過閥值的點分出來
            List<Vector> maxPoint = new List<Vector>(200);
            List<Vector> pointList = new List<Vector>(1000);
            Parallel.For(keyStart.Item1, keyEnd.Item1, (x) =>
            {
                // Each column gathers its points locally and merges them once, so the lists' order
                // across columns varies from run to run.
                var yMaxPoint = new List<Vector>(keyEnd.Item2 - keyStart.Item2);
                var yPointList = new List<Vector>(keyEnd.Item2 - keyStart.Item2);
                for (var y = keyStart.Item2; y < keyEnd.Item2; y++)
                {
                    int _x = x * SampleFrequency, _y = y * SampleFrequency;
                    // The checker is applied only while ScreenMap is inactive. An active map is
                    // filtered by UVInScreen after the transform instead.
                    if (!ScreenMap.Active && ScreenPixelCheaker.OutArea2D(new o0.Geometry2D.Float.Vector(_x,_y), CameraHandler.CameraSize))
                    {
                        continue;
                    }
                    var id = CameraHandler.CoordToIndex(_x, _y);
                    float brightness = pixel[id];
                    if (brightness > Threshold[(int)ThresholdType.brightness])
                    {
                        yMaxPoint.Add(new Vector(_x, _y));
                    }
                    else if (brightness > Threshold[(int)ThresholdType.brightnessTop])
                    {
                        yPointList.Add(new Vector(_x, _y));
                    }
                }
                // This one lock guards both shared lists.
                lock (maxPoint)
                {
                    maxPoint.AddRange(yMaxPoint);
                    pointList.AddRange(yPointList);
                }
            });
            // Each element is replaced at its own index, converting camera pixels to screen
            // coordinates.
            Parallel.For(0, maxPoint.Count, (id) => maxPoint[id] = ScreenMap.TransformToScreen(maxPoint[id]));
            Parallel.For(0, pointList.Count, (id) => pointList[id] = ScreenMap.TransformToScreen(pointList[id]));

            List<Vector> maxPointInScreen = new List<Vector>(maxPoint.Count);
            List<Vector> pointListInScreen = new List<Vector>(maxPoint.Count);
            foreach (var point in maxPoint)
            {
                if (ScreenMap.UVInScreen(point)) maxPointInScreen.Add(point);
            }
            foreach (var point in pointList)
            {
                if (ScreenMap.UVInScreen(point)) pointListInScreen.Add(point);
            }
            maxPoint = maxPointInScreen;
            pointList = pointListInScreen;
            if (maxPoint.Count > 0)
            {
                var clusters = PixelSpotArea.Cluster(maxPoint, pointList, ScreenMap.UVInScreen);

                DebugAreas = clusters;
                return clusters;
            }
            else
            {
                DebugAreas = new List<PixelSpotArea>();
                return DebugAreas;
            }
        }
        /// <summary>
        /// Scores each point as its distance minus its float weight, and returns the lowest score's
        /// index. For example, distance 10 with weight 4 (score 6) beats distance 7 with weight 0
        /// (score 7). Ties keep the earlier index, and null or empty input gives -1.
        /// </summary>
        private int FindClosestPoint(Vector p, List<(Vector, float)> points)
        {
            if (points == null || points.Count == 0)
                return -1;

            int bestIndex = 0;
            float minDist = Vector2.Distance(p, points[0].Item1) - points[0].Item2;

            // 逐一比較剩下的點 (i = 1 開始)
            for (int i = 1; i < points.Count; i++)
            {
                float dist = Vector2.Distance(p, points[i].Item1) - points[i].Item2;
                if (dist < minDist)
                {
                    minDist = dist;
                    bestIndex = i;
                }
            }

            return bestIndex;
        }
        /// <summary>
        /// Single-spot matching: spot 1 is reset on every call, and only Match0 is in the
        /// dictionary, so only spot 0 is updated.
        /// </summary>
        private InfraredSpot[] UpdatePixels(List<PixelSpotArea> spotAreas)
        {
            InfraredSpotBuffer[1].Reset();

            Dictionary<InfraredMatch, PixelSpotArea> matchFinalDict = new()
            {
                {InfraredMatch.Match0,null },
            };

            // On success, Verify writes spot 0's nearest area into matchFinalDict.
            bool current0VerifyResult = InfraredSpotBuffer[0].Verify(spotAreas, matchFinalDict);


            if (current0VerifyResult)
            {
                UpdateCount++;
                // Each time the shared counter reaches VerifyLimit, the verified area is compared
                // with the result of the radius-based o0.o0.Max call. When they differ, spot 0 is
                // reset, and the Update below then restarts its history from the verified area.
                if (UpdateCount >= VerifyLimit)
                {
                    var max = o0.o0.Max(spotAreas, (a, b) => a.Radius.CompareTo(b.Radius));
                    UpdateCount = 0;

                    if (matchFinalDict[InfraredMatch.Match0] != max)
                    {
                        InfraredSpots[0].Reset();
                    }
                }
            }
            else
            {
                // With no areas, the entry stays null and Update makes spot 0 coast on its
                // prediction.
                if (spotAreas.Count > 0)
                {
                    matchFinalDict[InfraredMatch.Match0] = o0.o0.Max(spotAreas, (a, b) => a.Radius.CompareTo(b.Radius));
                }
            }
            foreach (var kyv in matchFinalDict)
            {
                FindInfraredSpot(kyv.Key).Update(kyv.Value);
            }
            return InfraredSpotBuffer;
        }
        /// <summary>
        /// Two-spot matching. Both spots verify independently, so both can claim the same area, and
        /// the cases below sort that out.
        /// </summary>
        private InfraredSpot[] UpdatePixelsFull(List<PixelSpotArea> spotAreas)
        {
            Dictionary<InfraredMatch, PixelSpotArea> matchFinalDict = new Dictionary<InfraredMatch, PixelSpotArea>()
            {
                {InfraredMatch.Match0,null },
                {InfraredMatch.Match1,null }
            };

            bool current0VerifyResult = InfraredSpotBuffer[0].Verify(spotAreas, matchFinalDict);
            bool current1VerifyResult = InfraredSpotBuffer[1].Verify(spotAreas, matchFinalDict);

            if (!NoUpdate)
            {
                if (!current0VerifyResult && !current1VerifyResult)
                {
                    // A single unclaimed area goes to whichever spot alone has a prediction.
                    // Otherwise it goes to Match0 if its radius exceeds RadiusThreshold, and to
                    // Match1 if not.
                    if (spotAreas.Count == 1)
                    {
                        if (InfraredSpotBuffer[0].Predict != null &&
                            InfraredSpotBuffer[1].Predict == null)
                        {
                            matchFinalDict[InfraredMatch.Match0] = spotAreas[0];
                        }
                        else if (InfraredSpotBuffer[1].Predict != null &&
                            InfraredSpotBuffer[0].Predict == null)
                        {
                            matchFinalDict[InfraredMatch.Match1] = spotAreas[0];
                        }
                        else
                        {
                            if (spotAreas[0].Radius > InfraredSpotSettings.RadiusThreshold)
                            {
                                matchFinalDict[InfraredMatch.Match0] = spotAreas[0];
                            }
                            else
                            {
                                matchFinalDict[InfraredMatch.Match1] = spotAreas[0];
                            }
                        }
                    }
                    else if (spotAreas.Count > 1)
                    {
                        // Sorting changes the caller's list, which is also DebugAreas. The largest
                        // area goes to Match0 and the second largest to Match1.
                        spotAreas.Sort((a, b) => b.Radius.CompareTo(a.Radius));
                        matchFinalDict[InfraredMatch.Match0] = spotAreas[0];
                        matchFinalDict[InfraredMatch.Match1] = spotAreas[1];
                    }
                }
                else
                {
                    PixelSpotArea match = null;
                    PixelSpotArea noMatch = null;
                    InfraredMatch noMatchPoint = InfraredMatch.Nomatch;
                    // Exactly one spot verified. The other spot gets the largest area that differs
                    // from the verified one, or null if there is none.
                    if (!current0VerifyResult)
                    {
                        match = matchFinalDict[InfraredMatch.Match1];
                        noMatchPoint = InfraredMatch.Match0;
                    }
                    else if (!current1VerifyResult)
                    {
                        match = matchFinalDict[InfraredMatch.Match0];
                        noMatchPoint = InfraredMatch.Match1;
                    }
                    if (noMatchPoint != InfraredMatch.Nomatch)
                    {
                        spotAreas.Sort((a, b) => b.Radius.CompareTo(a.Radius));
                        foreach (var item in spotAreas)
                        {
                            if (item != match)
                            {
                                noMatch = item;
                                break;
                            }
                        }
                        matchFinalDict[noMatchPoint] = noMatch;
                    }
                    else
                    {
                        // Both spots verified to the same area, so the pair is flagged for the
                        // search further down.
                        if (matchFinalDict[InfraredMatch.Match0] == matchFinalDict[InfraredMatch.Match1])
                        {
                            NoUpdate = true;
                        }
                        else
                        {
                            UpdateCount++;
                            if (UpdateCount >= VerifyLimit)
                            {
                                // Radii 6 and 10 give a mean of 8. If Match0's radius (6) is below
                                // it, both spots are reset, and Update then restarts them from
                                // their areas.
                                var averageR = (matchFinalDict[InfraredMatch.Match0].Radius + matchFinalDict[InfraredMatch.Match1].Radius) / 2f;
                                InfraredSpotSettings.UpdateThreshold(averageR);
                                UpdateCount = 0;

                                if (matchFinalDict[InfraredMatch.Match0].Radius < averageR)
                                {
                                    InfraredSpotBuffer[0].Reset();
                                    InfraredSpotBuffer[1].Reset();
                                }
                            }
                        }
                    }
                }
            }
            // Can run in the same frame that set the flag. Spot 1 takes the other area nearest to
            // spot 0's area, if one exists.
            if (NoUpdate)
            {
                if (current0VerifyResult)
                {
                    var matchResult = matchFinalDict[InfraredMatch.Match0];
                    (PixelSpotArea BestSpot, float dist) bestSpot = (null, float.MaxValue);

                    foreach (var item in spotAreas)
                    {
                        if (item != matchResult)
                        {
                            float newDist = (item.Centroid - matchResult.Centroid).magnitude;
                            if (newDist < bestSpot.dist)
                            {
                                bestSpot = (item, newDist);
                            }
                        }
                    }
                    if (bestSpot.BestSpot != null)
                    {
                        matchFinalDict[InfraredMatch.Match1] = bestSpot.BestSpot;
                        InfraredSpotBuffer[1].Disappear = false;
                        NoUpdate = false;
                    }
                    else
                    {
                        // If spot 1's prediction lies more than half of spot 0's radius away from
                        // spot 0, spot 1 is marked as gone.
                        if (InfraredSpotBuffer[1].Predict.HasValue && (InfraredSpotBuffer[1].Predict.Value - matchResult.Centroid).magnitude > matchResult.Radius / 2)
                            InfraredSpotBuffer[1].Disappear = true;

                        // A gone spot, or one without a prediction, follows spot 0's area.
                        // Otherwise it gets null and coasts.
                        if (InfraredSpotBuffer[1].Predict == null || InfraredSpotBuffer[1].Disappear)
                        {
                            matchFinalDict[InfraredMatch.Match1] = matchResult;
                            InfraredSpotBuffer[1].Predict = null;
                        }
                        else
                        {
                            matchFinalDict[InfraredMatch.Match1] = null;
                        }
                    }
                }
                else if (!current1VerifyResult)
                {
                    NoUpdate = false;
                }
            }
            foreach (var kyv in matchFinalDict) FindInfraredSpot(kyv.Key).Update(kyv.Value);
            return InfraredSpotBuffer;
        }

        /// <summary>
        /// If type equals the value returned by Lib.n.욽(), the offset is measured in camera space
        /// from the screen centre. Otherwise it is measured in UV space from (0.5, 0.5), so an
        /// input of (0.6, 0.45) gives (0.1, -0.05).
        /// </summary>
        private Vector UpdateOffsetValue(Vector offsetValue, string type = "CameraLocation")
        {
            if (type == Lib.n.욽())
            {
                CameraLocationOffset = offsetValue - ScreenMap.TransformToCamera(new Vector(0.5f, 0.5f) * ScreenMap.UVSize);
                return CameraLocationOffset;
            }

            UVOffset = offsetValue - new Vector(0.5f, 0.5f);
            return UVOffset;
        }

        /// <summary>
        /// Box average over a radius×radius window. Integer division makes radius 3 cover offsets
        /// -1..1, which is 9 cells. Indices outside the array are skipped, but the divisor stays
        /// radius², so windows at the edges average lower.
        /// </summary>
        private float Filter(int[] pixel, (int, int) point, int radius = 3)
        {
            float result = 0;
            for (int x = point.Item1 - radius / 2; x <= point.Item1 + radius / 2; x++)
            {
                for (int y = point.Item2 - radius / 2; y <= point.Item2 + radius / 2; y++)
                {
                    int index = CameraHandler.CoordToIndex(x, y);
                    if (index > 0 && index < pixel.Length)
                        result += pixel[index];
                }
            }
            return result / (radius * radius);
        }
    }
}
