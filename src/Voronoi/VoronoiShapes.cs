/*
 * Turns seed points into bounded, ordered Voronoi polygons using the HullDelaunayVoronoi library.
 * The constructor builds the diagram, then three times reseeds it from each kept cell's middle and
 * rebuilds, and finally links neighbouring shapes. Every build runs through CreateLines, which
 * drops regions with a corner outside the bounds and walks each remaining region's edges into an
 * ordered corner list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using HullDelaunayVoronoi.Delaunay;
using HullDelaunayVoronoi.Voronoi;
using HullDelaunayVoronoi.Primitives;

namespace Voronoi {
    public class VoronoiShapes {
        private VoronoiMesh2 _voronoi;
        private List<Vertex2> _vertices;
        private List<VoronoiShape> _shapes;
        private float _size;
        private float _ratio;

        /// <summary>
        /// size is the half-height and size times ratio the half-width of the rectangle that cells
        /// must fit inside.
        /// </summary>
        public VoronoiShapes (List<Vertex2> vertices, float size, float ratio) {
            _size = size;
            _ratio = ratio;
            _vertices = vertices;

            GenerateVoronoi();
            // Only kept cells yield a new seed, so the seed count can shrink on each pass.
            Relax();
            Relax();
            Relax();
            // Runs after the last rebuild, since each rebuild creates new shape objects.
            FindNeighbours();
        }

        private void FindNeighbours () {
            foreach (VoronoiShape vs in _shapes)
                vs.FindNeighbours(_shapes);
        }

        private void GenerateVoronoi () {
            _voronoi = new VoronoiMesh2();
            _voronoi.Generate(_vertices, true, false);

            CreateLines();
        }

        private void Relax () {
            List<Vertex2> vertices = new List<Vertex2>();

            foreach (VoronoiShape vs in _shapes) {
                Vector2 mid = vs.GetMiddle();
                vertices.Add(new Vertex2(mid.x, mid.y));
            }

            _vertices = vertices;
            GenerateVoronoi();
        }

        private void CreateLines () {
            _shapes = new List<VoronoiShape>();

            foreach (VoronoiRegion<Vertex2> region in _voronoi.Regions) {
                // Symmetric adjacency between corner points, where each corner is a Delaunay
                // circumcenter, with no duplicate links.
                Dictionary<Vector2, List<Vector2>> connections = new Dictionary<Vector2, List<Vector2>>();
                Vector2 start = Vector2.zero;
                bool inBound = true;

                // A single corner outside InBound discards the whole region.
                foreach (DelaunayCell<Vertex2> d in region.Cells) {
                    if (!InBound(d.CircumCenter))
                        inBound = false;
                }

                if (inBound) {
                    foreach (VoronoiEdge<Vertex2> edge in region.Edges) {
                        Vector2 c0 = new Vector2(edge.From.CircumCenter.X, edge.From.CircumCenter.Y);
                        Vector2 c1 = new Vector2(edge.To.CircumCenter.X, edge.To.CircumCenter.Y);

                        if (!connections.ContainsKey(c0))
                            connections.Add(c0, new List<Vector2>());
                        if (!connections[c0].Contains(c1))
                            connections[c0].Add(c1);

                        if (!connections.ContainsKey(c1))
                            connections.Add(c1, new List<Vector2>());
                        if (!connections[c1].Contains(c0))
                            connections[c1].Add(c0);

                        start = c1;
                    }
                    VoronoiShape voronoiShape = Connections2Line(connections, start);
                    if (voronoiShape != null) {
                        voronoiShape.FindCenter(_vertices);
                        _shapes.Add(voronoiShape);
                    }
                }
            }
        }

        /// <summary>
        /// Bounds are inclusive: with size 10 and ratio 1.5, (15, -10) passes but (15.1, 0) fails.
        /// </summary>
        private bool InBound (Vertex2 v) {
            if (v.X < -_size * _ratio|| v.X > _size * _ratio) {
                return false;
            }
            if (v.Y < -_size || v.Y > _size) {
                return false;
            }
            return true;
        }

        private VoronoiShape Connections2Line (Dictionary<Vector2, List<Vector2>> connections, Vector2 start) {
            if (connections.Keys.Count < 3)
                return null;
            List<Vector2> ordered = new List<Vector2>();
            ordered.Add(start);
            Vector2 current = start;
            int tries = 0;
            bool found = false;

            // Greedy walk to the first unvisited neighbour; for a triangle A, B, C it adds B, then
            // C, and at C sees start A with tries at 2, which sets found, while the tries > 1
            // check keeps the second corner from closing back to start early.
            do {
                foreach (Vector2 v in connections[current]) {
                    if (!ordered.Contains(v)) {
                        ordered.Add(v);
                        current = v;
                        break;
                    } else if (v == start && tries > 1) {
                        found = true;
                    }
                }
                tries ++;
            } while (!found && tries <= 20);
            // A polygon with n corners closes when tries reaches n, so polygons with more than 20
            // corners, or walks that stall, return null.
            if (tries > 20)
                return null;

            return new VoronoiShape(ordered);
        }

        public List<VoronoiShape> GetShapes () {
            return _shapes;
        }

        /// <summary>
        /// Returns the seeds of the last rebuild, which are cell middles rather than the
        /// constructor's input.
        /// </summary>
        public IEnumerable<Vertex2> GetVertices() {
            return _vertices;
        }
    }
}
