using System;

namespace HullDelaunayVoronoi.Primitives
{
    //----------------------
    /// <summary>
    /// What Vertex2 and Vertex3 share: every member but the constructors and the named axes works
    /// on any length of Position.
    /// </summary>
    public abstract class Vertex : IVertex
    {
        public int Dimension { get { return Position.Length; } }
        public int Id { get; set; }
        public int Tag { get; set; }
        public float[] Position { get; set; }
        public float Magnitude { get { return (float)Math.Sqrt(SqrMagnitude); } }
        //----------------------
        public float SqrMagnitude
        {
            get
            {
                float sum = 0.0f;
                for (int i = 0; i < Position.Length; i++)
                    sum += Position[i] * Position[i];
                return sum;
            }
        }
        //----------------------
        public float Distance(IVertex v)
        {
            return (float)Math.Sqrt(SqrDistance(v));
        }
        //----------------------
        public float SqrDistance(IVertex v)
        {
            float sum = 0.0f;
            for (int i = 0; i < Position.Length; i++)
                sum += (Position[i] - v.Position[i]) * (Position[i] - v.Position[i]);
            return sum;
        }
        //----------------------
    }
    //----------------------
}
