/*
 * Builds a 3D Delaunay tetrahedralisation in the same way as the 2D version. Each point gets its
 * squared magnitude as a fourth coordinate and a 4D convex hull is taken, after which lower-hull
 * faces become cells and the rest are unlinked. The positions of the caller's vertices are resized
 * in place around the hull run. CreateCell finds each circumsphere in double precision by Cramer's
 * rule, swapping one column of m_matrixBuffer at a time and then restoring it.
 */
using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Hull;
using System.Collections.Generic;
using System;

namespace HullDelaunayVoronoi.Delaunay
{
    //----------------------
    public class DelaunayTriangulation3 : DelaunayTriangulation3<Vertex3>
    {
    }
    //----------------------
    public class DelaunayTriangulation3<VERTEX> : DelaunayTriangulation<VERTEX>
        where VERTEX : class, IVertex, new()
    {
        /// <summary>
        /// Holds the three edge vectors from the first vertex as rows, and CreateCell swaps single
        /// columns in and out of it.
        /// </summary>
        private double[,] m_matrixBuffer;
        //----------------------
        public DelaunayTriangulation3()
            : base(3)
        {
            m_matrixBuffer = new double[3, 3];
        }
        //----------------------
        public override void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false)
        {
            Clear();
            // Four points or fewer leave the triangulation empty.
            if (input.Count <= Dimension + 1)
                return;
            // Lifts (x, y, z) to (x, y, z, x²+y²+z²), as DelaunayTriangulation2 lifts to 3D.
            for (int i = 0; i < input.Count; i++)
            {
                float length = input[i].SqrMagnitude;
                float[] pos = input[i].Position;
                Array.Resize(ref pos, Dimension + 1);
                // The lifted value is written into the resized array before the array is assigned
                // back.
                pos[Dimension] = length;
                input[i].Position = pos;
            }
            ConvexHull<VERTEX> hullGenerator = new ConvexHull<VERTEX>(Dimension + 1);
            hullGenerator.Generate(input, assignIds, checkInput);
            for (int i = 0; i < input.Count; i++)
            {
                float[] pos = input[i].Position;
                Array.Resize(ref pos, Dimension);
                input[i].Position = pos;
            }
            Vertices = new List<VERTEX>(hullGenerator.Vertices);
            // Only the first three hull centroid components are copied.
            for (int i = 0; i < Dimension; i++)
                Centroid.Position[i] = hullGenerator.Centroid[i];
            // Upper-hull faces are unlinked and dropped; lower-hull faces become cells.
            foreach (Simplex<VERTEX> simplex in hullGenerator.Simplexs)
            {
                // A zero component counts as upper hull, so that face is dropped.
                if (simplex.Normal[Dimension] >= 0.0f)
                {
                    for (int j = 0; j < simplex.Adjacent.Length; j++)
                    {
                        if (simplex.Adjacent[j] != null)
                            simplex.Adjacent[j].Remove(simplex);
                    }
                }
                else
                    Cells.Add(CreateCell(simplex));
            }
        }
        //----------------------
        private double Determinant()
        {
            double a, b, c;
            a = m_matrixBuffer[1, 1] * m_matrixBuffer[2, 2] - m_matrixBuffer[1, 2] * m_matrixBuffer[2, 1];
            b = m_matrixBuffer[1, 2] * m_matrixBuffer[2, 0] - m_matrixBuffer[1, 0] * m_matrixBuffer[2, 2];
            c = m_matrixBuffer[1, 0] * m_matrixBuffer[2, 1] - m_matrixBuffer[1, 1] * m_matrixBuffer[2, 0];
            return (m_matrixBuffer[0, 0] * a) + (m_matrixBuffer[0, 1] * b) + (m_matrixBuffer[0, 2] * c);
        }
        //----------------------
        private DelaunayCell<VERTEX> CreateCell(Simplex<VERTEX> simplex)
        {
            // Taken from the first vertex p0, the centre c solves 2 (pi - p0) . c = |pi - p0|² for
            // the other three vertices; Cramer's rule gives each coordinate.
            VERTEX[] verts = simplex.Vertices;
            // Starts as zeros and collects half the squared length of each edge vector.
            double[] rhs = new double[3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m_matrixBuffer[i, j] = verts[i + 1].Position[j] - verts[0].Position[j];
                    rhs[i] += 0.5 * m_matrixBuffer[i, j] * m_matrixBuffer[i, j];
                }
            }
            // The value a is zero when the four vertices are coplanar, and the division below then
            // gives an infinite or NaN centre.
            double a = Determinant();
            float[] circCenter = new float[3];
            double sqrRadius = 0.0;
            for (int j = 0; j < 3; j++)
            {
                // Saving column j lets it be restored after its Cramer determinant, so the next
                // coordinate is solved from the original matrix instead of one that still holds
                // rhs.
                double[] column = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    column[i] = m_matrixBuffer[i, j];
                    m_matrixBuffer[i, j] = rhs[i];
                }
                // Gives the centre's offset from p0 along axis j.
                double c = Determinant() / a;
                for (int i = 0; i < 3; i++)
                    m_matrixBuffer[i, j] = column[i];
                circCenter[j] = (float)(verts[0].Position[j] + c);
                // Example: with p0 = (0,0,0) and the other vertices at 2 on each axis, a = 8 and c
                // = 1 per axis, so the centre is (1,1,1) and the radius is √3.
                sqrRadius += c * c;
            }
            return new DelaunayCell<VERTEX>(simplex, circCenter, (float)Math.Sqrt(sqrRadius));
        }
        //----------------------
    }
    //----------------------
}
