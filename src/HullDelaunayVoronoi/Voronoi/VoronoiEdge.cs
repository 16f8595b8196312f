using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Delaunay;

namespace HullDelaunayVoronoi.Voronoi
{
    //----------------------
    public class VoronoiEdge<VERTEX> where VERTEX : class, IVertex, new()
    {
        /// <summary>
        /// Joins the circumcentres of two Delaunay cells that share an edge.
        /// </summary>
        public DelaunayCell<VERTEX> From { get; private set; }
        public DelaunayCell<VERTEX> To { get; private set; }
        //----------------------
        public VoronoiEdge(DelaunayCell<VERTEX> from, DelaunayCell<VERTEX> to)
        {
            From = from;
            To = to;
        }
        //----------------------
    }
    //----------------------
}
