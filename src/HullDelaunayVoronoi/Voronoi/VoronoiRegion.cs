using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Delaunay;
using System.Collections.Generic;

namespace HullDelaunayVoronoi.Voronoi
{
    //----------------------
    public class VoronoiRegion<VERTEX> where VERTEX : class, IVertex, new()
    {
        /// <summary>
        /// The region of one Delaunay vertex: the cells around it and the edges between them.
        /// </summary>
        public IList<DelaunayCell<VERTEX>> Cells { get; private set; }
        public IList<VoronoiEdge<VERTEX>> Edges { get; private set; }
        //----------------------
        public VoronoiRegion()
        {
            Cells = new List<DelaunayCell<VERTEX>>();
            Edges = new List<VoronoiEdge<VERTEX>>();
        }
        //----------------------
    }
    //----------------------
}
