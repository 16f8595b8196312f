/*
 * Builds a 2D Delaunay triangulation by lifting each point (x, y) to (x, y, x²+y²), taking the 3D
 * convex hull of the lifted points and keeping the hull faces whose normal points down the lifted
 * axis. The caller's vertices are resized in place to three coordinates for the hull run and cut
 * back to two afterwards. CreateCell turns each kept face into a DelaunayCell, finding its
 * circumcircle from four determinants built one column at a time in m_matrixBuffer.
 */
using HullDelaunayVoronoi.Primitives;
using HullDelaunayVoronoi.Hull;
using System.Collections.Generic;
using System;

namespace HullDelaunayVoronoi.Delaunay
{
    //----------------------
    public class DelaunayTriangulation2 : DelaunayTriangulation2<Vertex2>
    {
    }
    //----------------------
    public class DelaunayTriangulation2<VERTEX> : DelaunayTriangulation<VERTEX>
        where VERTEX : class, IVertex, new()
    {
        /// <summary>
        /// Scratch matrix that CreateCell refills and Determinant reads; each step overwrites one
        /// column and relies on the other columns left by the previous step.
        /// </summary>
        private float[,] m_matrixBuffer;
        //----------------------
        public DelaunayTriangulation2()
            : base(2)
        {
            m_matrixBuffer = new float[3, 3];
        }
        //----------------------
        public override void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false)
        {
            Clear();
            // Three points or fewer, even a single valid triangle, return with the triangulation
            // left empty.
            if (input.Count <= Dimension + 1)
                return;
            float length;
            int numVerts = input.Count;
            ConvexHull<VERTEX> hullGenerator;
            //add sqr mag to the vertex for lifting.
            for (int i = 0; i < numVerts; i++)
            {
                // The squared magnitude is read while the position still has two entries; for
                // example (1, 2) is lifted to (1, 2, 5).
                length = input[i].SqrMagnitude;
                float[] pos = input[i].Position;
                // Array.Resize allocates a new array when the length changes, so the result has to
                // be assigned back through Position.
                Array.Resize(ref pos, Dimension + 1);
                input[i].Position = pos;
                input[i].Position[Dimension] = length;
            }
            //Generate a convex hull of the lifted points
            hullGenerator = new ConvexHull<VERTEX>(Dimension + 1);
            hullGenerator.Generate(input, assignIds, checkInput);
            //Remove the sqr mag from the vertex.
            for (int i = 0; i < numVerts; i++)
            {
                float[] pos = input[i].Position;
                Array.Resize(ref pos, Dimension);
                input[i].Position = pos;
            }
            //Copy vertices into triangulation
            Vertices = new List<VERTEX>(hullGenerator.Vertices);
            //Copy centroid into triangulation
            Centroid.Position[0] = hullGenerator.Centroid[0];
            // Only the first two hull centroid components are copied, so the lifted third one is
            // left out.
            Centroid.Position[1] = hullGenerator.Centroid[1];
            //Copy simplexs into triangulation (converting simplexs into cells)
            DelaunayCell<VERTEX> cell;
            Simplex<VERTEX> curSimplex;
            numVerts = hullGenerator.Simplexs.Count;
            for (int i = 0; i < numVerts; i++)
            {
                curSimplex = hullGenerator.Simplexs[i];
                // A non-negative last normal component marks an upper or vertical face, which is
                // not a Delaunay triangle. It is removed from each neighbour's adjacency so no
                // kept cell links to it, while faces with a negative component form the lower hull
                // and become cells.
                if (curSimplex.Normal[Dimension] >= 0.0f)
                {
                    for (int j = 0; j < curSimplex.Adjacent.Length; j++)
                    {
                        if (curSimplex.Adjacent[j] != null)
                            curSimplex.Adjacent[j].Remove(curSimplex);
                    }
                }
                else
                {
                    cell = CreateCell(curSimplex);
                    Cells.Add(cell);
                }
            }
        }
        //----------------------
        private float Determinant()
        {
            float a, b, c;
            // This is a cofactor expansion along the first row, where a, b and c are the signed
            // 2x2 minors for row 0's three entries.
            a = m_matrixBuffer[1, 1] * m_matrixBuffer[2, 2] - m_matrixBuffer[1, 2] * m_matrixBuffer[2, 1];
            b = m_matrixBuffer[1, 2] * m_matrixBuffer[2, 0] - m_matrixBuffer[1, 0] * m_matrixBuffer[2, 2];
            c = m_matrixBuffer[1, 0] * m_matrixBuffer[2, 1] - m_matrixBuffer[1, 1] * m_matrixBuffer[2, 0];
            return (m_matrixBuffer[0, 0] * a) + (m_matrixBuffer[0, 1] * b) + (m_matrixBuffer[0, 2] * c);
        }
        //----------------------
        private DelaunayCell<VERTEX> CreateCell(Simplex<VERTEX> simplex)
        {
            // Uses rows (x, y, 1) and then, swapping in one column per step, the columns x²+y², x
            // and y, so that the centre is −(dX, dY)/(2a). The value a is zero for collinear
            // vertices, and the float division then gives an infinite centre.
            VERTEX[] verts = simplex.Vertices;
            //Construct the matrixBuffer to get the denominator determinant
            for (int i = 0; i < 3; i++)
            {
                m_matrixBuffer[i, 0] = verts[i].Position[0];
                m_matrixBuffer[i, 1] = verts[i].Position[1];
                m_matrixBuffer[i, 2] = 1.0f;
            }
            // This value is twice the signed area of the triangle and is positive for
            // counter-clockwise vertices.
            float a = Determinant();
            //Construct the matrixBuffer to get the x component
            for (int i = 0; i < 3; i++)
                m_matrixBuffer[i, 0] = verts[i].SqrMagnitude;
            // Only column 0 changes, to x²+y², while columns 1 and 2 still hold y and 1.
            float dX = -Determinant();
            //Construct the matrixBuffer to get the y component
            for (int i = 0; i < 3; i++)
                m_matrixBuffer[i, 1] = verts[i].Position[0];
            float dY = Determinant();
            //Construct the matrixBuffer to get the constant term
            for (int i = 0; i < 3; i++)
                m_matrixBuffer[i, 2] = verts[i].Position[1];
            // After this step the columns are (x²+y², x, y).
            float c = -Determinant();
            //calculate the denominator
            float denominator = -1.0f / (2 * a);
            //Calculate the center of the cell
            float[] circCenter = new float[2];
            // Example: vertices (0,0), (2,0) and (0,2) give a = 4, dX = −8, dY = −8 and c = 0, so
            // denominator = −0.125 and the centre is (1, 1).
            circCenter[0] = denominator * dX;
            circCenter[1] = denominator * dY;
            //Calculate the radius of the cell
            float radius = System.Math.Abs(denominator) * (float)System.Math.Sqrt((dX * dX) + (dY * dY) - (4.0 * a * c));
            return new DelaunayCell<VERTEX>(simplex, circCenter, radius);
        }
        //----------------------
    }
    //----------------------
}
