/*
 * Checks the hull, Delaunay and Voronoi code against geometric facts rather than stored answers,
 * with points from a generator seeded with 7. xUnit builds a new class instance for each test, so
 * every test starts from the same seed and sees the same points on every run. The two Delaunay
 * tests share one checker for two and three dimensions.
 */
using System;
using System.Linq;
using HullDelaunayVoronoi.Delaunay;
using HullDelaunayVoronoi.Hull;
using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Voronoi;
using UnityEngine;
using Voronoi;
using Xunit;

namespace Tests
{
    public class GeometryTests
    {
        System.Random rnd = new System.Random(7);
        float R(float scale) { return (float)rnd.NextDouble() * scale; }

        static double Det(double[][] m)
        {
            // Laplace expansion along the first row; the sign term is +1 for even columns and -1
            // for odd, so [[a,b],[c,d]] gives a*d - b*c.
            return m.Length == 1 ? m[0][0] : Enumerable.Range(0, m.Length)
                .Sum(j => (1 - j % 2 * 2) * m[0][j] * Det(m.Skip(1).Select(r => r.Where((x, k) => k != j).ToArray()).ToArray()));
        }

        // Points in the corner simplex of side 4: corners on each cell's sphere, none inside it, volumes add up.
        void AssertDelaunay<V>(IDelaunayTriangulation<V> delaunay, int dim) where V : class, IVertex, new()
        {
            // Random coordinates lie in [0.1, 3.7) and a point is kept only if their sum is under
            // 3.8; then come the dim+1 corners, c = 0 giving the origin and c = k+1 giving 4 on
            // axis k.
            var points = Enumerable.Range(0, 200).Select(i => Enumerable.Range(0, dim).Select(k => R(3.6f) + 0.1f).ToArray())
                .Where(p => p.Sum() < 3.8f).Concat(Enumerable.Range(0, dim + 1).Select(c => Enumerable.Range(0, dim).Select(k => k == c - 1 ? 4f : 0).ToArray()))
                .Select(p => new V { Position = p }).ToList();
            delaunay.Generate(points);
            // The factorial covers only dim 2 and 3; the corner simplex then has volume 16/2 = 8
            // in the plane and 64/6 ≈ 10.667 in space.
            double volume = 0, factorial = dim == 2 ? 2 : 6;
            foreach (var cell in delaunay.Cells) {
                var v = cell.Simplex.Vertices;
                float tolerance = 5e-3f * (1 + cell.Radius);
                Assert.All(v, p => Assert.Equal(cell.Radius, p.Distance(cell.CircumCenter), tolerance));
                Assert.DoesNotContain(points, p => p.Distance(cell.CircumCenter) < cell.Radius - tolerance);
                volume += Math.Abs(Det(v.Skip(1).Select(p => p.Position.Select((x, k) => (double)x - v[0].Position[k]).ToArray()).ToArray())) / factorial;
            }
            Assert.Equal(Math.Pow(4, dim) / factorial, volume, 1e-3);
        }

        [Fact]
        public void Delaunay2CellsAreEmptyCirclesTilingTheHull() { AssertDelaunay(new DelaunayTriangulation2(), 2); }

        [Fact]
        public void Delaunay3CellsAreEmptySpheresFillingTheHull() { AssertDelaunay(new DelaunayTriangulation3(), 3); }

        [Fact]
        public void HullOfCubeHasItsCornersAndTwelveLinkedFaces()
        {
            // Indices 0, 6, …, 42 map their bits to the eight cube corners, i = 42 giving (1,1,1);
            // the other 40 points lie inside, in [0.05, 0.95).
            var points = Enumerable.Range(0, 48).Select(i => i % 6 == 0 ? new Vertex3(i / 6 & 1, i / 12 & 1, i / 24) : new Vertex3(R(.9f) + .05f, R(.9f) + .05f, R(.9f) + .05f)).ToList();
            var hull = new ConvexHull<Vertex3>(3);
            hull.Generate(points);
            Assert.Equal(8, hull.Vertices.Count);
            Assert.All(hull.Vertices, v => Assert.All(v.Position, x => Assert.True(x == 0 || x == 1)));
            Assert.Equal(12, hull.Simplexs.Count);
            foreach (var face in hull.Simplexs) {
                Assert.Equal(1, Math.Sqrt(face.Normal.Sum(n => n * n)), 1e-5);
                // Adjacent[j] must be the face across from vertex j: it shares the other two
                // vertices, lacks Vertices[j] and links back.
                Assert.All(face.Adjacent, (a, j) => Assert.True(a.Adjacent.Contains(face) && a.Vertices.Intersect(face.Vertices).Count() == 2 && !a.Vertices.Contains(face.Vertices[j])));
            }
            Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, hull.Centroid);
            Assert.All(points, p => Assert.True(hull.Contains(p)));
            Assert.False(hull.Contains(new Vertex3(1.01f, 0.5f, 0.5f)));
            // Flattened onto z = 0, the points span no volume, and the hull must then have no
            // faces.
            hull.Generate(points.Select(p => new Vertex3(p.X, p.Y, 0)).ToList());
            Assert.Empty(hull.Simplexs);
        }

