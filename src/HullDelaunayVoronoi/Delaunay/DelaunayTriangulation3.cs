using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Hull;

namespace HullDelaunayVoronoi.Delaunay
{
    //----------------------
    public class DelaunayTriangulation3 : DelaunayTriangulation3<Vertex3>
    {
    }
    //----------------------
}
