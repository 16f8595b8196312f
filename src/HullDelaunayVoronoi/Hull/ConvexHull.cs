using HullDelaunayVoronoi.Primitives;
using System.Collections.Generic;
using System;

namespace HullDelaunayVoronoi.Hull
{
    //----------------------
    public class ConvexHull<VERTEX> : IConvexHull<VERTEX> where VERTEX : IVertex, new()
    {
        /// <summary>
        /// A face while the hull is built: input indices, unit outward normal and offset, in double.
        /// Adjacent[i] lies across the ridge that leaves out Verts[i].
        /// </summary>
        private class Face
        {
            public int[] Verts;
            public double[] Normal;
            public double Offset;
            public Face[] Adjacent;
            public bool Visible;
            public Simplex<VERTEX> Simplex;
        }
        //----------------------
        public int Dimension { get; private set; }
        public IList<VERTEX> Vertices { get; private set; }
        public IList<Simplex<VERTEX>> Simplexs { get; private set; }
        public float[] Centroid { get; private set; }
        private double[][] m_points;
        private double[] m_interior;
        private double m_scale;
        //----------------------
        public ConvexHull(int dimension)
        {
            Dimension = dimension;
            Vertices = new List<VERTEX>();
            Simplexs = new List<Simplex<VERTEX>>();
            Centroid = new float[dimension];
        }
        //----------------------
        public void Clear()
        {
            Vertices.Clear();
            Simplexs.Clear();
            Centroid = new float[Dimension];
        }
        //----------------------
        public bool Contains(VERTEX vertex)
        {
            foreach (Simplex<VERTEX> simplex in Simplexs)
            {
                double dist = 0.0;
                for (int i = 0; i < Dimension; i++)
                    dist += simplex.Normal[i] * ((double)vertex.Position[i] - simplex.Vertices[0].Position[i]);
                // Normals are stored as floats, so a point on a face may lie slightly outside it.
                if (dist > 1e-6 * m_scale)
                    return false;
            }
            return true;
        }
        //----------------------
        public void Generate(IList<VERTEX> input, bool assignIds = true, bool checkInput = false)
        {
            Clear();
            int count = input.Count;
            m_points = new double[count][];
            m_scale = 1.0;
            for (int i = 0; i < count; i++)
            {
                if (checkInput && input[i].Dimension != Dimension)
                    throw new ArgumentException("Vertex " + i + " has dimension " + input[i].Dimension + ", the hull " + Dimension + ".");
                if (assignIds)
                    input[i].Id = i;
                m_points[i] = new double[Dimension];
                for (int j = 0; j < Dimension; j++)
                {
                    m_points[i][j] = input[i].Position[j];
                    m_scale = Math.Max(m_scale, Math.Abs(m_points[i][j]));
                }
            }
            int[] first = FirstSimplex();
            if (first == null)
                return;
            m_interior = new double[Dimension];
            foreach (int index in first)
                for (int j = 0; j < Dimension; j++)
                    m_interior[j] += m_points[index][j] / (Dimension + 1);
            List<Face> faces = new List<Face>();
            for (int i = 0; i <= Dimension; i++)
            {
                List<int> verts = new List<int>(first);
                verts.RemoveAt(i);
                faces.Add(CreateFace(verts.ToArray()));
            }
            Link(faces);
            for (int i = 0; i < count; i++)
            {
                if (Array.IndexOf(first, i) < 0)
                    faces = AddPoint(faces, i);
            }
            bool[] corner = new bool[count];
            foreach (Face face in faces)
            {
                VERTEX[] verts = new VERTEX[Dimension];
                float[] normal = new float[Dimension];
                for (int i = 0; i < Dimension; i++)
                {
                    verts[i] = input[face.Verts[i]];
                    normal[i] = (float)face.Normal[i];
                    corner[face.Verts[i]] = true;
                }
                face.Simplex = new Simplex<VERTEX>(verts, normal);
                Simplexs.Add(face.Simplex);
            }
            foreach (Face face in faces)
                for (int i = 0; i < Dimension; i++)
                    face.Simplex.Adjacent[i] = face.Adjacent[i].Simplex;
            double[] sum = new double[Dimension];
            for (int i = 0; i < count; i++)
            {
                if (!corner[i])
                    continue;
                Vertices.Add(input[i]);
                for (int j = 0; j < Dimension; j++)
                    sum[j] += m_points[i][j];
            }
            for (int j = 0; j < Dimension; j++)
                Centroid[j] = (float)(sum[j] / Vertices.Count);
        }
        //----------------------
        private int[] FirstSimplex()
        {
            // From the first point, each further corner is the point farthest from the span of the
            // corners so far; none far enough means the input has no full-dimensional volume.
            int[] first = new int[Dimension + 1];
            List<double[]> basis = new List<double[]>();
            for (int k = 1; k <= Dimension; k++)
            {
                double best = 1e-10 * m_scale;
                double[] direction = null;
                for (int i = 0; i < m_points.Length; i++)
                {
                    double[] v = Subtract(m_points[i], m_points[first[0]]);
                    double length = Orthonormalize(v, basis);
                    if (length > best)
                    {
                        best = length;
                        direction = v;
                        first[k] = i;
                    }
                }
                if (direction == null)
                    return null;
                basis.Add(direction);
            }
            return first;
        }
        //----------------------
        private List<Face> AddPoint(List<Face> faces, int point)
        {
            List<Face> kept = new List<Face>();
            foreach (Face face in faces)
            {
                face.Visible = Dot(face.Normal, m_points[point]) - face.Offset > 1e-10 * m_scale;
                if (!face.Visible)
                    kept.Add(face);
            }
            if (kept.Count == faces.Count)
                return faces;
            // Each horizon ridge, between a visible and a hidden face, makes a new face with the point
            // in place of the visible face's vertex across the ridge.
            List<Face> created = new List<Face>();
            foreach (Face face in faces)
            {
                if (!face.Visible)
                    continue;
                for (int i = 0; i < Dimension; i++)
                {
                    Face other = face.Adjacent[i];
                    if (other.Visible)
                        continue;
                    int[] verts = (int[])face.Verts.Clone();
                    verts[i] = point;
                    Face cone = CreateFace(verts);
                    cone.Adjacent[i] = other;
                    other.Adjacent[Array.IndexOf(other.Adjacent, face)] = cone;
                    created.Add(cone);
                }
            }
            Link(created);
            kept.AddRange(created);
            return kept;
        }
        //----------------------
        private void Link(List<Face> faces)
        {
            // Two faces meet on a ridge when they list the same vertices but one; the ridge's sorted
            // indices pair the unlinked slots.
            Dictionary<string, (Face, int)> open = new Dictionary<string, (Face, int)>();
            foreach (Face face in faces)
            {
                for (int i = 0; i < Dimension; i++)
                {
                    if (face.Adjacent[i] != null)
                        continue;
                    List<int> ridge = new List<int>(face.Verts);
                    ridge.RemoveAt(i);
                    ridge.Sort();
                    string key = string.Join(",", ridge);
                    (Face, int) other;
                    if (open.Remove(key, out other))
                    {
                        face.Adjacent[i] = other.Item1;
                        other.Item1.Adjacent[other.Item2] = face;
                    }
                    else
                        open.Add(key, (face, i));
                }
            }
        }
        //----------------------
        private Face CreateFace(int[] verts)
        {
            // The normal is the part of (first corner - interior point) that no edge of the face
            // spans; the interior point stays inside, so it points outward.
            double[] origin = m_points[verts[0]];
            List<double[]> basis = new List<double[]>();
            for (int i = 1; i < verts.Length; i++)
            {
                double[] edge = Subtract(m_points[verts[i]], origin);
                Orthonormalize(edge, basis);
                basis.Add(edge);
            }
            Face face = new Face();
            face.Verts = verts;
            face.Normal = Subtract(origin, m_interior);
            Orthonormalize(face.Normal, basis);
            face.Offset = Dot(face.Normal, origin);
            face.Adjacent = new Face[verts.Length];
            return face;
        }
        //----------------------
        private static double Orthonormalize(double[] v, List<double[]> basis)
        {
            // Removes v's parts along the unit basis vectors, twice so that a nearly dependent v
            // keeps no rounding residue of them, scales it to unit length and returns the length it had.
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (double[] b in basis)
                {
                    double dot = Dot(v, b);
                    for (int i = 0; i < v.Length; i++)
                        v[i] -= dot * b[i];
                }
            }
            double length = Math.Sqrt(Dot(v, v));
            for (int i = 0; i < v.Length; i++)
                v[i] /= length;
            return length;
        }
        //----------------------
        private static double[] Subtract(double[] a, double[] b)
        {
            double[] result = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
                result[i] = a[i] - b[i];
            return result;
        }
        //----------------------
        private static double Dot(double[] a, double[] b)
        {
            double sum = 0.0;
            for (int i = 0; i < a.Length; i++)
                sum += a[i] * b[i];
            return sum;
        }
        //----------------------
    }
    //----------------------
}
