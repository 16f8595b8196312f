/*
 * Turns a Delaunay triangulation of the input into a two-dimensional Voronoi mesh with one region
 * per triangulation vertex. Generate empties Cells and Regions, triangulates, then indexes the
 * triangles by simplex and by each corner vertex. CreateRegion walks a vertex's triangles through
 * their adjacency, so its region lists them in order around the vertex, each edge linking two
 * consecutive cells.
 */
using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Delaunay;
using HullDelaunayVoronoi.Hull;
using System.Collections.Generic;

namespace HullDelaunayVoronoi.Voronoi
{
    //----------------------
    public class VoronoiMesh2 : VoronoiMesh2<Vertex2>
    {
    }
    //----------------------
    public class VoronoiMesh2<VERTEX> : IVoronoiMesh<VERTEX> where VERTEX : class, IVertex, new()
    {
        public int Dimension { get; private set; }
        public IList<DelaunayCell<VERTEX>> Cells { get; private set; }
        public IList<VoronoiRegion<VERTEX>> Regions { get; private set; }
        //----------------------
        public VoronoiMesh2()
        {
            Dimension = 2;
            Cells = new List<DelaunayCell<VERTEX>>();
            Regions = new List<VoronoiRegion<VERTEX>>();
        }
        //----------------------
        public void Clear()
        {
            Cells.Clear();
            Regions.Clear();
        }
        //----------------------
        public void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false)
        {
            Clear();
            DelaunayTriangulation2<VERTEX> delaunay = new DelaunayTriangulation2<VERTEX>();
            delaunay.Generate(input, assignIds, checkInput);
            Dictionary<VERTEX, List<DelaunayCell<VERTEX>>> around = new Dictionary<VERTEX, List<DelaunayCell<VERTEX>>>();
            Dictionary<Simplex<VERTEX>, DelaunayCell<VERTEX>> cells = new Dictionary<Simplex<VERTEX>, DelaunayCell<VERTEX>>();
            foreach (VERTEX vertex in delaunay.Vertices)
                around.Add(vertex, new List<DelaunayCell<VERTEX>>());
            foreach (DelaunayCell<VERTEX> cell in delaunay.Cells)
            {
                Cells.Add(cell);
                // Lets CreateRegion turn a neighbour simplex back into its cell; a simplex seen
                // twice makes Add throw.
                cells.Add(cell.Simplex, cell);
                foreach (VERTEX vertex in cell.Simplex.Vertices)
                    around[vertex].Add(cell);
            }
            foreach (VERTEX vertex in delaunay.Vertices)
                Regions.Add(CreateRegion(vertex, around[vertex], cells));
        }
        //----------------------
        private VoronoiRegion<VERTEX> CreateRegion(VERTEX vertex, List<DelaunayCell<VERTEX>> around, Dictionary<Simplex<VERTEX>, DelaunayCell<VERTEX>> cells)
        {
            // Walks the cells around the vertex in turn, from an end of the fan when the vertex lies
            // on the hull, so each edge starts where the one before it ends and an open region's
            // last edge ends at the open end.
            VoronoiRegion<VERTEX> region = new VoronoiRegion<VERTEX>();
            // around must hold at least one cell, else around[0] throws; a vertex with no null
            // neighbour is closed all round, so any of its cells can start.
            DelaunayCell<VERTEX> start = around.Find(c => Across(c.Simplex, vertex).Contains(null)) ?? around[0];
            DelaunayCell<VERTEX> previous = null;
            DelaunayCell<VERTEX> current = start;
            while (current != null)
            {
                region.Cells.Add(current);
                DelaunayCell<VERTEX> next = null;
                foreach (Simplex<VERTEX> simplex in Across(current.Simplex, vertex))
                {
                    // Skips the hull side (null) and the cell just left; on the first step nothing
                    // is excluded, so the first real neighbour picks the direction.
                    if (simplex != null && (previous == null || simplex != previous.Simplex))
                    {
                        next = cells[simplex];
                        break;
                    }
                }
                if (next != null)
                    region.Edges.Add(new VoronoiEdge<VERTEX>(current, next));
                previous = current;
                // Stopping at start after its closing edge was added gives an inner vertex with
                // five triangles five cells and five edges; a hull vertex with three triangles
                // ends at a null side with three cells and two edges.
                current = next == start ? null : next;
            }
            return region;
        }
        //----------------------
        private static List<Simplex<VERTEX>> Across(Simplex<VERTEX> simplex, VERTEX vertex)
        {
            // The neighbours across the two Delaunay edges through the vertex.
            List<Simplex<VERTEX>> across = new List<Simplex<VERTEX>>();
            for (int j = 0; j < simplex.Vertices.Length; j++)
            {
                // With VERTEX only constrained to class, != compares references, so the vertex
                // must be the very instance held in the simplex.
                if (simplex.Vertices[j] != vertex)
                    across.Add(simplex.Adjacent[j]);
            }
            return across;
        }
        //----------------------
    }
    //----------------------
}
