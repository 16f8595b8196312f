using HullDelaunayVoronoi.Primitives;

namespace HullDelaunayVoronoi.Hull
{
    //----------------------
    public class Simplex<VERTEX> where VERTEX : IVertex, new()
    {
        /// <summary>
        /// One face of a hull. Adjacent[i] is the face across the ridge that leaves out
        /// Vertices[i], or null once unlinked.
        /// </summary>
        public VERTEX[] Vertices { get; private set; }
        public float[] Normal { get; private set; }
        public Simplex<VERTEX>[] Adjacent { get; private set; }
        //----------------------
        public Simplex(VERTEX[] vertices, float[] normal)
        {
            Vertices = vertices;
            Normal = normal;
            Adjacent = new Simplex<VERTEX>[vertices.Length];
        }
        //----------------------
        public void Remove(Simplex<VERTEX> simplex)
        {
            for (int i = 0; i < Adjacent.Length; i++)
            {
                if (Adjacent[i] == simplex)
                    Adjacent[i] = null;
            }
        }
        //----------------------
    }
    //----------------------
}
