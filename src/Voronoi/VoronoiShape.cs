using System.Collections.Generic;
using UnityEngine;

using HullDelaunayVoronoi.Primitives;

namespace Voronoi {
    public class VoronoiShape {
        private List<Vector2> _line;
        private Vector2 _center;
        private List<VoronoiShape> _neighbours;

        public VoronoiShape (List<Vector2> orderedOutline) {
            _line = orderedOutline;
            _neighbours = new List<VoronoiShape>();
        }

        public List<Vector2> GetLine () {
            return _line;
        }

        public Vector2 GetMiddle () {
            Vector2 sum = Vector2.zero;
            foreach (Vector2 v in _line)
                sum += v;
            return sum / _line.Count;
        }

        /// <summary>
        /// The middle lies inside the cell, so the seed nearest it is the one that made the cell.
        /// </summary>
        public void FindCenter (List<Vertex2> seeds) {
            Vector2 middle = GetMiddle();
            float nearest = float.MaxValue;
            foreach (Vertex2 seed in seeds) {
                Vector2 v = new Vector2(seed.X, seed.Y);
                float distance = Vector2.Distance(v, middle);
                if (distance < nearest) {
                    nearest = distance;
                    _center = v;
                }
            }
        }

        public Vector2 GetCenter () {
            return _center;
        }

        /// <summary>
        /// Every shape sharing an outline point counts, this one included, so an inner cell has one
        /// neighbour more than it has corners and only a cell missing neighbours has as many or fewer.
        /// </summary>
        public void FindNeighbours (List<VoronoiShape> shapes) {
            _neighbours = new List<VoronoiShape>();
            HashSet<Vector2> points = new HashSet<Vector2>(_line);
            foreach (VoronoiShape shape in shapes) {
                foreach (Vector2 v in shape._line) {
                    if (points.Contains(v)) {
                        _neighbours.Add(shape);
                        break;
                    }
                }
            }
        }

        public List<VoronoiShape> GetNeighbours () {
            return _neighbours;
        }
    }
}
