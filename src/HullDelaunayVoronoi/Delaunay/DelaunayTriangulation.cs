/*
 * Defines the shared data of a Delaunay triangulation: its dimension, vertex list, cells and
 * centroid. Each cell pairs a hull simplex with the centre and radius of the circle or sphere
 * through its vertices. Subclasses fill these in Generate, and Clear resets them so Generate can
 * run again.
 */
using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Hull;
using System.Collections.Generic;

namespace HullDelaunayVoronoi.Delaunay
{
    //----------------------
    public class DelaunayCell<VERTEX> where VERTEX : class, IVertex, new()
    {
        public Simplex<VERTEX> Simplex { get; private set; }
        public VERTEX CircumCenter { get; private set; }
        public float Radius { get; private set; }
        //----------------------
        public DelaunayCell(Simplex<VERTEX> simplex, float[] circumCenter, float radius)
        {
            Simplex = simplex;
            CircumCenter = new VERTEX();
            CircumCenter.Position = circumCenter;
            Radius = radius;
        }
    }
    //----------------------
    public abstract class DelaunayTriangulation<VERTEX> : IDelaunayTriangulation<VERTEX> where VERTEX : class, IVertex, new()
    {
        public int Dimension { get; private set; }
        public IList<VERTEX> Vertices { get; protected set; }
        public IList<DelaunayCell<VERTEX>> Cells { get; protected set; }
        public VERTEX Centroid { get; private set; }
        //----------------------
        public DelaunayTriangulation(int dimension)
        {
            Dimension = dimension;
            Vertices = new List<VERTEX>();
            Cells = new List<DelaunayCell<VERTEX>>();
            // Subclasses write Centroid.Position by index, so a new VERTEX must already carry a
            // Position array with at least Dimension entries.
            Centroid = new VERTEX();
        }
        //----------------------
        public abstract void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false);
        //----------------------
        public virtual void Clear()
        {
            Cells.Clear();
            Vertices.Clear();
            // A new centroid object replaces the old one, so a reference taken before Clear keeps
            // the previous values.
            Centroid = new VERTEX();
        }
        //----------------------
    }
    //----------------------
}
