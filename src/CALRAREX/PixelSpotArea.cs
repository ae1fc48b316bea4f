/*
 * Groups bright camera pixels into spot clusters and measures each cluster's centroid, radius and
 * summed brightness. Cluster first places precise points by testing a grid of 2-pixel cells,
 * starting, joining or merging clusters as each point touches them. It then attaches less precise
 * points to the nearest cluster whose 10-pixel grid covers them, and recomputes the radii. Each
 * cluster keeps its precise points in Pixels0, its extra points in Pixels1, and two sets of grid
 * cells marking the 3x3 block around every joined point. Centroid and Radius are cached on first
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using o0;
using o0.Num;
using UnityEngine;

namespace evveNex.CALRAREX
{
    /// <summary>
    /// 클러스터에 속한 픽셀과 그리드를 담는 클래스
    /// </summary>
    public class PixelSpotArea
    {
        /// <summary>
        /// On the first read this sums Pixels0 and divides by its count, then returns the cached
        /// value. It only recomputes while the cache is still (0,0), and Pixels1 never affects it.
        /// With an empty Pixels0 the 0/0 division yields NaN components.
        /// </summary>
        public Vector2 Centroid
        {
            get
            {
                if (centroid == default)
                {
                    foreach (var point in Pixels0)
                    {
                        centroid += point;
                    }
                    return centroid /= Pixels0.Count;
                }
                else return centroid;
            }
        }
        /// <summary>
        /// Computed from CalculateRadius while still 0. The setter lets Cluster store a recomputed
        /// value after bright points are added.
        /// </summary>
        public float Radius
        {
            get
            {
                if (radius == 0)
                    return radius = CalculateRadius();
                else
                    return radius;
            }
            set
            {
                radius = value;
            }
        }
        /// <summary>
        /// Splits the plane around Centroid into eight 45-degree slices and keeps the farthest
        /// pixel distance found in each slice, across Pixels0 and Pixels1, then averages the eight
        /// maxima. Slices with no pixels count as 0, so a spot reaching distance 4 in only two
        /// slices gets (4 + 4) / 8 = 1. The result is also stored in the cached radius.
        /// </summary>
        public float CalculateRadius()
        {
            const float sliceWidth = 360 / 8f;
            float[] sliceMax = new float[(int)Math.Ceiling(360 / sliceWidth)];

            foreach (var pos in Pixels0)
            {
                var delta = pos - Centroid;
                float size = delta.magnitude;
                // A pixel sitting on the centroid has no direction, so it goes to slice 0.
                int slice = size < 0.00001f ? 0 // center pos error
                    : (int)(delta.DegreeToXAxis() / sliceWidth); // floor
                if (slice > 7) slice = 0; // error 보정 value값이 270에서 360으로 , -0에서 -90으로 튄다.
                if (size > sliceMax[slice]) sliceMax[slice] = size;
            }

            // Pixels1 points feed the same slices, so an extra point widens a slice only when it
            // lies farther out than every precise point already there.
            foreach (var pos in Pixels1)
            {
                var delta = pos - Centroid;
                float size = delta.magnitude;
                int slice = size < 0.00001f ? 0 //center pos error
                    : (int)(delta.DegreeToXAxis() / sliceWidth); // floor
                if (slice > 7) slice = 0;
                if (size > sliceMax[slice]) sliceMax[slice] = size;
            }

            return radius = sliceMax.Mean();
        }

        /// <summary>
        /// 한 픽셀 간격의 제곱이 각 그리드이다. 값이 크면 참조 범위가 넓어지지만, 메모리를 적게 쓴다.
        /// </summary>
        public static int gridLength0 = 2;
        /// <summary>
        /// Cell size in pixels for grids1, the coarser grid that decides which bright points a
        /// cluster may take in.
        /// </summary>
        public static int gridLength1 = 10;

        Vector2 centroid = default;
        float radius = 0;
        public List<Vector2> Pixels0 = new List<Vector2>(1000); // 정확한 측정 포인트
        public List<Vector2> Pixels1 = new List<Vector2>(5000); // 부정확한 측정 포인트
        /// <summary>
        /// Cells of the 2-pixel grid marked by Join: each joined point's cell plus its eight
        /// neighbours. A later point counts as touching when its cell is next to any joined point's
        /// cell.
        /// </summary>
        HashSet<(int, int)> grids0 = new HashSet<(int, int)>();
        /// <summary>
        /// The same 3x3 marking on the 10-pixel grid, used only to admit bright points in Cluster.
        /// </summary>
        HashSet<(int, int)> grids1 = new HashSet<(int, int)>();

        /// <summary>
        /// Starts a cluster holding one precise point and marks the grid blocks around it.
        /// </summary>
        public PixelSpotArea(Vector2 location, (int gridX, int gridY) grid0, (int gridX, int gridY) grid1)
        {
            Join(location, grid0, grid1);
        }

        /// <summary>
        /// 여러 클러스터를 하나로 합친다.
        /// </summary>
        public PixelSpotArea(IList<PixelSpotArea> areas)
        {
            // Copies precise points and both grid sets from each area. Pixels1 is not copied,
            // which matches Cluster, where merging happens before any Pixels1 are added. The
            // centroid and radius of the new area start uncomputed.
            foreach (var area in areas)
            {
                Pixels0.AddRange(area.Pixels0);
                grids0.AddRange(area.grids0);
                grids1.AddRange(area.grids1);
            }
        }

        /// <summary>
        /// areaIncludeRadius 배열에서 a 벡터와 가장 가까운 Area 정보를 찾습니다.
        /// </summary>
        /// <param name="areaIncludeRadius">
        /// Vector2 : centroid, float : radius</param>
        public static int FindNearestSpotAreaIndex(Vector2 a, List<(Vector2, float)> areaIncludeRadius)
        {
            // Returns -1 for a null or empty list.
            if (areaIncludeRadius == null || areaIncludeRadius.Count == 0) return -1;

            int nearestIndex = 0;
            // Ranks areas by distance from a to the area's edge, which is centroid distance minus
            // radius. For example, a point 10 from an area of radius 8 scores 2 and beats a point
            // 5 from an area of radius 0. Scores go negative inside an area, and ties keep the
            // lower index.
            float min = Vector2.Distance(a, areaIncludeRadius[0].Item1) - areaIncludeRadius[0].Item2;
            for (int i = 1; i < areaIncludeRadius.Count; ++i)
            {
                float dist = Vector2.Distance(a, areaIncludeRadius[i].Item1) - areaIncludeRadius[i].Item2;
                if (dist < min)
                {
                    min = dist;
                    nearestIndex = i;
                }
            }

            return nearestIndex;
        }
        public static (int gridX, int gridY) GetGrid0(Vector2 v)
        {
            // Truncates each coordinate divided by the cell size, so (5,3) falls in cell (2,1) of
            // the 2-pixel grid.
            return ((int)(v.x / gridLength0), (int)(v.y / gridLength0));
        }
        public static (int gridX, int gridY) GetGrid1(Vector2 v)
        {
            return ((int)(v.x / gridLength1), (int)(v.y / gridLength1));
        }

        /// <summary>
        /// spotPoint를 그리드 단위로 클러스터링하고,
        /// brightPoint를 가장 가까운 클러스터에 포함시킨 뒤 클러스터 목록을 리턴합니다.
        /// </summary>
        public static List<PixelSpotArea> Cluster(List<Vector2> spotPoint, List<Vector2> brightPoint, Func<Vector2, bool> PointFilter = null)
        {
            var clusters = new List<PixelSpotArea>();

            // Every spot point is tested against every current cluster, so this pass makes about
            // points × clusters Include0 lookups.
            for (int i = 0; i < spotPoint.Count; ++i)
            {
                var point = spotPoint[i];
                if (PointFilter != null && !PointFilter(point)) continue;
                var grid = GetGrid0(point);

                // SortedList keeps the touching clusters ordered by their index in clusters, which
                // the merge branch relies on when it removes them.
                SortedList<int, PixelSpotArea> nearClusters = new SortedList<int, PixelSpotArea>();
                for (int j = 0; j < clusters.Count; ++j)
                {
                    var cluster = clusters[j];
                    if (cluster.Include0(grid)) nearClusters.Add(j, cluster);
                }

                if (nearClusters.Count == 0) // 참조할 그리드가 없을 경우
                {
                    clusters.Add(new PixelSpotArea(point, grid, GetGrid1(point)));
                }
                else if (nearClusters.Count == 1) // 참조할 그리드가 하나일 경우
                {
                    nearClusters.First().Value.Join(point, grid, GetGrid1(point));
                }
                else // 참조할 그리드가 두개 이상인 경우
                {
                    // Touching two or more clusters merges them into a new cluster, appended at
                    // the end and joined by the point. The originals are then removed from the
                    // highest index down, so the lower indices still name the right entries.
                    PixelSpotArea cluster = new PixelSpotArea(nearClusters.Values);
                    cluster.Join(point, grid, GetGrid1(point));
                    clusters.Add(cluster);
                    for (int j = nearClusters.Count - 1; j >= 0; --j)
                        clusters.RemoveAt(nearClusters.ElementAt(j).Key);
                }
            }


            // 클러스터가 없을 경우, 아래 확장 코드는 낭비다.
            if (clusters.Count == 0) return clusters;

            // 클러스터 센트로이드를 활용하여 가장 가까운 클러스터에 픽셀 포함
            // radius 만큼 확장하는 코드

            List<(Vector2, float)> areaIncludeRadius = new List<(Vector2, float)>();
            // Centroid and radius are computed here from precise points only, since no Pixels1
            // exist yet. This one snapshot is used for every bright point.
            foreach (var spot in clusters)
                areaIncludeRadius.Add((spot.Centroid, spot.Radius));

            // Each bright point goes only to its nearest cluster by edge distance, and only if its
            // 10-pixel cell is in that cluster's grids1 block; otherwise it is dropped.
            foreach (var point in brightPoint)
            {
                var index = FindNearestSpotAreaIndex(point, areaIncludeRadius);
                if (index < clusters.Count)
                {
                    var grid = GetGrid1(point);
                    if (clusters[index].Include1(grid)) clusters[index].Add(point);
                }
            }

            // Radii are recomputed now that Pixels1 may reach farther out. Centroids stay as
            // cached from the precise points.
            foreach (var clus in clusters)
                clus.Radius = clus.CalculateRadius();

            return clusters;
        }



        /// <summary>
        /// 주어진 그리드가 클러스터에 포함되는지 여부.
        /// </summary>
        public bool Include0((int gridX, int gridY) grid) => grids0.Contains(grid);
        /// <summary>
        /// Checks the coarse 10-pixel grid marks, which are used when admitting bright points.
        /// </summary>
        public bool Include1((int gridX, int gridY) grid) => grids1.Contains(grid);

        /// <summary>
        /// 클러스터에 주어진 정점을 가입시킴.
        /// </summary>
        public void Join(Vector2 point) => Join(point, GetGrid0(point), GetGrid1(point));
        /// <summary>
        /// Adds the point to Pixels0 and marks its cell and all eight neighbours in both grids;
        /// repeated cells collapse in the hash sets. The centroid and radius caches are not reset
        /// here.
        /// </summary>
        public void Join(Vector2 point, (int gridX, int gridY) grid0, (int gridX, int gridY) grid1)
        {
            Pixels0.Add(point);
            grids0.AddRange(new (int, int)[]{
                (grid0.gridX-1, grid0.gridY),
                (grid0.gridX+1, grid0.gridY),
                (grid0.gridX+1, grid0.gridY-1),
                (grid0.gridX-1, grid0.gridY+1),
                (grid0.gridX, grid0.gridY-1),
                (grid0.gridX, grid0.gridY+1),
                (grid0.gridX-1, grid0.gridY-1),
                (grid0.gridX+1, grid0.gridY+1),
                grid0});
            grids1.AddRange(new (int, int)[]{
                (grid1.gridX-1, grid1.gridY),
                (grid1.gridX+1, grid1.gridY),
                (grid1.gridX+1, grid1.gridY-1),
                (grid1.gridX-1, grid1.gridY+1),
                (grid1.gridX, grid1.gridY-1),
                (grid1.gridX, grid1.gridY+1),
                (grid1.gridX-1, grid1.gridY-1),
                (grid1.gridX+1, grid1.gridY+1),
                grid1});
        }
        /// <summary>
        /// Pixels1에 추가한다. 클러스터의 중심점 계산에서 제외되며, 가까운 Cluster를 확장시킬 목적.
        /// </summary>
        public void Add(Vector2 point)
        {
            // Bright points never touch the grid sets, so they cannot cause later points to join
            // this cluster.
            Pixels1.Add(point);
        }

        /// <summary>
        /// 중심점에서 Radius + outer_size 범위의 사각형 안에 있는 픽셀의 밝기 합을 반환
        /// 3픽셀 여유를 두고 탐색하며, 이는 몇몇 튀는 값이 계산에서 빠지게 되는것을 방지합니다.
        /// </summary>
        public float TotalBrightness(Color[] pixels, Func<int, int, int> Vector2ToIndex, int outer_size = 3)
        {
            // The scanned square spans centroid ± (Radius + outer_size), truncated to int, with
            // the max exclusive. A centroid at (50,50) with radius 5 and the default margin of 3
            // scans x and y from 42 to 57.
            float total = 0;

            (int minX, int minY) = (
                (int)(Centroid.x - Radius - outer_size),
                (int)(Centroid.y - Radius - outer_size));
            (int maxX, int maxY) = (
                (int)(Centroid.x + Radius + outer_size),
                (int)(Centroid.y + Radius + outer_size));

            // Columns run in parallel. Each column is summed privately and then added to total
            // under the shared InfraredLocate.Locker lock, so only one thread at a time writes
            // total.
            System.Threading.Tasks.Parallel.For(minX, maxX, x =>
            {
                int innerTotal = 0;
                for (int y = minY; y < maxY; ++y)
                {
                    int index = Vector2ToIndex(x, y);
                    int cBright = pixels[index].Brightness(64);
                    innerTotal += cBright;
                }
                lock (InfraredLocate.Locker)
                {
                    total += innerTotal;
                }
            });


            return total;
        }
    }
}