        [Fact]
        public void VoronoiRegionsCloseAroundInnerVertices()
        {
            var points = Enumerable.Range(0, 100).Select(i => new Vertex2(R(10), R(10))).ToList();
            var mesh = new VoronoiMesh2();
            mesh.Generate(points);
            Assert.Equal(points.Count, mesh.Regions.Count);
            // Each triangle is counted in the regions of its three corners.
            Assert.Equal(mesh.Cells.Count * 3, mesh.Regions.Sum(r => r.Cells.Count));
            int closed = 0;
            foreach (var region in mesh.Regions) {
                Assert.All(region.Edges, e => Assert.True(region.Cells.Contains(e.From) && region.Cells.Contains(e.To)
                    && e.From.Simplex.Vertices.Intersect(e.To.Simplex.Vertices).Count() == 2));
                var shared = region.Cells.Select(c => c.Simplex.Vertices.AsEnumerable()).Aggregate((a, b) => a.Intersect(b)).ToList();
                // The vertex shared by all of a region's cells is its site; only sites within 3 of
                // (5,5) are checked, and there each cell must touch exactly two edges, closing the
                // ring.
                if (shared.Count == 1 && Math.Abs(shared[0].X - 5) < 3 && Math.Abs(shared[0].Y - 5) < 3) {
                    Assert.All(region.Cells, c => Assert.Equal(2, region.Edges.Count(e => e.From == c || e.To == c)));
                    closed++;
                }
            }
            Assert.True(closed > 20);
        }

        [Fact]
        public void VoronoiShapesAreClosedCellsWithMutualNeighbours()
        {
            var seeds = Enumerable.Range(0, 500).Select(i => new Vertex2(R(20) - 10, R(20) - 10)).ToList();
            var voronoi = new VoronoiShapes(seeds, 10, 1);
            var shapes = voronoi.GetShapes();
            foreach (var shape in shapes) {
                var line = shape.GetLine();
                Func<Vector2, Vector2, Vector2, float> cross = (a, b, c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
                // Each consecutive turn of the outline and each edge taken against the centre must
                // share one sign within 1e-4: a convex outline wound one way with its seed inside.
                var turns = line.Select((p, i) => cross(p, line[(i + 1) % line.Count], line[(i + 2) % line.Count]))
                    .Concat(line.Select((p, i) => cross(p, line[(i + 1) % line.Count], shape.GetCenter())));
                Assert.True(turns.All(t => t > -1e-4f) || turns.All(t => t < 1e-4f));
                Assert.Contains(voronoi.GetVertices(), v => v.X == shape.GetCenter().x && v.Y == shape.GetCenter().y);
                Assert.Contains(shape, shape.GetNeighbours());
                Assert.All(shape.GetNeighbours(), n => Assert.Contains(shape, n.GetNeighbours()));
                // To the map generators, a border cell has an outline edge no other shape has.
                bool inner = line.Select((p, i) => shapes.Count(s => s.GetLine().Contains(p) && s.GetLine().Contains(line[(i + 1) % line.Count]))).All(n => n == 2);
                // A shape lists itself among its neighbours, so an inner hexagon has 6 outline
                // points and 7 neighbours, while a border shape must fail the strict less-than.
                Assert.Equal(inner, line.Count < shape.GetNeighbours().Count);
            }
            Assert.True(shapes.Count(s => s.GetLine().Count < s.GetNeighbours().Count) > 150);
        }
    }
}
